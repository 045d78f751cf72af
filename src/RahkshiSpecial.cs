/*
 * Special that fires one projectile at four times body damage with the BeetleJuice damage type.
 * The authority fires it after 0.25 seconds, and the state ends at a fixed 0.65 seconds that
 * attack speed does not scale. On entry it copies the static damage multiplier and radius onto the
 * body's RahkshiBehaviour, where the projectile's blast reads them when the projectile is
 * disabled. The projectile prefab is an instance field so the scepter subclass can swap it.
 */
using EntityStates;
using R2API;
using RoR2;
using RoR2.Projectile;
using RoR2.Skills;
using UnityEngine;

namespace Rahkshi
{
    class RahkshiSpecial : BaseSkillState
    {
        private float duration = 0.65f;

        /// <summary>
        /// Static and set by SpecialSkillModifier; both stay 0 until a level-up writes them.
        /// </summary>
        public static float dmgMult;
        public static float radius;

        bool hasFired = false;

        private GameObject muzzleflashEffectPrefab = LegacyResourcesAPI.Load<GameObject>("prefabs/effects/muzzleflashes/muzzleflashengigrenade");
        /// <summary>
        /// Read at fire time, so a subclass that replaces it in OnEnter changes what Fire launches.
        /// </summary>
        public GameObject projectilePrefab = Prefabs.specialProjectile;


        public override void OnEnter()
        {
            base.OnEnter();

            RahkshiBehaviour rahkshi = gameObject.GetComponent<RahkshiBehaviour>();
            if(rahkshi)
            {
                rahkshi.specDmgMult = dmgMult;
                rahkshi.specBlastRadius = radius;
            }

            Ray aimRay = base.GetAimRay();
            base.StartAimMode(aimRay, 2f, false);
            base.characterBody.SetAimTimer(2f);
            // The animation lasts 0.5 seconds, shorter than the 0.65-second state.
            base.PlayAnimation("Gesture, Override", "Special", "Special", 0.5f);

            hasFired = false;
        }
        void Fire()
        {
            AkSoundEngine.PostEvent(Sounds.Play_Rahkshi_Eradicate_Fire_2, base.characterBody.gameObject);
            Ray aimRay = base.GetAimRay();

            FireProjectileInfo fireProjectileInfo = new FireProjectileInfo
            {
                crit = base.RollCrit(),
                damage = base.characterBody.damage * 4f,
                damageColorIndex = DamageColorIndex.Default,
                damageTypeOverride = DamageType.BeetleJuice,
                force = 75f,
                owner = base.gameObject,
                position = aimRay.origin,
                procChainMask = default(ProcChainMask),
                projectilePrefab = projectilePrefab,
                rotation = Util.QuaternionSafeLookRotation(aimRay.direction),
                useFuseOverride = false,
                useSpeedOverride = false,
                target = null
            };
            ProjectileManager.instance.FireProjectile(fireProjectileInfo);
        }


        public override void FixedUpdate()
        {
            base.FixedUpdate();
            base.characterBody.isSprinting = false;

            // hasFired keeps this to one shot even though the other two conditions stay true on
            // every later tick.
            if (base.fixedAge >= 0.25f && base.isAuthority && hasFired == false)
            {
                hasFired = true;
                Fire();
            }
            if (base.fixedAge >= duration && base.isAuthority)
            {
                this.outer.SetNextStateToMain();
                return;
            }
        }
        public override void OnExit()
        {
            base.OnExit();
        }
        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.PrioritySkill;
        }
    }
}
