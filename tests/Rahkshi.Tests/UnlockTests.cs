/*
 * Checks the Rahkshi's unlockables and display pieces against the local user's profile. It covers
 * the two skins from run wins, Eradicate from Titan laser hits, Interdict from a Sunder kill, the
 * skin materials, the lobby screech and the doppelganger master. A locked entry shows up as the
 * UnlockableDef returned by SelectSkin or SelectVariant, and as null once the profile holds it.
 * Profile state carries from one step to the next inside a test, so the order of the run endings
 * and hits matters.
 */
using System.Linq;
using RoR2;
using UnityEngine;
using Xunit;

namespace Rahkshi.Tests
{
    public class UnlockTests
    {
        private static UserProfile Profile { get { return Play.localUser.userProfile; } }

        [Fact]
        public void RunWinsAsRahkshiGrantTheMasteryAndGrandMasterySkins()
        {
            Game.Place();
            Loadout loadout = new Loadout("RahkshiBody");
            // While locked, selecting skin 1 or 2 yields its UnlockableDef.
            Assert.Same(Achievements.rahkshiSkin01Def, loadout.SelectSkin(1));
            Assert.Same(Achievements.rahkshiSkin02Def, loadout.SelectSkin(2));

            // None of these runs may grant either skin: a win as Commando on Eclipse8, a win as
            // the Rahkshi on Normal, and a loss on Eclipse8.
            Play.Spawn("CommandoBody", Game.Place(), TeamIndex.Player, null, null, true);
            Play.EndRun(true, DifficultyIndex.Eclipse8);
            Game.Rahkshi(out _, null, true);
            Play.EndRun(true, DifficultyIndex.Normal);
            Play.EndRun(false, DifficultyIndex.Eclipse8);
            Assert.False(Profile.HasUnlockable(Achievements.rahkshiSkin01Def));
            Assert.False(Profile.HasUnlockable(Achievements.rahkshiSkin02Def));

            // A win on Hard grants the mastery skin only, and the later win on Eclipse1 grants the
            // grand mastery skin.
            Play.EndRun(true, DifficultyIndex.Hard);
            Assert.True(Profile.HasUnlockable(Achievements.rahkshiSkin01Def));
            Assert.False(Profile.HasUnlockable(Achievements.rahkshiSkin02Def));
            Assert.Null(loadout.SelectSkin(1));

            Play.EndRun(true, DifficultyIndex.Eclipse1);
            Assert.True(Profile.HasUnlockable(Achievements.rahkshiSkin02Def));
            Assert.Null(loadout.SelectSkin(2));
        }

        [Fact]
        public void TwentyThreeTitanLaserTicksOnTheCurrentRahkshiGrantEradicate()
        {
            CharacterBody rahkshi = Game.Rahkshi(out Vector3 place, null, true);
            CharacterBody other = Play.Spawn("RahkshiBody", place + new Vector3(5f, 0f, 0f), TeamIndex.Player);
            CharacterBody titan = Game.Target("TitanBody", place + new Vector3(0f, 0f, 20f));
            // One Titan laser tick: the damage coefficient times the Titan's damage, divided by
            // the fire frequency.
            float tick = EntityStates.TitanMonster.FireMegaLaser.damageCoefficient * titan.damage / EntityStates.TitanMonster.FireMegaLaser.fireFrequency;
            Assert.Same(Achievements.rahkshiSpecAltDef, new Loadout("RahkshiBody").SelectVariant(SkillSlot.Special, 1));

            // Eradicate stays locked after 22 exact ticks on the current Rahkshi, matching ticks
            // on a second Rahkshi body, a tick one point too large and a tick with no attacker.
            // The 23rd exact Titan tick on the current body grants it.
            for (int i = 0; i < 22; i++)
            {
                rahkshi.healthComponent.TakeDamage(new DamageInfo { damage = tick, attacker = titan.gameObject });
                other.healthComponent.TakeDamage(new DamageInfo { damage = tick, attacker = titan.gameObject });
            }
            rahkshi.healthComponent.TakeDamage(new DamageInfo { damage = tick + 1f, attacker = titan.gameObject });
            rahkshi.healthComponent.TakeDamage(new DamageInfo { damage = tick });
            Assert.False(Profile.HasUnlockable(Achievements.rahkshiSpecAltDef));

            rahkshi.healthComponent.TakeDamage(new DamageInfo { damage = tick, attacker = titan.gameObject });
            Assert.True(Profile.HasUnlockable(Achievements.rahkshiSpecAltDef));
            Assert.Null(new Loadout("RahkshiBody").SelectVariant(SkillSlot.Special, 1));
            Object.Destroy(other.gameObject);
        }

