// Stand-in for the game's content: content packs and the catalogs built from them once the
// plugins have loaded, language tokens, definitions, item display rules and legacy resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using RoR2.ContentManagement;
using RoR2.Skills;
using UnityEngine;

namespace HG
{
    public struct ReadOnlyArray<T> : IEnumerable<T>
    {
        private readonly T[] items;
        public ReadOnlyArray(T[] items) { this.items = items; }
        public int Length { get { return this.items.Length; } }
        public T this[int index] { get { return this.items[index]; } }
        public IEnumerator<T> GetEnumerator() { return ((IEnumerable<T>)this.items).GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return this.items.GetEnumerator(); }
    }
}

namespace RoR2.ContentManagement
{
    public class ContentPack
    {
        public string identifier;
        public readonly List<GameObject> bodyPrefabs = new List<GameObject>();
        public readonly List<GameObject> masterPrefabs = new List<GameObject>();
        public readonly List<GameObject> projectilePrefabs = new List<GameObject>();
        public readonly List<GameObject> effectPrefabs = new List<GameObject>();
        public readonly List<SurvivorDef> survivorDefs = new List<SurvivorDef>();
        public readonly List<SkillDef> skillDefs = new List<SkillDef>();
        public readonly List<SkillFamily> skillFamilies = new List<SkillFamily>();
        public readonly List<Type> entityStateTypes = new List<Type>();
        public readonly List<BuffDef> buffDefs = new List<BuffDef>();
        public readonly List<UnlockableDef> unlockableDefs = new List<UnlockableDef>();
    }

    public struct ReadOnlyContentPack
    {
        private readonly ContentPack pack;
        public ReadOnlyContentPack(ContentPack pack) { this.pack = pack; }
        public string identifier { get { return this.pack.identifier; } }
    }

    public static class ContentManager
    {
        public static event Action<HG.ReadOnlyArray<ReadOnlyContentPack>> onContentPacksAssigned;

        // Each provider hands in its pack when the game gathers content.
        public static event Action<Action<ContentPack>> collectContentPackProviders;

        public static ContentPack[] packs = new ContentPack[0];

        // Gathers the packs, builds the catalogs, then tells the plugins.
        internal static void AssignContent()
        {
            List<ContentPack> found = new List<ContentPack> { StockAssets.pack };
            collectContentPackProviders?.Invoke(found.Add);
            packs = found.ToArray();
            BuffDef[] buffs = packs.SelectMany(p => p.buffDefs).ToArray();
            for (int i = 0; i < buffs.Length; i++)
            {
                buffs[i].buffIndex = (BuffIndex)i;
            }
            BuffCatalog.buffDefs = buffs;
            GameObject[] bodies = packs.SelectMany(p => p.bodyPrefabs).ToArray();
            for (int i = 0; i < bodies.Length; i++)
            {
                bodies[i].GetComponent<CharacterBody>().bodyIndex = (BodyIndex)i;
            }
            BodyCatalog.bodyPrefabs = bodies;
            onContentPacksAssigned?.Invoke(new HG.ReadOnlyArray<ReadOnlyContentPack>(packs.Select(p => new ReadOnlyContentPack(p)).ToArray()));
        }

        internal static IEnumerable<T> All<T>(Func<ContentPack, IEnumerable<T>> select)
        {
            return packs.SelectMany(select);
        }
    }
}

namespace RoR2
{
    public static class BodyCatalog
    {
        public static GameObject[] bodyPrefabs = new GameObject[0];

        public static BodyIndex FindBodyIndex(string bodyName)
        {
            return (BodyIndex)Array.FindIndex(bodyPrefabs, b => b.name == bodyName);
        }

        public static GameObject GetBodyPrefab(BodyIndex index)
        {
            return index >= 0 && (int)index < bodyPrefabs.Length ? bodyPrefabs[(int)index] : null;
        }
    }

    public static class BuffCatalog
    {
        public static BuffDef[] buffDefs = new BuffDef[0];

        public static BuffDef GetBuffDef(BuffIndex index)
        {
            return index >= 0 && (int)index < buffDefs.Length ? buffDefs[(int)index] : null;
        }
    }

    public static class MasterCatalog
    {
        public static IEnumerable<GameObject> allMasters { get { return ContentManager.All(p => p.masterPrefabs); } }

        public static GameObject FindMasterPrefab(string masterName)
        {
            return ContentManager.All(p => p.masterPrefabs).FirstOrDefault(m => m.name == masterName);
        }
    }

