// Stand-in for the game's run: the play entry points that the host's part (the example and the
// tests) uses to start the game with plugins, spawn and aim bodies, use skills, pass time, show the
// lobby and end a run.
using System;
using System.Linq;
using RoR2.ContentManagement;
using RoR2.Skills;
using UnityEngine;

namespace RoR2
{
    // A variant per skill slot and a skin, for one body; locked ones cannot be picked.
    public class Loadout
    {
        public readonly GameObject bodyPrefab;
        public readonly int[] variants = new int[4];
        public int skin;

        public Loadout(string bodyName)
        {
            this.bodyPrefab = BodyCatalog.GetBodyPrefab(BodyCatalog.FindBodyIndex(bodyName));
        }

        // Picks a variant; returns the unlockable it waits for when locked, else null.
        public UnlockableDef SelectVariant(SkillSlot slot, int variant)
        {
            UnlockableDef unlockable = this.bodyPrefab.GetComponent<SkillLocator>().GetSkill(slot).skillFamily.variants[variant].unlockableDef;
            if (!Play.localUser.userProfile.HasUnlockable(unlockable))
            {
                return unlockable;
            }
            this.variants[(int)slot] = variant;
            return null;
        }

        public UnlockableDef SelectSkin(int skinIndex)
        {
            UnlockableDef unlockable = this.bodyPrefab.GetComponentInChildren<ModelSkinController>(true).skins[skinIndex].unlockableDef;
            if (!Play.localUser.userProfile.HasUnlockable(unlockable))
            {
                return unlockable;
            }
            this.skin = skinIndex;
            return null;
        }
    }

    public static class Play
    {
        public static LocalUser localUser = new LocalUser();

        // Loads the plugins through the loader, assigns content and installs achievements. Rolls
        // come from the seed.
        public static void StartGame(int seed, params Type[] plugins)
        {
            Util.rng = new System.Random(seed);
            BepInEx.Bootstrap.Chainloader.Load(plugins);
            Engine.FlushDestroys();
            ContentManager.AssignContent();
            localUser.InstallAchievements();
        }

        // Spawns a body by name on a team, with a loadout; a player body becomes the local user's.
        public static CharacterBody Spawn(string bodyName, Vector3 position, TeamIndex team, Loadout loadout = null, CharacterMaster master = null, bool player = false)
        {
            GameObject prefab = BodyCatalog.GetBodyPrefab(BodyCatalog.FindBodyIndex(bodyName));
            GameObject instance = UnityEngine.Object.Instantiate(prefab, position, Quaternion.identity);
            CharacterBody body = instance.GetComponent<CharacterBody>();
            body.master = master;
            body.GetComponent<TeamComponent>().teamIndex = team;
            SkillLocator skills = body.skillLocator;
            for (int slot = 0; slot < 4 && skills; slot++)
            {
                GenericSkill skill = skills.GetSkill((SkillSlot)slot);
                if (skill && skill.skillFamily)
                {
                    skill.SetBaseSkill(skill.skillFamily.variants[loadout != null ? loadout.variants[slot] : 0].skillDef);
                }
            }
            ModelSkinController skins = body.GetComponentInChildren<ModelSkinController>();
            if (skins && skins.skins.Length > 0)
            {
                skins.ApplySkin(loadout != null ? loadout.skin : 0);
            }
            if (player)
            {
                localUser.SetBody(body);
            }
            return body;
        }

        // Spawns a master by name, which spawns its body.
        public static CharacterBody SpawnMaster(string masterName, Vector3 position)
        {
            GameObject master = UnityEngine.Object.Instantiate(MasterCatalog.FindMasterPrefab(masterName));
            return master.GetComponent<CharacterMaster>().SpawnBody(position, Quaternion.identity);
        }

        public static void Aim(CharacterBody body, Vector3 point)
        {
            body.inputBank.aimDirection = (point - body.aimOriginTransform.position).normalized;
        }

        public static bool UseSkill(CharacterBody body, SkillSlot slot)
        {
            return body.skillLocator.GetSkill(slot).ExecuteIfReady();
        }

        // Passes time in fixed steps.
        public static void Advance(float seconds)
        {
            int count = (int)Math.Round(seconds / Time.fixedDeltaTime);
            for (int i = 0; i < count; i++)
            {
                Engine.FixedStep();
                if (localUser.cachedBody == null && !ReferenceEquals(localUser.cachedBody, null))
                {
                    localUser.SetBody(null);
                }
            }
        }

        // Shows a survivor's display in the lobby.
        public static GameObject ShowLobby(string survivorName)
        {
            SurvivorDef survivor = SurvivorCatalog.allSurvivorDefs.First(s => s.cachedName == survivorName);
            return UnityEngine.Object.Instantiate(survivor.displayPrefab);
        }

        public static void EndRun(bool win, DifficultyIndex difficulty)
        {
            GameEndingDef ending = ScriptableObject.CreateInstance<GameEndingDef>();
            ending.isWin = win;
            Run.GameOver(new Run(), new RunReport { gameEnding = ending, ruleBook = new RuleBook { difficulty = difficulty } });
        }
    }
}
