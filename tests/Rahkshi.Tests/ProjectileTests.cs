/*
 * Checks the projectile and channelled skills by stepping time in small slices and reading live
 * projectiles, state machines and health. The thrown-staff test follows the Throw machine until
 * the staff object is gone. The Sunder tests sum direct and blast damage on targets at several
 * distances. The Eradicate tests count bleed stacks to count beam shots, and the one test that
 * changes a static fire rate restores it in finally.
 */
using System.Linq;
using EntityStates;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using Xunit;

namespace Rahkshi.Tests
{
    public class ProjectileTests
    {
        private static readonly Vector3 front = new Vector3(0f, 0f, 3f);

        [Fact]
        public void ThrownStaffHitsOnItsWayOutAndTheSkillEndsWhenItIsBack()
        {
            // The throw state has to be listed in EntityStateCatalog.stateTypes.
            CharacterBody rahkshi = Game.RahkshiWith(SkillSlot.Secondary, out Vector3 place);
            Assert.Contains(typeof(RahkshiSecondaryThrow), EntityStateCatalog.stateTypes);
            CharacterBody target = Game.Target("BeetleBody", place + front);
            Transform weapon = rahkshi.modelLocator.modelTransform.GetComponent<ChildLocator>().FindChild("weapon");
            EntityStateMachine machine = EntityStateMachine.FindByCustomName(rahkshi.gameObject, "Throw");

            Play.Aim(rahkshi, target.corePosition);
            Assert.True(Play.UseSkill(rahkshi, SkillSlot.Secondary));
            // At 0.3 s one staff is live at travel speed 120, and the weapon model is hidden by
            // scaling it to zero. By 0.5 s the outbound hit has taken 31.2 (1000 → 968.8) while
            // the Throw machine is still in the throw state.
            Play.Advance(0.3f);
            BoomerangProjectile staff = Game.Live<BoomerangProjectile>("RahkshiAltM2Projectile(Clone)").Single();
            Assert.Equal(120f, staff.travelSpeed);
            Assert.Equal(Vector3.zero, weapon.localScale);
            Play.Advance(0.2f);
            Assert.Equal(968.8f, target.healthComponent.health, 3);
            Assert.IsType<RahkshiSecondaryThrow>(machine.state);

            // Runs up to 300 steps of 0.02 s, a 6 s cap. At every step the staff is live, the
            // throw state still runs, or a next state is queued, so the skill cannot end before
            // the staff is back.
            for (int i = 0; i < 300 && staff; i++)
            {
                Play.Advance(0.02f);
                Assert.True(staff || machine.state is RahkshiSecondaryThrow || machine.nextState != null);
            }
            Assert.False(staff);
            // 0.04 s after the staff is gone the machine is Idle and the weapon scale is one
            // again. Health is unchanged, so the return trip does not hit the target a second
            // time.
            Play.Advance(0.04f);
            Assert.IsType<Idle>(machine.state);
            Assert.Equal(Vector3.one, weapon.localScale);
            Assert.Equal(968.8f, target.healthComponent.health, 3);
        }

        [Fact]
        public void SunderHitsDirectlyThenBlastsHalvingItsDirectTarget()
        {
            CharacterBody rahkshi = Game.Rahkshi(out Vector3 place);
            CharacterBody direct = Game.Target("BeetleBody", place + front);
            CharacterBody near = Game.Target("BeetleBody", place + new Vector3(6f, 0f, 3f));
            CharacterBody far = Game.Target("BeetleBody", place + new Vector3(30f, 0f, 3f));

            Play.Aim(rahkshi, direct.corePosition);
            Assert.True(Play.UseSkill(rahkshi, SkillSlot.Special));
            // The projectile appears between 0.24 s and 0.28 s after the skill is used.
            Play.Advance(0.24f);
            Assert.Empty(Game.Live<ProjectileController>("RahkshiSpecialProjectile(Clone)"));
            Play.Advance(0.04f);
            Assert.Single(Game.Live<ProjectileController>("RahkshiSpecialProjectile(Clone)"));
            Play.Advance(0.3f);

            // The direct target takes 48 from the hit plus 90 from the blast, half of the 180
            // taken by the beetle 6 units away. The beetle 30 units away is outside the blast.
            // Only the direct target gets specDMGResist, and it is gone within 1 s.
            Assert.Equal(1000f - 48f - 90f, direct.healthComponent.health, 3);
            Assert.Equal(1000f - 180f, near.healthComponent.health, 3);
            Assert.Equal(1000f, far.healthComponent.health, 3);
            Assert.True(direct.HasBuff(Prefabs.specDMGResist));
            Assert.False(near.HasBuff(Prefabs.specDMGResist));
            Assert.NotEmpty(Game.Live<EffectComponent>("RahkshiSpecialProjectileImpact(Clone)"));
            Play.Advance(1f);
            Assert.False(direct.HasBuff(Prefabs.specDMGResist));
        }