    public static class SurvivorCatalog
    {
        public static IEnumerable<SurvivorDef> allSurvivorDefs { get { return ContentManager.All(p => p.survivorDefs); } }
    }

    public static class SkillCatalog
    {
        public static IEnumerable<SkillFamily> allSkillFamilies { get { return ContentManager.All(p => p.skillFamilies); } }
    }

    public static class EntityStateCatalog
    {
        public static IEnumerable<Type> stateTypes { get { return ContentManager.All(p => p.entityStateTypes); } }

        public static EntityStates.EntityState InstantiateState(EntityStates.SerializableEntityStateType type)
        {
            // Only the state's parameterless constructor runs here; the game's catalog also fills
            // the new state's fields from their configured values.
            return type.stateType != null ? (EntityStates.EntityState)Activator.CreateInstance(type.stateType) : null;
        }
    }

    public static class UnlockableCatalog
    {
        public static IEnumerable<UnlockableDef> allUnlockableDefs { get { return ContentManager.All(p => p.unlockableDefs); } }

        public static UnlockableDef GetUnlockableDef(string unlockableName)
        {
            return allUnlockableDefs.FirstOrDefault(u => u.cachedName == unlockableName);
        }
    }

    public static class Language
    {
        /// <summary>
        /// Only one token is defined here, whereas the game fills its tokens from its language
        /// files.
        /// </summary>
        internal static readonly Dictionary<string, string> strings = new Dictionary<string, string>
        {
            { "UNLOCKED_FORMAT", "{0}: {1}" }
        };

        public static string GetString(string token)
        {
            return token != null && strings.TryGetValue(token, out string text) ? text : token;
        }

        public static string GetStringFormatted(string token, params object[] args)
        {
            return string.Format(GetString(token), args);
        }
    }

    public class UnlockableDef : ScriptableObject
    {
        public string cachedName;
        public Func<string> getHowToUnlockString;
        public Func<string> getUnlockedString;
        public Sprite achievementIcon;
        public int sortScore;
        public bool hidden;
    }

    public class SurvivorDef : ScriptableObject
    {
        public GameObject bodyPrefab;
        public GameObject displayPrefab;
        public string displayNameToken;
        public Color primaryColor;
        public string cachedName;
    }

    public class ItemDef : ScriptableObject { }
    public class EquipmentDef : ScriptableObject { }

    internal static class ContentDefs
    {
        // Gives each definition field of a content class a definition named after it.
        internal static void Fill(Type holder)
        {
            foreach (FieldInfo f in holder.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                ScriptableObject def = (ScriptableObject)Activator.CreateInstance(f.FieldType);
                def.name = f.Name;
                f.SetValue(null, def);
            }
        }
    }

    public static class RoR2Content
    {
        public static class Items
        {
            public static ItemDef AlienHead, ArmorPlate, ArmorReductionOnHit, AttackSpeedOnCrit,
                AutoCastEquipment, Bandolier, BarrierOnKill, BarrierOnOverHeal, Bear, BeetleGland, Behemoth,
                BleedOnHit, BleedOnHitAndExplode, BonusGoldPackOnKill, BossDamageBonus, BounceNearby,
                ChainLightning, Clover, CritGlasses, Crowbar, Dagger, DeathMark, EnergizedOnEquipmentUse,
                EquipmentMagazine, ExecuteLowHealthElite, ExplodeOnDeath, ExtraLife, FallBoots, Feather,
                FireRing, FireballsOnHit, Firework, FlatHealth, GhostOnKill, GoldOnHit, HeadHunter, HealOnCrit,
                HealWhileSafe, Hoof, IceRing, Icicle, IgniteOnKill, IncreaseHealing, Infusion, JumpBoost,
                KillEliteFrenzy, Knurl, LaserTurbine, LightningStrikeOnHit, LunarDagger,
                LunarPrimaryReplacement, LunarSecondaryReplacement, LunarSpecialReplacement, LunarTrinket,
                LunarUtilityReplacement, Medkit, Missile, MonstersOnShrineUse, Mushroom, NearbyDamageBonus,
                NovaOnHeal, NovaOnLowHealth, ParentEgg, Pearl, PersonalShield, Phasing, Plant, RandomDamageZone,
                RepeatHeal, SecondarySkillMagazine, Seed, ShieldOnly, ShinyPearl, ShockNearby,
                SiphonOnLowHealth, SlowOnHit, SprintArmor, SprintBonus, SprintOutOfCombat, SprintWisp, Squid,
                StickyBomb, StunChanceOnHit, Syringe, TPHealingNova, Thorns, TitanGoldDuringTP, TreasureCache,
                UtilitySkillMagazine, WarCryOnMultiKill, WardOnLevel;
            /// <summary>
            /// Each field gets a new empty definition named after it, not the definition the game
            /// loads from its assets.
            /// </summary>
            static Items() { ContentDefs.Fill(typeof(Items)); }
        }

