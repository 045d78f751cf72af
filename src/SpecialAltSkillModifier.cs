/*
 * On each level-up, sets RahkshiSpecialAltFire's static fire frequency from base 1 with step 0.1
 * by level; nothing else is changed here.
 */
using SkillsPlusPlus.Modifiers;
using RoR2.Skills;
using RoR2;

namespace Rahkshi
{
    [SkillLevelModifier("RAHKSHI_SPEC_ALT", typeof(RahkshiSpecialAltFire))]
    class SpecialAltSkillModifier : SimpleSkillModifier<RahkshiSpecialAltFire>
    {
        public override void OnSkillLeveledUp(int level, CharacterBody characterBody, SkillDef skillDef)
        {
            RahkshiSpecialAltFire.fireFrequency = MultScaling(1f, 0.1f, level);
          
        }
    }
}
