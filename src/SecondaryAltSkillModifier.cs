/*
 * On each level-up, sets the throw's static damage multiplier from 2.6 with step 0.1 by the full
 * level. It sets the boomerang charge from 1 with step 0.1 by half the level, and only on even
 * levels, so an odd level leaves charge at the value the previous even level set.
 */
using SkillsPlusPlus.Modifiers;
using RoR2.Skills;
using RoR2;
using UnityEngine;

namespace Rahkshi
{
    [SkillLevelModifier("RAHKSHI_ALTM2", typeof(RahkshiSecondaryThrow))]
    class SecondaryAltSkillModifier : SimpleSkillModifier<RahkshiSecondaryThrow>
    {
        public override void OnSkillLeveledUp(int level, CharacterBody characterBody, SkillDef skillDef)
        {
            base.OnSkillLeveledUp(level, characterBody, skillDef);

            RahkshiSecondaryThrow.damage = MultScaling(2.6f, 0.1f, level);
            bool isEven = level % 2 == 0;

            if(isEven)
            {
                int levelCounter = level / 2;

                if (levelCounter > 0)
                {
                    RahkshiSecondaryThrow.charge = MultScaling(1f, 0.1f, levelCounter);
                }
            }

        }
    }
}
