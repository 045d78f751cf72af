/*
 * Holds per-body state that the skill states and projectiles share, and adds a heal hook. While
 * enabled, each instance hooks HealthComponent.Heal for every health component. For its own body,
 * non-regen heals recharge shield instead of health; other heals on a component with a body go
 * through unchanged. The body reference is filled lazily on physics ticks, so no heal is
 * redirected before the first tick.
 */
using RoR2;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.Networking;


namespace Rahkshi
{
    class RahkshiBehaviour : MonoBehaviour
    { 
        public float bleedDuration = 8f;
        public float hpBuff = 0;

        /// <summary>
        /// Copied in by RahkshiSpecial on entry and read by the special projectile's blast when
        /// that projectile is disabled.
        /// </summary>
        public float specDmgMult = 0;
        public float specBlastRadius = 0;

        CharacterBody body;

        /// <summary>
        /// Set by the thrown projectile when it goes away and cleared by the throw state, which
        /// waits on it before finishing.
        /// </summary>
        internal bool returned = false;

        private void OnEnable()
        {
            On.RoR2.HealthComponent.Heal += HealthComponent_Heal;
        }
        private void OnDisable()
        {
            On.RoR2.HealthComponent.Heal -= HealthComponent_Heal;
        }
        float HealthComponent_Heal(On.RoR2.HealthComponent.orig_Heal orig, HealthComponent self, float amount, ProcChainMask procChainMask, bool nonRegen)
        {
            float healthBefore = self.health;

            if (self.body)
            {
               if(self.body == body && nonRegen)
                {
                    self.RechargeShield(amount);
                    amount = 0;
                }
                else
                {
                   orig(self, amount, procChainMask, nonRegen);
                }
            }
            // Returns the health actually gained, so a heal turned into shield reports 0.
            return self.health - healthBefore;
        }

        void FixedUpdate()
        {

            if (!body)
            {
                body = gameObject.GetComponent<CharacterBody>();
            }
        }
      
    }
}
