/*
 * Checks how Rahkshi's skills behave when Skills++ and Ancient Scepter are loaded. Each test
 * spawns a Rahkshi and a target in the shared game, uses a skill, and reads damage,
 * damage-over-time stacks or static skill values. Skill leveling writes static fields on the skill
 * classes, and the scepter state sets a static flag, so every test that changes them restores them
 * in a finally block. Two tests instead run the example in its own process, so they see a game
 * started without one or both companions.
 */
using System.Linq;
using AncientScepter;
using RoR2;
using SkillsPlusPlus;
using UnityEngine;
using Xunit;

namespace Rahkshi.Tests
{
    public class CompanionTests
    {
        /// <summary>
        /// Three units along z from a spawn place, close enough that melee, bleed and throw hits
        /// reach it.
        /// </summary>
        private static readonly Vector3 front = new Vector3(0f, 0f, 3f);

        // The skills' numbers as the mod starts with them; leveling changes them for every user.
        private static void ResetLevels()
        {
            RahkshiPrimary.attackDamage = 2.5f;
            RahkshiPrimary.hitBoxScale = new Vector3(5, 5, 9);
            RahkshiSecondary.attackDamage = 5.5f;
            RahkshiSecondary.bleedDuration = 3f;
            RahkshiSecondaryThrow.damage = 2.6f;
            RahkshiSecondaryThrow.charge = 1f;
            RahkshiUtility.hpBuff = 0f;
            RahkshiSpecial.dmgMult = 0f;
            RahkshiSpecial.radius = 0f;
            RahkshiSpecialAltFire.fireFrequency = 1f;
        }

        /// <summary>
        /// A target spawned on the monster team that no single test hit can kill, so damage reads
        /// as 100000 minus the hit.
        /// </summary>
        private static CharacterBody BigTarget(Vector3 at)
        {
            CharacterBody target = Game.Target("BeetleBody", at);
            // Setting both the base maximum and the current health makes the target start full at
            // 100000.
            target.baseMaxHealth = target.healthComponent.health = 100000f;
            return target;
        }

