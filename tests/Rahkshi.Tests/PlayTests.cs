/*
 * Drives a spawned Rahkshi and target bodies through the game loop and checks the passive shield,
 * each of the four skills, and the stat and TakeDamage hooks by their numbers. Each test spawns
 * its own bodies with Game.Rahkshi and Game.Target. It then fires a skill with Game.Use or steps
 * time with Play.Advance, and reads health, shield, buffs, state machines and animator state.
 * Expected target health is written as sums taken from 1000.
 */
using System.Linq;
using EntityStates;
using RoR2;
using UnityEngine;
using Xunit;

namespace Rahkshi.Tests
{
    public class PlayTests
    {
        /// <summary>
        /// Offset three units along z from the spawn point, close enough for the melee and ram
        /// tests below to connect.
        /// </summary>
        private static readonly Vector3 front = new Vector3(0f, 0f, 3f);

        [Fact]
        public void PassiveGivesAFifthOfMaxHealthAsShieldAndTurnsNonRegenHealsIntoShield()
        {
            // Full health of 130 gives a shield of 130 / 5 = 26, and that shield starts full.
            CharacterBody rahkshi = Game.Rahkshi(out _);
            HealthComponent hc = rahkshi.healthComponent;
            Assert.Equal(130f, hc.fullHealth);
            Assert.Equal(26f, hc.fullShield);
            Assert.Equal(26f, hc.shield);

            // With shield emptied and health below full, a 20-point heal flagged true goes wholly
            // to shield (0 → 20) and health stays at 100. The same heal flagged false raises
            // health to 120.
            hc.shield = 0f;
            hc.health = 100f;
            hc.Heal(20f, default(ProcChainMask), true);
            Assert.Equal(20f, hc.shield);
            Assert.Equal(100f, hc.health);
            hc.Heal(20f, default(ProcChainMask), false);
            Assert.Equal(120f, hc.health);
        }

        [Fact]
        public void NonRegenHealsOnAnotherBodyStayHealth()
        {
            // The conversion belongs to the Rahkshi alone: a beetle's flagged heal of 20 still
            // lands as health, 500 → 520.
            Game.Rahkshi(out Vector3 place);
            CharacterBody other = Game.Target("BeetleBody", place + front);
            other.healthComponent.health = 500f;
            other.healthComponent.Heal(20f, default(ProcChainMask), true);
            Assert.Equal(520f, other.healthComponent.health);
        }

        [Fact]
        public void PrimaryHitsOncePerSwingKnocksLightTargetsBackAndAlternatesSwings()
        {
            CharacterBody rahkshi = Game.Rahkshi(out Vector3 place);
            CharacterBody light = Game.Target("BeetleBody", place + front);
            CharacterBody heavy = Game.Target("GolemBody", place + new Vector3(1f, 0f, 3f));
            Animator animator = rahkshi.modelLocator.modelTransform.GetComponent<Animator>();

            // One swing costs both targets 30 (1000 → 970), so the golem one unit to the side is
            // also in the arc. Only the light beetle is pushed beyond 4 units along z, while the
            // golem stays at 3 to three decimals.
            Game.Use(rahkshi, SkillSlot.Primary, light.corePosition);
            string first = animator.PlayingOn("FullBody, Override");
            Assert.Equal(970f, light.healthComponent.health);
            Assert.Equal(970f, heavy.healthComponent.health);
            Assert.True(light.transform.position.z > place.z + 3f + 1f);
            Assert.Equal(3f, heavy.transform.position.z - place.z, 3);

            // A second swing hits the golem once more for 30 (970 → 940). The two clip names read
            // from FullBody, Override must be SwingL and SwingR, in either order.
            Game.Use(rahkshi, SkillSlot.Primary, heavy.corePosition);
            Assert.Equal(940f, heavy.healthComponent.health);
            Assert.Equal(new[] { "SwingL", "SwingR" }, new[] { first, animator.PlayingOn("FullBody, Override") }.OrderBy(s => s));
            Assert.NotEqual(first, animator.PlayingOn("FullBody, Override"));
        }

