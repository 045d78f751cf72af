/*
 * On each level-up, sets the special's static damage bonus (base 0.1, step 1) and radius bonus
 * (base 1, step 1) by level; the special copies both on entry for its projectile's blast.
 */
using SkillsPlusPlus.Modifiers;
using RoR2.Skills;
using RoR2;

namespace Rahkshi
{
    [SkillLevelModifier("RAHKSHI_SPEC", typeof(RahkshiSpecial))]
    class SpecialSkillModifier : SimpleSkillModifier<RahkshiSpecial>
    {
        public override void OnSkillLeveledUp(int level, CharacterBody characterBody, SkillDef skillDef)
        {
            base.OnSkillLeveledUp(level, characterBody, skillDef);

            RahkshiSpecial.dmgMult = MultScaling(0.1f, 1f, level);
            RahkshiSpecial.radius = MultScaling(1f, 1, level);

        }
    }
}