        [Fact]
        public void AFlyingVerminKilledBySundersBlastAfterItsDirectHitGrantsInterdict()
        {
            CharacterBody rahkshi = Game.Rahkshi(out Vector3 place, null, true);
            CharacterBody other = Game.Target("FlyingVerminBody", place + new Vector3(0f, 0f, 3f));
            // A kill by a direct hit alone, even while the vermin carries specDMGResist, does not
            // grant Interdict. A kill through Sunder does.
            other.AddTimedBuffAuthority(Prefabs.specDMGResist.buffIndex, 1f);
            other.healthComponent.TakeDamage(new DamageInfo { damage = 500f, attacker = rahkshi.gameObject });
            Play.Advance(0.04f);
            Assert.False(other);
            Assert.False(Profile.HasUnlockable(Achievements.rahkshiM2AltDef));

            CharacterBody vermin = Game.Target("FlyingVerminBody", place + new Vector3(0f, 0f, 3f));
            Game.Use(rahkshi, SkillSlot.Special, vermin.corePosition);
            Play.Advance(0.2f);
            Assert.False(vermin);
            Assert.True(Profile.HasUnlockable(Achievements.rahkshiM2AltDef));
        }

        [Fact]
        public void APickedSkinSetsTheModelsMaterial()
        {
            Game.Place();
            string[] textures = new string[3];
            Color[] emissions = new Color[3];
            UnlockableDef[] unlocks = { null, Achievements.rahkshiSkin01Def, Achievements.rahkshiSkin02Def };
            for (int skin = 0; skin < 3; skin++)
            {
                // Each skin's unlock is granted just long enough to select it, then revoked unless
                // the profile already held it, so the profile is left as it was found. Index 0 has
                // no unlock.
                bool had = Profile.HasUnlockable(unlocks[skin]);
                Profile.GrantUnlockable(unlocks[skin]);
                Loadout loadout = new Loadout("RahkshiBody");
                Assert.Null(loadout.SelectSkin(skin));
                if (!had) Profile.RevokeUnlockable(unlocks[skin]);
                Material material = Game.Rahkshi(out _, loadout).modelLocator.modelTransform.GetComponentInChildren<SkinnedMeshRenderer>().material;
                textures[skin] = material.GetTexture("_MainTex").name;
                emissions[skin] = material.GetColor("_EmColor");
            }
            // Expected main-texture names and _EmColor values, in skin order 0, 1, 2.
            Assert.Equal(new[] { "base_MainTex", "mastery_MainTex", "grandmastery_MainTex" }, textures);
            Assert.Equal(new[] { new Color(1f, 0.61961f, 0f), new Color(0.32192f, 0.73737f, 0.61176f), new Color(0f, 0.57255f, 0.73725f) }, emissions);
        }

        [Fact]
        public void TheLobbyDisplayScreechesOnceAfterItsDelay()
        {
            Game.Place();
            GameObject display = Play.ShowLobby("Rahkshi");
            // No sound by 0.9 s, one screech by 1.1 s, and still only one a second later.
            Play.Advance(0.9f);
            Assert.Empty(AkSoundEngine.Posted(display));
            Play.Advance(0.2f);
            Assert.Equal(new[] { "Play_Rahkshi_Screech" }, AkSoundEngine.Posted(display));
            Play.Advance(1f);
            Assert.Single(AkSoundEngine.Posted(display));
            Object.Destroy(display);
        }

        [Fact]
        public void TheDoppelgangerMasterSpawnsARahkshiOnTheMonsterTeam()
        {
            // RahkshiMaster yields a RahkshiBody on the Monster team whose four slots hold these
            // skill names.
            CharacterBody doppelganger = Play.SpawnMaster("RahkshiMaster", Game.Place());
            Assert.Equal(BodyCatalog.FindBodyIndex("RahkshiBody"), doppelganger.bodyIndex);
            Assert.Equal(TeamIndex.Monster, doppelganger.teamComponent.teamIndex);
            Assert.Equal(new[] { "RAHKSHI_M1", "RAHKSHI_M2", "RAHKSHI_UTIL", "RAHKSHI_SPEC" },
                new[] { SkillSlot.Primary, SkillSlot.Secondary, SkillSlot.Utility, SkillSlot.Special }.Select(s => doppelganger.skillLocator.GetSkill(s).skillDef.skillName));
            // Both the master and the body are destroyed so later tests start without them.
            Object.Destroy(doppelganger.master.gameObject);
            Object.Destroy(doppelganger.gameObject);
        }
    }
}
