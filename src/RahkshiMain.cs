/*
 * Main character state that adds one animator step to the base behaviour. Each physics tick it
 * sets the animator's UtilityOver flag to whether the body has Prefabs.utilityBuff, so the model
 * follows that buff. The animator is fetched once on entry and skipped if absent.
 */
using EntityStates;
using R2API;
using RoR2;
using RoR2.Skills;
using SkillsPlusPlus.Modifiers;
using UnityEngine;
using UnityEngine.Networking;
using MonoMod.RuntimeDetour;

namespace Rahkshi
{
    class RahkshiMain : EntityStates.GenericCharacterMain
    {
        Animator animator;

        bool movementStart = true;
        public override void OnEnter()
        {
            base.OnEnter();
            animator = base.GetModelAnimator();
        }
        public override void FixedUpdate()
        {
            base.FixedUpdate();

            if (animator)
            {
                animator.SetBool("UtilityOver", base.characterBody.HasBuff(Prefabs.utilityBuff));

            }

            if (base.characterBody.isSprinting && movementStart == true)
            {
                movementStart = false;
            }
            if (!base.characterBody.isSprinting && movementStart == false)
            {
                movementStart = true;
            }
        }
    }
}
