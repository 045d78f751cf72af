// The host's part: starts the stand-in game with the mod's plugin through the loader, prints what
// the plugin registered, as the game's catalogs hold it, then plays the slots named on the command
// line against a target in front.
//   dotnet run --project example -- [--skills] [--scepter] [--unlocked] [level=N] [skin=N]
//       [secondary=1] [special=1] [distance=N] [primary|secondary|utility|special ...]
using System;
using System.Collections.Generic;
using System.Linq;
using EntityStates;
using RoR2;
using RoR2.Skills;
using UnityEngine;

static class Program
{
    static int Main(string[] args)
    {
        Dictionary<string, string> options = args.Where(a => a.Contains('=')).ToDictionary(a => a.Split('=')[0], a => a.Split('=')[1]);
        List<Type> plugins = new List<Type> { typeof(R2API.R2APIPlugin), typeof(Rahkshi.Rahkshi) };
        if (args.Contains("--skills")) plugins.Add(typeof(SkillsPlusPlus.SkillsPlugin));
        if (args.Contains("--scepter")) plugins.Add(typeof(AncientScepter.AncientScepterPlugin));
        Play.StartGame(1, plugins.ToArray());
        PrintRegistration();

        if (args.Contains("--unlocked"))
        {
            foreach (UnlockableDef unlockable in UnlockableCatalog.allUnlockableDefs) Play.localUser.userProfile.GrantUnlockable(unlockable);
        }
        Loadout loadout = new Loadout("RahkshiBody");
        foreach (var pick in new[] { ("secondary", SkillSlot.Secondary), ("special", SkillSlot.Special) })
        {
            if (options.TryGetValue(pick.Item1, out string variant)) Refused(pick.Item1 + "=" + variant, loadout.SelectVariant(pick.Item2, int.Parse(variant)));
        }
        if (options.TryGetValue("skin", out string skin)) Refused("skin=" + skin, loadout.SelectSkin(int.Parse(skin)));

        GameObject display = Play.ShowLobby("Rahkshi");
        Play.Advance(1.2f);
        Console.WriteLine("Lobby display sounds: " + string.Join(", ", AkSoundEngine.Posted(display)));
        UnityEngine.Object.Destroy(display);

        float distance = options.TryGetValue("distance", out string d) ? float.Parse(d) : 3f;
        CharacterBody rahkshi = Play.Spawn("RahkshiBody", Vector3.zero, TeamIndex.Player, loadout, null, true);
        CharacterBody target = Play.Spawn("BeetleBody", new Vector3(0f, 0f, distance), TeamIndex.Monster);
        Play.Advance(0.1f);
        Material material = rahkshi.modelLocator.modelTransform.GetComponentInChildren<SkinnedMeshRenderer>().material;
        Console.WriteLine("Rahkshi: skin texture " + material.GetTexture("_MainTex").name + ", emission " + material.GetColor("_EmColor"));
        if (args.Contains("--scepter"))
        {
            AncientScepter.ItemBase<AncientScepter.AncientScepterItem>.instance.Give(rahkshi);
        }
        if (options.TryGetValue("level", out string level))
        {
            foreach (SkillSlot slot in new[] { SkillSlot.Primary, SkillSlot.Secondary, SkillSlot.Utility, SkillSlot.Special })
            {
                Console.WriteLine("Level " + slot + " to " + level + ": " + (SkillsPlusPlus.SkillModifierManager.LevelUp(rahkshi, slot, int.Parse(level)) ? "leveled" : "no modifier"));
            }
        }
        foreach (string slotName in args.Where(a => !a.Contains('=') && !a.StartsWith("--")))
        {
            SkillSlot slot = (SkillSlot)Enum.Parse(typeof(SkillSlot), slotName, true);
            Play.Aim(rahkshi, target ? target.corePosition : new Vector3(0f, 0f, distance));
            GenericSkill skill = rahkshi.skillLocator.GetSkill(slot);
            bool used = Play.UseSkill(rahkshi, slot);
            EntityStateMachine machine = EntityStateMachine.FindByCustomName(rahkshi.gameObject, skill.skillDef.activationStateMachineName);
            for (int i = 0; i < 600 && (machine.nextState != null || machine.state.GetType() != machine.mainStateType.stateType); i++) Play.Advance(Time.fixedDeltaTime);
            Play.Advance(0.1f);
            Console.WriteLine(slotName + " (" + Language.GetString(skill.skillDef.skillNameToken) + (used ? "" : ", not ready") + "):");
            Console.WriteLine("  target: " + Describe(target));
            Console.WriteLine("  Rahkshi: " + Describe(rahkshi) + ", armor " + rahkshi.armor + ", regen " + rahkshi.regen + "/s");
        }
        return 0;
    }

