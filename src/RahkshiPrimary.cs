/*
 * Melee primary made of alternating left and right swings whose timing scales with attack speed.
 * On entry it sizes the Slash hitbox from the static hitBoxScale, takes the static attackDamage
 * and picks a swing side from a static flag. At 0.3 seconds over attack speed the attack is built
 * once, with a swing effect and sound. From then on, each authority tick fires it and pushes light
 * struck bodies away. The state returns to main at 0.8 seconds over attack speed.
 */
using EntityStates;
using R2API;
using RoR2;
using RoR2.Skills;
using SkillsPlusPlus.Modifiers;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace Rahkshi
{
    class RahkshiPrimary : MeleeSkillState
    {
        float duration;
        bool hasFired1 = false;
        bool hasFired2 = false;
        private List<RoR2.HurtBox> hitResults = new List<RoR2.HurtBox>();

        /// <summary>
        /// Static and shared by every instance; PrimarySkillModifier rewrites it, and it is applied
        /// to the hitbox on each entry.
        /// </summary>
        public static Vector3 hitBoxScale = new Vector3(5, 5, 9);
        /// <summary>
        /// Damage for this swing, written by PrimarySkillModifier on level-up and read on each
        /// entry.
        /// </summary>
        public static float attackDamage = 2.5f;

        private float baseDuration = 0.8f;
        private float firstHitDelay = 0.3f;
        private float secondHitDelay = 0.6f;

        private float knockbackForce = 350f;

        /// <summary>
        /// Static, so the left/right alternation runs across all instances of this state, not per
        /// body.
        /// </summary>
        private static bool swingR = false;

        bool hasHit;



        public override void OnEnter()
        {
            base.OnEnter();

            // For example, attack speed 2 gives 0.4 seconds for the whole swing and for the
            // crossfades.
            duration = baseDuration / this.attackSpeedStat;

            this.damage = attackDamage;
            animParameter = "M1";
            hitEffectPrefab = Prefabs.M1ImpactEffect;

            animator = base.GetModelAnimator();


            Ray aimRay = base.GetAimRay();
            base.StartAimMode(aimRay, 2f, false);
            base.characterBody.SetAimTimer(2f);

            Transform modelTransform = base.GetModelTransform();
            if (modelTransform)
            {
                // The model must carry a HitBoxGroup named Slash, because Array.Find returns null
                // otherwise and the next line dereferences the result.
                this.hitBoxGroup = Array.Find<HitBoxGroup>(base.GetModelTransform().GetComponents<HitBoxGroup>(), (HitBoxGroup element) => element.groupName == "Slash");
                this.hitBoxGroup.hitBoxes[0].transform.localScale = hitBoxScale;
            }

            // Attack reads swingR after this flip, so false there means this is the right swing.
            if (swingR)
            {
                swingR = false;
                // Standing still plays the swing on the full-body layer; while moving it plays on
                // the gesture layer only.
                if (base.characterBody.GetNotMoving())
                {
                    base.PlayCrossfade("FullBody, Override", "SwingR", "M1", duration, 0.3f);
                }
                else
                {
                    base.PlayCrossfade("Gesture, Override", "SwingR", "M1", duration, 0.3f);
                }
            }
            else
            {
                
                swingR = true;
                if (base.characterBody.GetNotMoving())
                {
                    base.PlayCrossfade("FullBody, Override", "SwingL", "M1", duration, 0.3f);
                }
                else
                {
                    base.PlayCrossfade("Gesture, Override", "SwingL", "M1", duration, 0.3f);
                }
            }

        }
        private void Attack()
        {
            // swingR is false on a right swing, so the effect comes from the right slash point.
            if (!swingR)
            {
                EffectManager.SimpleMuzzleFlash(Prefabs.M1RSwingEffect, base.gameObject, "slashHitboxR", false);
            }
            else
            {
                EffectManager.SimpleMuzzleFlash(Prefabs.M1LSwingEffect, base.gameObject, "slashHitboxL", false);
            }

            Util.PlaySound("Play_item_proc_dagger_fly", base.gameObject);

            // Built after the effect; until this runs, attack is null and Fire does nothing.
            this.attack = NewOverlapAttack();
        }
        private void Fire()
        {
            if (this.attack != null)
            {
                // Only this tick's hits, so earlier targets are not knocked back again.
                hitResults.Clear();
                // attack.Fire fills hitResults with the hurt boxes struck on this call and returns
                // whether there were any.
                hitCallback = attack.Fire(hitResults);
                if (hitCallback)
                {

                    foreach (HurtBox hurtBox in hitResults)
                    {
                      
                            if (hurtBox)
                            {
                                if (hurtBox.healthComponent)
                                {
                                    if (hurtBox.healthComponent.body)
                                    {
                                        if (hurtBox.healthComponent.body.rigidbody)
                                        {
                                            // Knockback runs only on the server, and only for
                                            // bodies with a rigidbody of mass 100 or less; it
                                            // pushes them away from this body.
                                            if (hurtBox.healthComponent.body.rigidbody.mass <= 100 && NetworkServer.active)
                                            {
                                                // The force is the unit direction from this body's
                                                // core to the target's core, times 350, so a target
                                                // straight ahead gets 350 along that line.
                                                hurtBox.healthComponent.TakeDamageForce(new DamageInfo
                                                {
                                                    attacker = base.gameObject,
                                                    force = (hurtBox.healthComponent.body.corePosition - base.characterBody.corePosition).normalized * knockbackForce,
                                                    position = base.healthComponent.body.corePosition,
                                                }, true, false);
                                            }
                                        }
                                    }
                                }

                            }
                        }

                }

            }
        }
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // Set on every tick so sprint cannot resume during the swing.
            base.characterBody.isSprinting = false;

            // Attack runs on every copy of the state, not only on the authority; for example,
            // attack speed 2 builds the attack at 0.15 seconds.
            if (!hasFired1 && this.stopwatch >= firstHitDelay / this.attackSpeedStat)
            {
                hasFired1 = true;
                Attack();
            }

            // Runs every tick once the attack exists, not just once, and only on the authority, so
            // the other copies of this state add no hits.
            if (base.isAuthority)
            {
                Fire();
            }



            if (this.stopwatch >= this.duration && base.isAuthority)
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
            // Only states of at least skill priority can interrupt this swing.
            return InterruptPriority.PrioritySkill;
        }
    }
}
