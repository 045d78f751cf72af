/*
 * Secondary melee ram timed by attack speed. On entry it sets up a BleedOnHit overlap attack on
 * the SlashSecondary hitbox, spawns the laser effect and posts the sound. From 0.2 seconds on, the
 * authority fires that attack on every tick until the state ends. SecondarySkillModifier supplies
 * its static damage and bleed duration.
 */
using EntityStates;
using R2API;
using RoR2;
using RoR2.Projectile;
using RoR2.Skills;
using System;
using UnityEngine;

namespace Rahkshi
{
    /// <summary>
    /// Short melee ram with BleedOnHit damage, which the TakeDamage hook turns into stun and bleed;
    /// on entry it copies the static bleed duration onto RahkshiBehaviour.
    /// </summary>
    class RahkshiSecondary : MeleeSkillState
    {

        //variables
        public float baseDuration = 0.65f;
        float duration;

        /// <summary>
        /// Static and set by SecondarySkillModifier; it is copied onto the body's RahkshiBehaviour
        /// on each entry.
        /// </summary>
        public static float bleedDuration = 3f;
        public static float attackDamage = 5.5f;

        bool hasFired = false;

        //on state enter
        public override void OnEnter()
        {
            base.OnEnter();


            RahkshiBehaviour rahkshi = gameObject.GetComponent<RahkshiBehaviour>();
            if (rahkshi)
            {
                rahkshi.bleedDuration = bleedDuration;
            }
            // For example, attack speed 2 gives 0.325 seconds.
            duration = baseDuration / this.attackSpeedStat;

            this.damage = attackDamage;
            // Loaded synchronously on each entry; WaitForCompletion blocks until the asset is
            // ready.
            hitEffectPrefab = UnityEngine.AddressableAssets.Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Saw/OmniImpactVFXSawmerang.prefab").WaitForCompletion();

            Ray aimRay = base.GetAimRay();
            base.StartAimMode(aimRay, 2f, false);
            base.characterBody.SetAimTimer(2f);

            Transform modelTransform = base.GetModelTransform();
            if (modelTransform)
            {
                this.hitBoxGroup = Array.Find<HitBoxGroup>(base.GetModelTransform().GetComponents<HitBoxGroup>(), (HitBoxGroup element) => element.groupName == "SlashSecondary");
            }

            if (base.characterBody.GetNotMoving())
            {
                base.PlayAnimation("FullBody, Override", "M2", "M2", duration);
            }
            else
            {
                base.PlayAnimation("Gesture, Override", "M2", "M2", duration);
            }

            hasFired = false;

            UnityEngine.Object.Instantiate(Prefabs.M2Effect, GetModelChildLocator().FindChild("Laser"));
            this.attack = NewOverlapAttack();
            this.attack.damageType = DamageType.BleedOnHit;
            // The push grows with attack speed: at 1.5 it is (60, 60, 60).
            this.attack.forceVector = new Vector3(40, 40, 40) * base.characterBody.attackSpeed;
            AkSoundEngine.PostEvent(Sounds.Play_Rahkshi_Interject, base.characterBody.gameObject);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // Advanced by hand here; this state's own timing uses fixedAge.
            stopwatch += Time.fixedDeltaTime;
            base.characterBody.isSprinting = false;
            // The 0.2-second start is not divided by attack speed. At attack speed 2 the attack
            // fires only from 0.2 to 0.325 seconds, and at about 3.25 or more the window shrinks
            // to a single tick.
            if (base.fixedAge >= 0.2f && base.isAuthority)
            {
                // Called with no result list, since nothing here reads the hits.
                this.attack.Fire(null);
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