        public static class Equipment
        {
            public static EquipmentDef AffixBlue, AffixEcho, AffixHaunted, AffixLunar, AffixPoison,
                AffixRed, AffixWhite, BFG, Blackhole, BurnNearby, Cleanse, CommandMissile, CrippleWard,
                CritOnUse, DeathProjectile, DroneBackup, FireBallDash, Fruit, GainArmor, Gateway, GoldGat,
                Jetpack, LifestealOnHit, Lightning, Meteor, QuestVolatileBattery, Recycle, Scanner, TeamWarCry,
                Tonic;
            static Equipment() { ContentDefs.Fill(typeof(Equipment)); }
        }
    }

    public static class DLC1Content
    {
        public static class Items
        {
            public static ItemDef AttackSpeedAndMoveSpeed, BearVoid, BleedOnHitVoid, ChainLightningVoid,
                CloverVoid, CritDamage, CritGlassesVoid, ElementalRingVoid, EquipmentMagazineVoid,
                ExplodeOnDeathVoid, ExtraLifeVoid, FragileDamageBonus, FreeChest, GoldOnHurt,
                HalfAttackSpeedHalfCooldowns, HalfSpeedDoubleHealth, HealingPotion, ImmuneToDebuff, LunarSun,
                MinorConstructOnKill, MissileVoid, MoreMissile, MoveSpeedOnKill, MushroomVoid, OutOfCombatArmor,
                PermanentDebuffOnHit, PrimarySkillShuriken, RandomEquipmentTrigger, RandomlyLunar,
                RegeneratingScrap, SlowOnHitVoid, StrengthenBurn, TreasureCacheVoid, VoidMegaCrabItem;
            static Items() { ContentDefs.Fill(typeof(Items)); }
        }

        public static class Equipment
        {
            public static EquipmentDef BossHunter, BossHunterConsumed, EliteVoidEquipment, GummyClone,
                LunarPortalOnUse, Molotov, MultiShopCard, VendingMachine;
            static Equipment() { ContentDefs.Fill(typeof(Equipment)); }
        }
    }

    public enum ItemDisplayRuleType { ParentedPrefab }

    public struct ItemDisplayRule
    {
        public ItemDisplayRuleType ruleType;
        public GameObject followerPrefab;
        public string childName;
        public Vector3 localPos;
        public Vector3 localAngles;
        public Vector3 localScale;
        public LimbFlags limbMask;
    }

    public struct DisplayRuleGroup
    {
        public ItemDisplayRule[] rules;
    }

    public class ItemDisplayRuleSet : ScriptableObject
    {
        public struct KeyAssetRuleGroup
        {
            public UnityEngine.Object keyAsset;
            public DisplayRuleGroup displayRuleGroup;
        }

        public KeyAssetRuleGroup[] keyAssetRuleGroups = new KeyAssetRuleGroup[0];
        private Dictionary<UnityEngine.Object, DisplayRuleGroup> runtimeGroups = new Dictionary<UnityEngine.Object, DisplayRuleGroup>();

        // Indexes the groups by their key asset for look-up.
        public void GenerateRuntimeValues()
        {
            this.runtimeGroups = new Dictionary<UnityEngine.Object, DisplayRuleGroup>();
            foreach (KeyAssetRuleGroup group in this.keyAssetRuleGroups)
            {
                if (group.keyAsset)
                {
                    this.runtimeGroups[group.keyAsset] = group.displayRuleGroup;
                }
            }
        }

        public DisplayRuleGroup FindDisplayRuleGroup(UnityEngine.Object keyAsset)
        {
            return this.runtimeGroups.TryGetValue(keyAsset, out DisplayRuleGroup group) ? group : default(DisplayRuleGroup);
        }
    }

    public static class LegacyResourcesAPI
    {
        public static T Load<T>(string path) where T : UnityEngine.Object
        {
            return Resources.Load<T>(path);
        }
    }
}
