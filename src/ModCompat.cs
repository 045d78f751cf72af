/*
 * Lazily detects whether three optional plugins are loaded and holds the two hooks that call into
 * their APIs. Each property checks the Chainloader plugin table on its first read and caches the
 * answer in a nullable field. AddSkillsSupport hands over to the skills plugin's loader.
 * AddScepterSupport registers two scepter skill defs, read from fields on Rahkshi, with the
 * scepter item.
 */
using AncientScepter;
using R2API;
using RoR2;
using BepInEx.Bootstrap;
using SkillsPlusPlus;

namespace Rahkshi
{
    public static class ModCompat
    {
        /// <summary>
        /// Null means "not checked yet". After the first property read the cached value is returned
        /// as is, so the answer is fixed from then on.
        /// </summary>
        private static bool? emoteEnabled;
        private static bool? skillsEnabled;
        private static bool? ancientEnabled;

        public static bool EmoteAPIEnabled
        {
            get
            {
                if (emoteEnabled == null)
                {
                    emoteEnabled = Chainloader.PluginInfos.ContainsKey("com.weliveinasociety.CustomEmotesAPI");
                }

                return emoteEnabled.Value;
            }
        }

        public static bool SkillsPlusPlusEnabled
        {
            get
            {
                if (skillsEnabled == null)
                {
                    skillsEnabled = Chainloader.PluginInfos.ContainsKey("com.cwmlolzlz.skills");
                }

                return skillsEnabled.Value;
            }
        }

        public static bool AncientScepterEnabled
        {
            get
            {
                if (ancientEnabled == null)
                {
                    ancientEnabled = Chainloader.PluginInfos.ContainsKey("com.DestroyedClone.AncientScepter");
                }

                return ancientEnabled.Value;
            }
        }

        public static void AddSkillsSupport()
        {
            SkillModifierManager.LoadSkillModifiers();
        }

        public static void AddScepterSupport()
        {
            // Registers scepterOverrideDef0 for skill variant 0 of the Special slot on the body
            // named "RahkshiBody". The next line registers variant 1, so each special choice gets
            // its own upgraded def.
            ItemBase<AncientScepterItem>.instance.RegisterScepterSkill(Rahkshi.scepterOverrideDef0, "RahkshiBody", SkillSlot.Special, 0);
            ItemBase<AncientScepterItem>.instance.RegisterScepterSkill(Rahkshi.scepterOverrideDef1, "RahkshiBody", SkillSlot.Special, 1);
        }
    }
} 