        [Fact]
        public void SunderBlastAddsFivePercentOfFullHealthToBossesAndElites()
        {
            CharacterBody rahkshi = Game.Rahkshi(out Vector3 place);
            CharacterMaster bossMaster = new GameObject("BossMaster").AddComponent<CharacterMaster>();
            bossMaster.isBoss = true;
            // Boss status comes from the master's isBoss flag, and elite status from the affixRed
            // buff added below.
            CharacterBody boss = Play.Spawn("BeetleBody", place + new Vector3(4f, 0f, 3f), TeamIndex.Monster, null, bossMaster);
            CharacterBody elite = Game.Target("BeetleBody", place + new Vector3(-4f, 0f, 3f));
            elite.AddTimedBuffAuthority(StockAssets.affixRed.buffIndex, 100f);
            CharacterBody plain = Game.Target("BeetleBody", place + front);

            Play.Aim(rahkshi, plain.corePosition);
            Game.Use(rahkshi, SkillSlot.Special, plain.corePosition);
            Play.Advance(0.2f);
            // Boss and elite each take the 180 blast plus 50, which is 5% of 1000 full health. The
            // plain direct target gets no bonus: 48 + 90.
            Assert.Equal(1000f - 180f - 50f, boss.healthComponent.health, 3);
            Assert.Equal(1000f - 180f - 50f, elite.healthComponent.health, 3);
            Assert.Equal(1000f - 48f - 90f, plain.healthComponent.health, 3);
            Object.Destroy(boss.gameObject);
        }

        [Fact]
        public void EradicateChargesThenFiresItsBeamForFiveSeconds()
        {
            CharacterBody rahkshi = Game.RahkshiWith(SkillSlot.Special, out Vector3 place);
            CharacterBody target = Game.Target("BeetleBody", place + front);
            // Health is raised far above anything the beam can deal, so the target lives through
            // all 5 s.
            target.healthComponent.health = 100000f;
            target.baseMaxHealth = 100000f;
            Animator animator = rahkshi.modelLocator.modelTransform.GetComponent<Animator>();
            Transform laser = rahkshi.modelLocator.modelTransform.GetComponent<ChildLocator>().FindChild("Laser");
            EntityStateMachine machine = EntityStateMachine.FindByCustomName(rahkshi.gameObject, "Body");

            Play.Aim(rahkshi, target.corePosition);
            Assert.True(Play.UseSkill(rahkshi, SkillSlot.Special));
            // At 0.98 s the charge state still runs. By 1.18 s the fire state has begun, the laser
            // effect sits under the Laser child, and the first shot has dealt 36 and stunned the
            // target.
            Play.Advance(0.98f);
            Assert.IsType<RahkshiSpecialAltBase>(machine.state);
            Assert.False(animator.GetBool("SpecialOver"));
            Play.Advance(0.2f);
            Assert.IsType<RahkshiSpecialAltFire>(machine.state);
            Transform effect = laser.Cast<Transform>().Single(t => t.gameObject.name == "RahkshiSpecialLaserEffect(Clone)");
            // The laser's end is kept out along the aim.
            Assert.True(Vector3.Dot((effect.Find("End").position - effect.position).normalized, rahkshi.inputBank.aimDirection) > 0.999f);
            Assert.Equal(100000f - 36f, target.healthComponent.health, 1);
            Assert.IsType<StunState>(target.GetComponents<EntityStateMachine>()[0].state);

            // After 5 s of firing the machine is back in RahkshiMain, SpecialOver is set and the
            // laser effect is removed.
            Play.Advance(5f);
            Assert.IsType<RahkshiMain>(machine.state);
            Assert.True(animator.GetBool("SpecialOver"));
            Assert.DoesNotContain(laser.Cast<Transform>(), t => t.gameObject.name == "RahkshiSpecialLaserEffect(Clone)");
            // A shot every 8 steps, the first step past 0.15 s, over the 5 s: 31 shots, each bleeding.
            Assert.Equal(31, target.GetComponent<DotController>().stacks.Count(s => s.dotIndex == DotController.DotIndex.Bleed));
        }

        [Fact]
        public void EradicateFiresFasterWithFireFrequency()
        {
            // fireFrequency is static, so doubling it doubles the 31 shots to 62 bleed stacks. The
            // finally block restores 1 so that later tests see the normal rate.
            RahkshiSpecialAltFire.fireFrequency = 2f;
            try
            {
                CharacterBody rahkshi = Game.RahkshiWith(SkillSlot.Special, out Vector3 place);
                CharacterBody target = Game.Target("BeetleBody", place + front);
                target.healthComponent.health = 100000f;
                target.baseMaxHealth = 100000f;
                Game.Use(rahkshi, SkillSlot.Special, target.corePosition);
                Assert.Equal(62, target.GetComponent<DotController>().stacks.Count);
            }
            finally
            {
                RahkshiSpecialAltFire.fireFrequency = 1f;
            }
        }
    }
}
