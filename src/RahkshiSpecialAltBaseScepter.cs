/*
 * Scepter variant of RahkshiSpecialAltBase that sets the inherited scepter flag after the base
 * entry has already run, then logs a warning.
 */
using UnityEngine;
using RoR2;
using UnityEngine.Networking;
using EntityStates;
using R2API;
using RoR2.Projectile;

namespace Rahkshi
{
    class RahkshiSpecialAltBaseScepter : RahkshiSpecialAltBase
    {
        public override void OnEnter()
        {
            base.OnEnter();
            scepter = true;
            Debug.LogWarning("true");
        }

    }
}