        [Fact]
        public void LevelingEachSlotChangesThatSkillsNumbers()
        {
            try
            {
                CharacterBody rahkshi = Game.Rahkshi(out Vector3 place);
                CharacterBody target = BigTarget(place + front);
                foreach (SkillSlot slot in new[] { SkillSlot.Primary, SkillSlot.Secondary, SkillSlot.Utility, SkillSlot.Special })
                {
                    // LevelUp returns true only when a modifier is registered for that slot, so
                    // this also checks that all four slots have one.
                    Assert.True(SkillModifierManager.LevelUp(rahkshi, slot, 2));
                }
                Game.Use(rahkshi, SkillSlot.Primary, target.corePosition);
                Assert.Equal(100000f - 42f, target.healthComponent.health, 2);
                // At level 2 each hitbox axis is 1.1 times the start value: 5 becomes 5.5 and 9
                // becomes 9.9.
                Assert.Equal(new Vector3(5.5f, 5.5f, 9.9f), RahkshiPrimary.hitBoxScale);
                // Each even level sizes it from the start, whatever came before.
                SkillModifierManager.LevelUp(rahkshi, SkillSlot.Primary, 4);
                // Leveling to 4 twice gives z = 9 × 1.2 = 10.8, not 9 × 1.2 × 1.2 = 12.96, which
                // shows the scale is taken from the start value each time and does not compound.
                SkillModifierManager.LevelUp(rahkshi, SkillSlot.Primary, 4);
                Assert.Equal(10.8f, RahkshiPrimary.hitBoxScale.z, 4);
                // Refilled so the secondary's damage can again be read as 100000 minus the hit.
                target.healthComponent.health = 100000f;
                Game.Use(rahkshi, SkillSlot.Secondary, target.corePosition);
                // At level 2 the bleed lasts 3 s × 1.34 = 4.02 s.
                Assert.Equal(3f * 1.34f, target.GetComponent<DotController>().stacks.Single().duration, 3);
                // Adding back 2.4 for each bleed tick already applied leaves only the direct hit,
                // so the hit alone must have dealt 105.6.
                Assert.Equal(100000f - 105.6f, target.healthComponent.health + 2.4f * target.GetComponent<DotController>().stacks.Single().ticks, 1);
                Game.Use(rahkshi, SkillSlot.Utility, target.corePosition);
                Assert.Equal(1f + 13f + 0.03f * 130f, rahkshi.regen, 3);

                // Two far targets, one straight ahead at 30 units and one 26 units to the side of
                // it, to compare the leveled special's damage on the aimed target and off to the
                // side.
                CharacterBody direct = BigTarget(place + new Vector3(0f, 0f, 30f));
                CharacterBody edge = BigTarget(place + new Vector3(26f, 0f, 30f));
                Game.Use(rahkshi, SkillSlot.Special, direct.corePosition);
                // Lets the special's later effects land after its state has returned to the main
                // state.
                Play.Advance(0.5f);
                Assert.Equal(100000f - 48f - 117f, direct.healthComponent.health, 1);
                Assert.Equal(100000f - 234f, edge.healthComponent.health, 1);

                // A separate Rahkshi with the alternate secondary picked. Its leveling writes the
                // throw's own statics.
                CharacterBody thrower = Game.RahkshiWith(SkillSlot.Secondary, out place);
                target = BigTarget(place + front);
                Assert.True(SkillModifierManager.LevelUp(thrower, SkillSlot.Secondary, 2));
                // Level 2 raises the throw's charge from 1 to 1.1.
                Assert.Equal(1.1f, RahkshiSecondaryThrow.charge, 5);
                Game.Use(thrower, SkillSlot.Secondary, target.corePosition);
                Assert.Equal(100000f - 37.44f, target.healthComponent.health, 1);

                CharacterBody beamer = Game.RahkshiWith(SkillSlot.Special, out place);
                target = BigTarget(place + front);
                Assert.True(SkillModifierManager.LevelUp(beamer, SkillSlot.Special, 2));
                Game.Use(beamer, SkillSlot.Special, target.corePosition);
                // 0.15 / 1.2 s is past on every 7th step: 35 shots in 5 s.
                Assert.Equal(35, target.GetComponent<DotController>().stacks.Count);
            }
            finally
            {
                ResetLevels();
            }
        }

        [Fact]
        public void OddLevelsLeaveTheHitboxAndTheStaffsChargeAndLevelsPast25AddNoMoreKillBonus()
        {
            try
            {
                CharacterBody rahkshi = Game.Rahkshi(out _);
                SkillModifierManager.LevelUp(rahkshi, SkillSlot.Primary, 3);
                Assert.Equal(2.5f * 1.6f, RahkshiPrimary.attackDamage, 5);
                Assert.Equal(new Vector3(5f, 5f, 9f), RahkshiPrimary.hitBoxScale);
                // The modifier is called directly with level 3 to show that an odd level leaves
                // the charge at 1.
                new SecondaryAltSkillModifier().OnSkillLeveledUp(3, rahkshi, null);
                Assert.Equal(1f, RahkshiSecondaryThrow.charge);
                // Level 40 is past 25, so the kill bonus it gives must equal the capped value of
                // 0.26.
                SkillModifierManager.LevelUp(rahkshi, SkillSlot.Utility, 40);
                Assert.Equal(0.26f, RahkshiUtility.hpBuff, 5);
            }
            finally
            {
                ResetLevels();
            }
        }

        [Fact]
        public void WithoutSkillsPlusPlusNoSlotLevels()
        {
            // The example runs without Skills++. Asking for level 2 finds no modifier, so the hit
            // still deals level-1 damage: 30 of 1000.
            string output = Game.Example("level=2", "primary");
            Assert.Equal("Level Primary to 2: no modifier", Game.Line(output, "Level Primary"));
            Assert.StartsWith("target: health 970/1000", Game.Line(output, "target:"));
        }