    static void Refused(string pick, UnlockableDef missing)
    {
        Console.WriteLine(pick + (missing ? ": refused, locked behind " + missing.cachedName : ": picked"));
    }

    static string Describe(CharacterBody body)
    {
        if (!body) return "dead";
        HealthComponent hc = body.healthComponent;
        DotController dots = body.GetComponent<DotController>();
        EntityStateMachine main = body.GetComponents<EntityStateMachine>()[0];
        return "health " + hc.health.ToString("0.##") + "/" + hc.fullHealth + ", shield " + hc.shield.ToString("0.##") + "/" + hc.fullShield
            + ", buffs [" + string.Join(", ", body.activeBuffs.Select(b => b.name + " " + body.GetBuffTime(b).ToString("0.##") + "s")) + "]"
            + ", dots [" + (dots ? string.Join(", ", dots.stacks.Select(s => s.dotIndex + " " + s.timeLeft.ToString("0.##") + "s")) : "") + "]"
            + ", stunned " + (main.state is StunState) + ", at " + body.transform.position;
    }

    static void PrintRegistration()
    {
        Console.WriteLine("Plugins: " + string.Join(", ", BepInEx.Bootstrap.Chainloader.PluginInfos.Keys));
        Console.WriteLine("ModCompat: Skills++ " + Rahkshi.ModCompat.SkillsPlusPlusEnabled + ", Ancient Scepter " + Rahkshi.ModCompat.AncientScepterEnabled);
        foreach (SurvivorDef survivor in SurvivorCatalog.allSurvivorDefs)
        {
            CharacterBody body = survivor.bodyPrefab.GetComponent<CharacterBody>();
            Console.WriteLine("Survivor: " + Language.GetString(survivor.displayNameToken) + ", " + Language.GetString(body.subtitleNameToken) + " (body " + survivor.bodyPrefab.name + ", display " + survivor.displayPrefab.name + ")");
            SkillLocator skills = body.GetComponent<SkillLocator>();
            Console.WriteLine("  passive: " + Language.GetString(skills.passiveSkill.skillNameToken));
            foreach (SkillSlot slot in new[] { SkillSlot.Primary, SkillSlot.Secondary, SkillSlot.Utility, SkillSlot.Special })
            {
                SkillFamily family = skills.GetSkill(slot).skillFamily;
                bool registered = SkillCatalog.allSkillFamilies.Contains(family);
                Console.WriteLine("  " + slot.ToString().ToLower() + ": " + string.Join("; ", family.variants.Select(v => Language.GetString(v.skillDef.skillNameToken) + Lock(v.unlockableDef))) + (registered ? "" : " (family not registered)"));
            }
            ModelSkinController skins = body.GetComponentInChildren<ModelSkinController>();
            Console.WriteLine("  skins: " + string.Join("; ", skins.skins.Select(s => Language.GetString(s.nameToken) + Lock(s.unlockableDef))));
            CharacterModel model = body.GetComponent<ModelLocator>().modelTransform.GetComponent<CharacterModel>();
            ItemDisplayRuleSet.KeyAssetRuleGroup[] groups = model.itemDisplayRuleSet.keyAssetRuleGroups;
            Console.WriteLine("  item displays: " + groups.Length + " rule groups, " + groups.Count(g => g.displayRuleGroup.rules.All(r => r.followerPrefab)) + " with a follower prefab");
        }
        foreach (UnlockableDef unlockable in UnlockableCatalog.allUnlockableDefs)
        {
            Console.WriteLine("Unlockable: " + unlockable.cachedName + ": " + unlockable.getHowToUnlockString());
        }
        foreach (GameObject master in MasterCatalog.allMasters.Where(m => m.name.Contains("Rahkshi")))
        {
            Console.WriteLine("Master: " + master.name + " spawns " + master.GetComponent<CharacterMaster>().bodyPrefab.name);
        }
        Console.WriteLine("States: " + string.Join(", ", EntityStateCatalog.stateTypes.Select(t => t.Name)));
    }

    static string Lock(UnlockableDef unlockable)
    {
        return unlockable ? " (locked behind " + unlockable.cachedName + ")" : "";
    }
}
