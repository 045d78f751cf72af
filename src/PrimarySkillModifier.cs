/*
 * On each skill level-up, sets the primary swing's static damage and hitbox scale, which every
 * later RahkshiPrimary entry reads. Damage scales by the full level, from 2.5 with step 0.2. The
 * hitbox scales only on even levels, by half the level, so an odd level keeps the box the previous
 * even level set.
 */
using SkillsPlusPlus.Modifiers;
using RoR2.Skills;
using RoR2;
using UnityEngine;

namespace Rahkshi
{
    [SkillLevelModifier("RAHKSHI_M1", typeof(RahkshiPrimary))]
    class PrimarySkillModifier : SimpleSkillModifier<RahkshiPrimary>
    {
        public override void OnSkillLeveledUp(int level, CharacterBody characterBody, SkillDef skillDef)
        {
            base.OnSkillLeveledUp(level, characterBody, skillDef);
            bool isEven = level % 2 == 0;
        
            base.OnSkillLeveledUp(level, characterBody, skillDef);

            RahkshiPrimary.attackDamage = MultScaling(2.5f, 0.2f, level);
            
            // The hitbox grows only on even levels, from (5, 5, 9): at level 2 it is (5.5, 5.5, 9.9),
            // at level 4 (6, 6, 10.8).
            if(isEven)
            {
                int levelCounter = level / 2;

                if (levelCounter > 0)
                {
                    RahkshiPrimary.hitBoxScale = new Vector3(5, 5, 9) * MultScaling(1f, 0.1f, levelCounter);
                }
            }
            
            
        }
    }
}