        [Fact]
        public void ModCompatReadsEachPluginOnceAndKeepsTheAnswer()
        {
            Game.Place();
            // This first read happens before the plugin is added below.
            Assert.False(ModCompat.EmoteAPIEnabled);
            // The plugin entry appears only after the first read. Because ModCompat keeps its
            // first answer, the next assert still reads false.
            BepInEx.Bootstrap.Chainloader.PluginInfos["com.weliveinasociety.CustomEmotesAPI"] = new BepInEx.PluginInfo();
            try
            {
                Assert.False(ModCompat.EmoteAPIEnabled);
                // Both companions were loaded when the shared game started, so both read true.
                Assert.True(ModCompat.SkillsPlusPlusEnabled);
                Assert.True(ModCompat.AncientScepterEnabled);
            }
            finally
            {
                // Removing the entry keeps it out of later tests that read the plugin list.
                BepInEx.Bootstrap.Chainloader.PluginInfos.Remove("com.weliveinasociety.CustomEmotesAPI");
            }
        }

        [Fact]
        public void FissileAtomsPulsesInFlightAndStillExplodesOnImpact()
        {
            CharacterBody rahkshi = Game.Rahkshi(out Vector3 place);
            CharacterBody target = BigTarget(place + new Vector3(0f, 0f, 50f));
            // The bystander stands 8 units off the line to the target at 30 units out, so it is
            // hit only by pulses given off in flight.
            CharacterBody bystander = BigTarget(place + new Vector3(8f, 0f, 30f));
            Assert.Equal("RAHKSHI_SPEC", rahkshi.skillLocator.special.skillDef.skillName);
            ItemBase<AncientScepterItem>.instance.Give(rahkshi);
            // Giving the scepter item replaces the special's skill def with the first scepter
            // override.
            Assert.Same(Rahkshi.scepterOverrideDef0, rahkshi.skillLocator.special.skillDef);

            Game.Use(rahkshi, SkillSlot.Special, target.corePosition);
            Play.Advance(0.6f);
            // The target takes both damage parts on impact, and the bystander takes damage without
            // being aimed at.
            Assert.Equal(100000f - 48f - 90f, target.healthComponent.health, 1);
            Assert.Equal(100000f - 30f - 180f, bystander.healthComponent.health, 1);
        }

        [Fact]
        public void BrokenBondsInflictsCollapseInsteadOfBleedAndCanKill()
        {
            try
            {
                CharacterBody rahkshi = Game.RahkshiWith(SkillSlot.Special, out Vector3 place);
                CharacterBody vermin = Game.Target("FlyingVerminBody", place + front);
                // On the beam's line, between Rahkshi's aim origin and the vermin.
                CharacterBody target = BigTarget(place + new Vector3(0f, 2.5f, 1.5f));
                ItemBase<AncientScepterItem>.instance.Give(rahkshi);
                // For the alternate special, the scepter gives the second override def instead.
                Assert.Same(Rahkshi.scepterOverrideDef1, rahkshi.skillLocator.special.skillDef);

                Game.Use(rahkshi, SkillSlot.Special, vermin.corePosition);
                // Every stack on the target is Fracture and there is at least one, so the beam
                // applies collapse and no bleed.
                Assert.All(target.GetComponent<DotController>().stacks, s => Assert.Equal(DotController.DotIndex.Fracture, s.dotIndex));
                Assert.NotEmpty(target.GetComponent<DotController>().stacks);
                // The vermin is destroyed after it dies, and Unity's bool operator on a destroyed
                // object gives false.
                Assert.False(vermin);
            }
            finally
            {
                // The scepter state leaves its static flag set; the plain beam tests need it clear.
                RahkshiSpecialAltBase.scepter = false;
            }
        }

        [Fact]
        public void WithoutTheCompanionOrTheScepterTheSpecialsArePlain()
        {
            // Run in separate processes, so these games start without the companions that the
            // shared game has loaded.
            Assert.Equal("special (Sunder):", Game.Line(Game.Example("special"), "special ("));
            Assert.Equal("special (Fissile Atoms):", Game.Line(Game.Example("--scepter", "special"), "special ("));
            CharacterBody rahkshi = Game.Rahkshi(out _);
            // In the shared game, where the scepter item was not given, the special keeps its
            // plain def.
            Assert.Equal("RAHKSHI_SPEC", rahkshi.skillLocator.special.skillDef.skillName);
        }
    }
}
