// Stand-in for the Skills++ companion mod (plugin com.cwmlolzlz.skills): it keys the calling
// assembly's skill modifiers by skill name and calls them when a body's skill is leveled.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BepInEx;
using RoR2;
using RoR2.Skills;
using SkillsPlusPlus.Modifiers;

namespace SkillsPlusPlus
{
    [BepInPlugin("com.cwmlolzlz.skills", "Skills++", "1.0.0")]
    public class SkillsPlugin : BaseUnityPlugin
    {
    }

    public static class SkillModifierManager
    {
        internal static readonly Dictionary<string, BaseSkillModifier> modifiers = new Dictionary<string, BaseSkillModifier>();

        // Finds the calling assembly's modifier classes and keys them by the skill name each names.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void LoadSkillModifiers()
        {
            foreach (Type type in Assembly.GetCallingAssembly().GetTypes())
            {
                SkillLevelModifierAttribute attribute = type.GetCustomAttribute<SkillLevelModifierAttribute>();
                if (attribute != null && typeof(BaseSkillModifier).IsAssignableFrom(type))
                {
                    foreach (string skillName in attribute.skillNames)
                    {
                        modifiers[skillName] = (BaseSkillModifier)Activator.CreateInstance(type, true);
                    }
                }
            }
        }

        // Levels a body's skill: its modifier, if any, hears of the new level.
        public static bool LevelUp(CharacterBody body, SkillSlot slot, int level)
        {
            SkillDef skillDef = body.skillLocator.GetSkill(slot).skillDef;
            if (!modifiers.TryGetValue(skillDef.skillName, out BaseSkillModifier modifier))
            {
                return false;
            }
            modifier.OnSkillLeveledUp(level, body, skillDef);
            return true;
        }
    }
}

namespace SkillsPlusPlus.Modifiers
{
    [AttributeUsage(AttributeTargets.Class)]
    public class SkillLevelModifierAttribute : Attribute
    {
        public readonly string[] skillNames;
        public readonly Type[] stateTypes;

        public SkillLevelModifierAttribute(string skillName, params Type[] stateTypes)
        {
            this.skillNames = new[] { skillName };
            this.stateTypes = stateTypes;
        }
    }

    public abstract class BaseSkillModifier
    {
        public virtual void OnSkillLeveledUp(int level, CharacterBody characterBody, SkillDef skillDef)
        {
        }

        public static float MultScaling(float baseValue, float scale, int level)
        {
            return baseValue * (1 + scale * level);
        }
    }

    public abstract class SimpleSkillModifier<T> : BaseSkillModifier
    {
    }
}
