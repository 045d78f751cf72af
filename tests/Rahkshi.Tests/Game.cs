using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using RoR2;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Rahkshi.Tests
{
    // The one started game the tests share, as the example starts it with both companions: R2API,
    // Skills++, Ancient Scepter and the mod. Each test plays at its own place, far from the others.
    static class Game
    {
        private static int places;
        private static readonly System.Collections.Generic.List<CharacterBody> spawned = new System.Collections.Generic.List<CharacterBody>();

        static Game()
        {
            Play.StartGame(7, typeof(R2API.R2APIPlugin), typeof(SkillsPlusPlus.SkillsPlugin), typeof(AncientScepter.AncientScepterPlugin), typeof(Rahkshi));
        }

        // A new place; what earlier tests spawned is gone.
        public static Vector3 Place()
        {
            spawned.ForEach(b => UnityEngine.Object.Destroy(b ? b.gameObject : null));
            spawned.Clear();
            Engine.FlushDestroys();
            return new Vector3(1000f * ++places, 0f, 0f);
        }

        // A level-1 Rahkshi at a new place, settled, that never crits.
        public static CharacterBody Rahkshi(out Vector3 place, Loadout loadout = null, bool player = false)
        {
            place = Place();
            CharacterBody body = Play.Spawn("RahkshiBody", place, TeamIndex.Player, loadout, null, player);
            spawned.Add(body);
            body.baseCrit = 0f;
            Play.Advance(0.1f);
            return body;
        }

        public static CharacterBody Target(string bodyName, Vector3 at)
        {
            CharacterBody body = Play.Spawn(bodyName, at, TeamIndex.Monster);
            spawned.Add(body);
            Play.Advance(0.02f);
            return body;
        }

        // Uses a slot aimed at a point, and lets its state run back to the machine's main state.
        public static void Use(CharacterBody body, SkillSlot slot, Vector3 aim)
        {
            Play.Aim(body, aim);
            Assert.True(Play.UseSkill(body, slot));
            EntityStateMachine machine = EntityStateMachine.FindByCustomName(body.gameObject, body.skillLocator.GetSkill(slot).skillDef.activationStateMachineName);
            for (int i = 0; i < 600 && (machine.nextState != null || machine.state.GetType() != machine.mainStateType.stateType); i++)
            {
                Play.Advance(Time.fixedDeltaTime);
            }
        }

        // A Rahkshi with an alternate picked, unlocked for the pick only, so the profile stays as
        // the unlock tests expect it.
        public static CharacterBody RahkshiWith(SkillSlot slot, out Vector3 place)
        {
            Loadout loadout = new Loadout("RahkshiBody");
            UnlockableDef unlockable = loadout.bodyPrefab.GetComponent<SkillLocator>().GetSkill(slot).skillFamily.variants[1].unlockableDef;
            bool had = Play.localUser.userProfile.HasUnlockable(unlockable);
            Play.localUser.userProfile.GrantUnlockable(unlockable);
            Assert.Null(loadout.SelectVariant(slot, 1));
            if (!had)
            {
                Play.localUser.userProfile.RevokeUnlockable(unlockable);
            }
            return Rahkshi(out place, loadout);
        }

        public static T[] Live<T>(string name) where T : Component
        {
            return UnityEngine.Object.FindObjectsOfType<T>().Where(c => c.gameObject.name == name).ToArray();
        }

        // Runs the example in a process of its own, so it starts its own game.
        public static string Example(params string[] args)
        {
            string dll = Path.Combine(AppContext.BaseDirectory, "Example.dll");
            ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + dll + "\" " + string.Join(" ", args)) { RedirectStandardOutput = true, UseShellExecute = false };
            using (Process process = Process.Start(start))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
                return output;
            }
        }

        // The example's line that starts with the text given, trimmed.
        public static string Line(string output, string start)
        {
            return output.Split('\n').Select(l => l.Trim()).First(l => l.StartsWith(start));
        }
    }
}