        [Fact]
        public void SecondaryRamsStunsAndBleeds()
        {
            CharacterBody rahkshi = Game.Rahkshi(out Vector3 place);
            CharacterBody light = Game.Target("BeetleBody", place + front);
            CharacterBody heavy = Game.Target("GolemBody", place + new Vector3(1f, 0f, 3f));

            // The ram lays exactly one bleed stack lasting bleedDuration, 3 s. Health is 934 minus
            // 2.4 for each tick already run, i.e. 66 up front plus 2.4 per bleed tick.
            Game.Use(rahkshi, SkillSlot.Secondary, light.corePosition);
            DotController.Stack bleed = light.GetComponent<DotController>().stacks.Single();
            Assert.Equal(DotController.DotIndex.Bleed, bleed.dotIndex);
            Assert.Equal(rahkshi.GetComponent<RahkshiBehaviour>().bleedDuration, bleed.duration);
            Assert.Equal(3f, bleed.duration);
            Assert.Equal(934f - 2.4f * bleed.ticks, light.healthComponent.health, 2);
            Assert.IsType<StunState>(light.GetComponents<EntityStateMachine>()[0].state);
            // The beetle keeps exactly one SetStateOnHurt, so the ram adds none to a target that
            // already has one.
            Assert.Single(light.GetComponents<SetStateOnHurt>());

            // A target without its own stun gets a temporary one, gone again 2.1 s later.
            Assert.NotNull(heavy.GetComponent<SetStateOnHurt>());
            Assert.IsType<StunState>(heavy.GetComponents<EntityStateMachine>()[0].state);
            // After 2.2 s, past the 2.1 s lifetime of the golem's temporary component, both stuns
            // have ended and that component is removed, while the beetle's own SetStateOnHurt
            // stays.
            Play.Advance(2.2f);
            Assert.IsNotType<StunState>(light.GetComponents<EntityStateMachine>()[0].state);
            Assert.IsNotType<StunState>(heavy.GetComponents<EntityStateMachine>()[0].state);
            Assert.Null(heavy.GetComponent<SetStateOnHurt>());
            Assert.NotNull(light.GetComponent<SetStateOnHurt>());
        }

        [Fact]
        public void UtilityLowersArmorRaisesRegenAndBringsShieldBackAfterAHit()
        {
            CharacterBody rahkshi = Game.Rahkshi(out Vector3 place);
            CharacterBody enemy = Game.Target("BeetleBody", place + front);
            Animator animator = rahkshi.modelLocator.modelTransform.GetComponent<Animator>();
            Transform muzzle = rahkshi.modelLocator.modelTransform.GetComponent<ChildLocator>().FindChild("CenterMuzzle");

            // After a 50-point hit from the beetle, using the utility leaves shield at 0 and
            // applies utilityBuff, taking armor to 30 and regen to 14.
            rahkshi.healthComponent.TakeDamage(new DamageInfo { damage = 50f, attacker = enemy.gameObject });
            Game.Use(rahkshi, SkillSlot.Utility, enemy.corePosition);
            Assert.Equal(0f, rahkshi.healthComponent.shield);
            Assert.True(rahkshi.HasBuff(Prefabs.utilityBuff));
            Assert.Equal(30f, rahkshi.armor);
            Assert.Equal(14f, rahkshi.regen, 3);
            Assert.True(animator.GetBool("UtilityOver"));
            Assert.Contains(muzzle.Cast<Transform>(), t => t.gameObject.name == "RahkshiHealEffect(Clone)");

            // Shield refills within 0.8 s. A new hit drops it back to 0, and it stays at 0 for at
            // least 0.3 s but is back by 1.0 s after the hit.
            Play.Advance(0.8f);
            Assert.True(rahkshi.healthComponent.shield > 0f);
            rahkshi.healthComponent.TakeDamage(new DamageInfo { damage = 50f, attacker = enemy.gameObject });
            Assert.Equal(0f, rahkshi.healthComponent.shield);
            Play.Advance(0.3f);
            Assert.Equal(0f, rahkshi.healthComponent.shield);
            Play.Advance(0.7f);
            Assert.True(rahkshi.healthComponent.shield > 0f);

            // 2.8 s after the skill the buff has run out: armor is back to 90, regen to 1, and
            // UtilityOver is cleared.
            Play.Advance(1f);
            Assert.False(rahkshi.HasBuff(Prefabs.utilityBuff));
            Assert.Equal(90f, rahkshi.armor);
            Assert.Equal(1f, rahkshi.regen, 3);
            Assert.False(animator.GetBool("UtilityOver"));
        }

