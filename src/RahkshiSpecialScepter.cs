/*
 * Same special state, but OnEnter swaps in the scepter projectile before the shot at 0.25 seconds.
 */
using R2API;
using UnityEngine;

namespace Rahkshi
{
    class RahkshiSpecialScepter : RahkshiSpecial
    {
        public override void OnEnter()
        {
            base.OnEnter();
            projectilePrefab = Prefabs.specialProjectileScepter;
            
        }

    }
}
