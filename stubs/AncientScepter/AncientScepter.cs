// Stand-in for the Ancient Scepter companion mod (plugin com.DestroyedClone.AncientScepter): it
// records skill overrides, and a body of that name holding the scepter has the slot's skill
// replaced while the registered variant is the one picked.
using System.Collections.Generic;
using BepInEx;
using RoR2;
using RoR2.Skills;

namespace AncientScepter
{
    [BepInPlugin("com.DestroyedClone.AncientScepter", "AncientScepter", "1.0.0")]
    public class AncientScepterPlugin : BaseUnityPlugin
    {
        private void Awake()
        {
            ItemBase<AncientScepterItem>.instance = new AncientScepterItem();
        }
    }

    public abstract class ItemBase<T> where T : ItemBase<T>
    {
        public static T instance;
    }

    public class AncientScepterItem : ItemBase<AncientScepterItem>
    {
        private readonly List<(SkillDef replacer, string bodyName, SkillSlot slot, int variant)> overrides = new List<(SkillDef, string, SkillSlot, int)>();

        public bool RegisterScepterSkill(SkillDef replacingDef, string targetBodyName, SkillSlot targetSlot, int targetVariant)
        {
            this.overrides.Add((replacingDef, targetBodyName, targetSlot, targetVariant));
            return true;
        }

        // The body now holds the scepter.
        public void Give(CharacterBody body)
        {
            foreach (var o in this.overrides)
            {
                GenericSkill skill = body.skillLocator.GetSkill(o.slot);
                if (body.bodyIndex == BodyCatalog.FindBodyIndex(o.bodyName) && skill && skill.skillFamily.variants[o.variant].skillDef == skill.baseSkill)
                {
                    skill.SetSkillOverride(this, o.replacer);
                }
            }
        }
    }
}
