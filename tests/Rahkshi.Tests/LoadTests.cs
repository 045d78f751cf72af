/*
 * Checks that loading the mod registers Rahkshi's survivor, body, skills, skins, unlockables,
 * master and item displays in the game's catalogs, using the shared game. It also runs the example
 * in separate processes to check that the mod's companion detection depends on which plugins the
 * game started with.
 */
using System.Linq;
using RoR2;
using RoR2.Skills;
using UnityEngine;
using Xunit;

namespace Rahkshi.Tests
{
    public class LoadTests
    {
        [Fact]
        public void AwakeRegistersTheSurvivorSkillsSkinsUnlockablesMasterAndDisplays()
        {
            Game.Place();
            // Single fails if the survivor is missing or registered twice.
            SurvivorDef survivor = SurvivorCatalog.allSurvivorDefs.Single(s => s.cachedName == "Rahkshi");
            CharacterBody body = survivor.bodyPrefab.GetComponent<CharacterBody>();
            Assert.Equal("Rahkshi", Language.GetString(survivor.displayNameToken));
            Assert.Equal("Survivor", Language.GetString(body.subtitleNameToken));
            Assert.NotEqual(BodyIndex.None, BodyCatalog.FindBodyIndex("RahkshiBody"));
            // The display prefab carries the sound component played when the character is shown.
            Assert.NotNull(survivor.displayPrefab.GetComponent<DelayedDisplaySound>());

            SkillLocator skills = body.GetComponent<SkillLocator>();
            Assert.Equal("Antidermis", Language.GetString(skills.passiveSkill.skillNameToken));
            string[][] names = new[] { SkillSlot.Primary, SkillSlot.Secondary, SkillSlot.Utility, SkillSlot.Special }
                .Select(slot => skills.GetSkill(slot).skillFamily.variants.Select(v => Language.GetString(v.skillDef.skillNameToken)).ToArray()).ToArray();
            // The outer and inner order must match exactly: one primary, two secondaries, one
            // utility and two specials, each given by its display name.
            Assert.Equal(new[] { new[] { "Exclude" }, new[] { "Interject", "Interdict" }, new[] { "Reinvigorate" }, new[] { "Sunder", "Eradicate" } }, names);
            Assert.All(new[] { SkillSlot.Primary, SkillSlot.Secondary, SkillSlot.Utility, SkillSlot.Special }, slot => Assert.Contains(skills.GetSkill(slot).skillFamily, SkillCatalog.allSkillFamilies));
            // Each alternate skill is tied to its own unlockable, so it stays locked until earned.
            Assert.Same(Achievements.rahkshiM2AltDef, skills.secondary.skillFamily.variants[1].unlockableDef);
            Assert.Same(Achievements.rahkshiSpecAltDef, skills.special.skillFamily.variants[1].unlockableDef);

            SkinDef[] skins = body.GetComponentInChildren<ModelSkinController>().skins;
            Assert.Equal(new[] { "Default", "Mastery", "Grand Mastery" }, skins.Select(s => Language.GetString(s.nameToken)));
            // The default skin has no unlockable, so it is always available. The other two need
            // their achievement defs.
            Assert.Equal(new[] { null, Achievements.rahkshiSkin01Def, Achievements.rahkshiSkin02Def }, skins.Select(s => s.unlockableDef));
            // Exactly four unlockables carry the mod's prefix, so a missing or duplicate
            // registration fails here.
            Assert.Equal(4, UnlockableCatalog.allUnlockableDefs.Count(u => u.cachedName.StartsWith("ACHIEVEMENT_RAHKSHI_")));

            GameObject master = MasterCatalog.FindMasterPrefab("RahkshiMaster");
            Assert.Same(survivor.bodyPrefab, master.GetComponent<CharacterMaster>().bodyPrefab);

            // The display rules are written once content is assigned.
            ItemDisplayRuleSet rules = body.GetComponent<ModelLocator>().modelTransform.GetComponent<CharacterModel>().itemDisplayRuleSet;
            // The rule set must be filled in, with over 150 key assets, before these lookups can
            // succeed.
            Assert.True(rules.keyAssetRuleGroups.Length > 150);
            // One group with a follower prefab and one that has a rule but a null prefab, so both
            // kinds of entry are checked.
            Assert.NotNull(rules.FindDisplayRuleGroup(RoR2Content.Items.AlienHead).rules[0].followerPrefab);
            Assert.Null(rules.FindDisplayRuleGroup(DLC1Content.Equipment.Molotov).rules[0].followerPrefab);
        }

        [Fact]
        public void TheModFindsACompanionOnlyWhenTheGameStartsWithIt()
        {
            // Each run passes flags that choose which companion the example's game loads, and
            // ModCompat reports exactly those.
            Assert.Equal("ModCompat: Skills++ False, Ancient Scepter False", Game.Line(Game.Example(), "ModCompat:"));
            Assert.Equal("ModCompat: Skills++ True, Ancient Scepter False", Game.Line(Game.Example("--skills"), "ModCompat:"));
            Assert.Equal("ModCompat: Skills++ False, Ancient Scepter True", Game.Line(Game.Example("--scepter"), "ModCompat:"));
        }
    }
}