        [Fact]
        public void StatHookAddsShieldOnlyToRahkshiAndTheBuffsNumbersWithTheKillBonusClamped()
        {
            CharacterBody rahkshi = Game.Rahkshi(out Vector3 place);
            CharacterBody beetle = Game.Target("BeetleBody", place + front);
            Assert.Equal(0f, beetle.maxShield);

            // With hpBuff at 0.4 and the buff on, regen is 1 + 13 + 32.5. Here 13 is a tenth and
            // 32.5 a quarter of the 130 full health, so the 0.4 counts only as 0.25.
            rahkshi.GetComponent<RahkshiBehaviour>().hpBuff = 0.4f;
            rahkshi.AddTimedBuffAuthority(Prefabs.utilityBuff.buffIndex, 1f);
            beetle.AddTimedBuffAuthority(Prefabs.utilityBuff.buffIndex, 1f);
            // The short step lets the added buffs show in the stats before they are read.
            Play.Advance(0.04f);
            Assert.Equal(1f + 13f + 32.5f, rahkshi.regen, 3);
            Assert.Equal(30f, rahkshi.armor);
            // Without RahkshiBehaviour the regen is a flat 4.
            Assert.Equal(4f, beetle.regen, 3);
            // The beetle gets the same armor change but no shield and no health-scaled regen.
            Assert.Equal(-60f, beetle.armor);
        }

        [Fact]
        public void TakeDamageHookStunsAndBleedsOnlyForTheRahkshisMarkedHit()
        {
            CharacterBody rahkshi = Game.Rahkshi(out Vector3 place);
            CharacterBody beetle = Game.Target("BeetleBody", place + front);
            CharacterBody golem = Game.Target("GolemBody", place + front);
            rahkshi.GetComponent<RahkshiBehaviour>().bleedDuration = 5f;

            // Three hits that are not the marked one: one with no attacker, one from the golem,
            // and one from the Rahkshi with BypassBlock added to BleedOnHit. None of them bleeds
            // or stuns the beetle.
            beetle.healthComponent.TakeDamage(new DamageInfo { damage = 10f, damageType = DamageType.BleedOnHit });
            beetle.healthComponent.TakeDamage(new DamageInfo { damage = 10f, damageType = DamageType.BleedOnHit, attacker = golem.gameObject });
            beetle.healthComponent.TakeDamage(new DamageInfo { damage = 10f, damageType = DamageType.BleedOnHit | DamageType.BypassBlock, attacker = rahkshi.gameObject });
            Assert.Null(beetle.GetComponent<DotController>());
            Assert.IsNotType<StunState>(beetle.GetComponents<EntityStateMachine>()[0].state);

            // Only BleedOnHit alone, from the Rahkshi, counts. It bleeds for the 5 s set on
            // bleedDuration and queues a stun as nextState instead of entering it at once.
            beetle.healthComponent.TakeDamage(new DamageInfo { damage = 10f, damageType = DamageType.BleedOnHit, attacker = rahkshi.gameObject });
            Assert.Equal(5f, beetle.GetComponent<DotController>().stacks.Single().duration);
            Assert.IsType<StunState>(beetle.GetComponents<EntityStateMachine>()[0].nextState);
        }
    }
}
