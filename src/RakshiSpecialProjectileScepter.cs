/*
 * Scepter projectile component whose OnEnable records the name as the base one does and also turns
 * on the half-second blasts.
 */
using R2API;
using UnityEngine;
using UnityEngine.Networking;

namespace Rahkshi
{
    class RakshiSpecialProjectileScepter : RakshiSpecialProjectileHit
    {
        private void OnEnable()
        {

            projectileName = this.gameObject.name;
            scepter = true;
        }
    }
}
