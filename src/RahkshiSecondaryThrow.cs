/*
 * Alternate secondary that throws the staff as a boomerang projectile and holds the state until
 * the projectile goes away. On entry it tunes the shared projectile prefab's speed and return time
 * by attack speed and starts a swing. At 0.2 seconds the authority fires once and hides the staff
 * on the model. When the projectile is disabled, its RakshiSpecialProjectileHit sets
 * RahkshiBehaviour.returned, and the next authority tick here clears the flag and returns to main.
 * On exit it flags the animator, plays the second swing and restores the staff's scale.
 */
using EntityStates;
using RoR2;
using RoR2.Projectile;
using UnityEngine;

namespace Rahkshi
{
    class RahkshiSecondaryThrow : BaseSkillState
    {
        public float baseDuration = 0.35f;
        float duration;

        string muzzleString;
        GameObject muzzleflashEffectPrefab;

        bool hasFired;

        ChildLocator childLocator;
        Vector3 baseScale;

        Animator animator;

        RahkshiBehaviour rahkshi;

        public float maxNoHitTimer = 4f;

        /// <summary>
        /// charge and damage are static and written by SecondaryAltSkillModifier; charge is put on
        /// the prefab's boomerang before each throw.
        /// </summary>
        public static float charge = 1;
        public static float damage = 2.6f;

        public override void OnEnter()
        {
            base.OnEnter();
            animator = base.GetModelAnimator();
            if (animator)
            {
                // Cleared here and set on exit, so the animator sees the throw as running for the
                // whole state.
                animator.SetBool("ThrowOver", false);
            }
            rahkshi = base.GetComponent<RahkshiBehaviour>();
            childLocator = base.GetModelChildLocator();
            // The staff's own scale, which the exit restores.
            if (childLocator) baseScale = childLocator.FindChild("weapon").localScale;
            RoR2.Util.PlaySound("Play_item_proc_dagger_fly", this.gameObject);


            hasFired = false;
            BoomerangProjectile boomerangProjectile = Prefabs.AltM2Projectile.GetComponent<BoomerangProjectile>();
            // These write to the shared prefab, so they hold for every projectile spawned from it
            // afterwards; attack speed 1.5 gives travel speed 180 and transition 1.5.
            boomerangProjectile.travelSpeed = 120f * this.attackSpeedStat;
            boomerangProjectile.transitionDuration = 1f * this.attackSpeedStat;
            // Used only for the crossfade lengths; the state does not end on a timer.
            duration = baseDuration / attackSpeedStat;

            Ray aimRay = base.GetAimRay();

            base.characterBody.isSprinting = false;
            base.StartAimMode(aimRay, 2f, false);
            muzzleflashEffectPrefab = LegacyResourcesAPI.Load<GameObject>("prefabs/effects/muzzleflashes/muzzleflashengigrenade");

            base.characterBody.SetAimTimer(2f);

            if (base.characterBody.GetNotMoving())
            {
                base.PlayCrossfade("FullBody, Override", "SwingR", "M1", duration, 0.3f);
            }
            else
            {
                base.PlayCrossfade("Gesture, Override", "SwingR", "M1", duration, 0.3f);
            }
        }

        private void Fire()
        {
            base.PlayAnimation("Throw", "Throw");
            muzzleString = "hand.r";

            Ray aimRay = base.GetAimRay();
            // Spawns one unit above the aim origin, still aimed along the aim ray.
            Vector3 firePosition = new Vector3(aimRay.origin.x, aimRay.origin.y + 1, aimRay.origin.z);
            if (muzzleflashEffectPrefab)
            {
                EffectManager.SimpleMuzzleFlash(muzzleflashEffectPrefab, base.gameObject, muzzleString, false);
            }
            Quaternion rot = Quaternion.LookRotation(aimRay.direction);
            BoomerangProjectile boomerangProjectile = Prefabs.AltM2Projectile.GetComponent<BoomerangProjectile>();

            if (boomerangProjectile)
            {
                boomerangProjectile.charge = charge;
            }

            // Damage is body damage times the static multiplier, 2.6 by default, so 12 base damage
            // gives 31.2 per hit, together with a one-second stun.
            FireProjectileInfo fireProjectileInfo = new FireProjectileInfo
            {
                crit = base.RollCrit(),
                damage = base.characterBody.damage * damage,
                damageColorIndex = DamageColorIndex.Default,
                damageTypeOverride = DamageType.Stun1s,
                force = 500f,
                owner = base.gameObject,
                position = firePosition,
                procChainMask = default(ProcChainMask),
                projectilePrefab = Prefabs.AltM2Projectile,
                rotation = rot,
                useFuseOverride = false,
                useSpeedOverride = false,
                target = null
            };
            ProjectileManager.instance.FireProjectile(fireProjectileInfo);
            // The staff is hidden on the model while the projectile's ghost carries it.
            if (childLocator) childLocator.FindChild("weapon").localScale = Vector3.zero;
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // Fire runs only on the authority, so the staff is hidden only there.
            if (base.fixedAge >= 0.2f && base.isAuthority)
            {
                if (hasFired == false)
                {
                    Fire();
                    hasFired = true;
                }

            }

            if (rahkshi)
            {
                // Resetting the flag first makes the next throw wait for its own projectile.
                // Without a RahkshiBehaviour on the body, nothing here ends the state.
                if (rahkshi.returned && base.isAuthority)
                {
                    rahkshi.returned = false;
                    this.outer.SetNextStateToMain();

                    return;
                }

            }


        }

        public override void OnExit()
        {
            base.OnExit();
           
            if(animator)
            {
                animator.SetBool("ThrowOver", true);
            }
            if (base.characterBody.GetNotMoving())
            {
                base.PlayCrossfade("FullBody, Override", "SwingL", "M1", duration, 0.3f);
            }
            else
            {
                base.PlayCrossfade("Gesture, Override", "SwingL", "M1", duration, 0.3f);
            }
            if (childLocator)
            {
                var weapon = childLocator.FindChild("weapon");
                // Restores the scale saved on entry, undoing the hide done in Fire.
                weapon.localScale = baseScale;
            }
        }
        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.PrioritySkill;
        }
    }
}
