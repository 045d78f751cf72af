using EntityStates;
using RoR2;
using UnityEngine;

namespace Rahkshi
{
    /// <summary>
    /// Base of the melee skills: holds what a swing sets and reads, and builds its overlap attack.
    /// </summary>
    class MeleeSkillState : BaseSkillState
    {
        public float damage;
        public string animParameter;
        public GameObject hitEffectPrefab;
        public Animator animator;
        public HitBoxGroup hitBoxGroup;
        public OverlapAttack attack;
        public float stopwatch;
        public bool hitCallback;

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // Advances every fixed step; the primary reads it and never advances it itself.
            stopwatch += Time.fixedDeltaTime;
        }

        /// <summary>
        /// This body attacks for damage times its damage stat, on its own team, with a crit roll.
        /// </summary>
        protected OverlapAttack NewOverlapAttack()
        {
            return new OverlapAttack
            {
                attacker = base.gameObject,
                inflictor = base.gameObject,
                teamIndex = TeamComponent.GetObjectTeam(base.gameObject),
                damage = this.damage * this.damageStat,
                isCrit = base.RollCrit(),
                hitEffectPrefab = this.hitEffectPrefab,
                hitBoxGroup = this.hitBoxGroup
            };
        }
    }
}
