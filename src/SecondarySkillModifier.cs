/*
 * On each level-up, rescales the ram's static damage from 5.5 with step 0.3 and its bleed duration
 * from 3 with step 0.17, both by the full level; RahkshiSecondary reads both on entry.
 */
using SkillsPlusPlus.Modifiers;
using RoR2.Skills;
using RoR2;
using UnityEngine;

namespace Rahkshi
{
    [SkillLevelModifier("RAHKSHI_M2", typeof(RahkshiSecondary))]
    class SecondarySkillModifier : SimpleSkillModifier<RahkshiSecondary>
    {
        public override void OnSkillLeveledUp(int level, CharacterBody characterBody, SkillDef skillDef)
        {
            base.OnSkillLeveledUp(level, characterBody, skillDef);

            RahkshiSecondary.attackDamage = MultScaling(5.5f, 0.3f, level);
            RahkshiSecondary.bleedDuration = MultScaling(3f, 0.17f, level);
        }
    }
}
