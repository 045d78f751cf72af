// Stand-in for the game's stock assets, by the paths the mod names: each is built with just the
// children and components the mod touches. Health, damage and mass are stand-in numbers.
using System;
using System.Collections.Generic;
using EntityStates;
using RoR2.ContentManagement;
using RoR2.Projectile;
using RoR2.Skills;
using UnityEngine;

namespace RoR2
{
    public static class StockAssets
    {
        private static readonly Dictionary<string, UnityEngine.Object> cache = new Dictionary<string, UnityEngine.Object>(StringComparer.OrdinalIgnoreCase);

        // The game's own content: its bodies, a master and an elite buff.
        public static readonly ContentPack pack = new ContentPack { identifier = "RoR2.BaseContent" };
        public static readonly BuffDef affixRed = Buff("AffixRed", ScriptableObject.CreateInstance<EliteDef>());

        static StockAssets()
        {
            pack.buffDefs.Add(affixRed);
            foreach (string body in new[] { "CommandoBody", "CrocoBody", "MageBody", "BeetleBody", "GolemBody", "FlyingVerminBody", "TitanBody" })
            {
                pack.bodyPrefabs.Add(Load(body) as GameObject);
            }
            pack.masterPrefabs.Add(Load("Prefabs/CharacterMasters/CommandoMonsterMaster") as GameObject);
        }

        private static BuffDef Buff(string name, EliteDef elite)
        {
            BuffDef buff = ScriptableObject.CreateInstance<BuffDef>();
            buff.name = name;
            buff.eliteDef = elite;
            return buff;
        }

        /// <summary>
        /// The key is the file name alone, compared without regard to case, with the folder and any
        /// .prefab or .mat ending dropped, so two paths that end in the same name share one cached
        /// object, unlike Unity's loaders, which tell full paths apart.
        /// </summary>
        public static UnityEngine.Object Load(string path)
        {
            string key = path.Substring(path.LastIndexOf('/') + 1).Replace(".prefab", "").Replace(".mat", "");
            if (!cache.TryGetValue(key, out UnityEngine.Object asset))
            {
                cache[key] = asset = Build(key);
                if (asset is GameObject g)
                {
                    g.isPrefab = true;
                }
            }
            return asset;
        }

        // A prefab part: its components are the types given, its children the objects given.
        private static GameObject Part(string name, params object[] parts)
        {
            GameObject go = new GameObject(name) { isPrefab = true };
            foreach (object part in parts)
            {
                if (part is Type type)
                {
                    go.AddComponent(type);
                }
                else if (part is GameObject child)
                {
                    child.isPrefab = false;
                    child.transform.parent = go.transform;
                }
            }
            return go;
        }

        private static GameObject Effect(string name, params object[] parts)
        {
            GameObject go = Part(name, parts);
            go.AddComponent<EffectComponent>();
            go.AddComponent<DestroyOnTimer>().duration = 1f;
            return go;
        }

        private static UnityEngine.Object Build(string key)
        {
            // In this stub a name that no case covers still gives a new effect prefab, whereas
            // loading a missing asset in Unity gives null.
            switch (key)
            {
                case "CommandoBody": return Body(key, 110f, 12f, 100f, true, true, "Commando");
                case "CrocoBody": return Body(key, 160f, 15f, 100f, true, true, "Croco");
                case "MageBody": return Body(key, 110f, 12f, 100f, true, true, "Mage");
                case "BeetleBody": return Body(key, 1000f, 12f, 80f, true, false, null);
                case "GolemBody": return Body(key, 1000f, 15f, 300f, false, false, null);
                case "FlyingVerminBody": return Body(key, 80f, 10f, 50f, true, false, null);
                case "TitanBody": return Body(key, 2000f, 40f, 900f, false, false, null);
                case "CommandoMonsterMaster":
                    GameObject master = Part(key, typeof(CharacterMaster));
                    master.GetComponent<CharacterMaster>().bodyPrefab = Load("CommandoBody") as GameObject;
                    return master;
                case "captainairstrikealtghost":
                    return Part(key, typeof(EventFunctions), typeof(EntityLogic.StartEvent), typeof(EntityLogic.DelayedEvent), Part("Indicator"), Part("AreaIndicatorCenter"), Part("Expander"), Part("FrontFacingBillboard"),
                        Part("AirstrikeOrientation", Inactive(Part("FallingProjectile", typeof(ObjectTransformCurve), Part("captain fletchette"), Part("Core", Part("Rings"), Part("BrightFlash"), Part("BrightFlash (1)"), Part("Soft Glow"))))));
                case "fireball":
                    GameObject fireball = Part(key, typeof(ProjectileController), typeof(ProjectileDamage), typeof(ProjectileSimple));
                    fireball.GetComponent<ProjectileSimple>().desiredForwardSpeed = 60f;
                    return fireball;
                case "Sawmerang":
                    GameObject saw = Part(key, typeof(ProjectileController), typeof(ProjectileDamage), typeof(BoomerangProjectile), typeof(ProjectileDotZone), typeof(BoxCollider));
                    saw.GetComponent<ProjectileController>().passThrough = true;
                    return saw;
                case "SawmerangGhost": return Part(key, Part("Mesh", typeof(MeshRenderer)));
                case "LaserTitan": return Part(key, typeof(LineRenderer), Part("Start", Part("Flare"), Part("ArcaneFlare")), Part("End"));
                case "LoaderFistLoop":
                    return Part(key, Part("Spinner", Part("Trail", typeof(TrailRenderer))), Part("Sparks, Fast", typeof(ParticleSystemRenderer)), Part("Ring Billboards", typeof(ParticleSystemRenderer)),
                        Part("Dust"), Part("LoaderLightning"), Part("SwingTrail"), Part("OmniBillboard"));
                case "MedkitHealEffect": return Part(key, typeof(AkGameObj), Part("Spinner", typeof(ParticleSystem)), Part("Crosses", typeof(ParticleSystem)));
                case "OmniImpactVFXLarge": return Effect(key, typeof(OmniEffect), Part("Flash", typeof(ParticleSystemRenderer)));
                case "SimpleDotCrosshair":
                case "BrotherFootstepDust":
                    return Part(key);
                case "matMagmaWormFireballTrail":
                case "matRailgunImpactSpikes":
                case "matGenericSwingTrail":
                    return new Material { name = key };
            }
            // Every other stock asset the mod names is a plain effect.
            return Effect(key);
        }

        private static GameObject Inactive(GameObject go)
        {
            go.SetActive(false);
            return go;
        }

        // A body with its model, hurtbox, state machines and skills; the three survivors also
        // carry item display rules for some items.
        private static GameObject Body(string name, float health, float damage, float mass, bool stunnable, bool survivor, string displays)
        {
            PhysicMaterial ragdollMaterial = new PhysicMaterial { name = "physmatRagdoll" };
            GameObject model = Part("mdl" + name, typeof(Animator), typeof(ChildLocator), typeof(CharacterModel), typeof(HurtBoxGroup), typeof(RagdollController), typeof(SkinnedMeshRenderer), typeof(CapsuleCollider), typeof(HurtBox),
                Part("bone0", typeof(BoxCollider)), Part("bone1", typeof(BoxCollider)));
            model.GetComponent<CapsuleCollider>().radius = 1f;
            SkinnedMeshRenderer renderer = model.GetComponent<SkinnedMeshRenderer>();
            renderer.material = new Material { name = "mat" + name };
            CharacterModel characterModel = model.GetComponent<CharacterModel>();
            characterModel.baseRendererInfos = new[] { new CharacterModel.RendererInfo { renderer = renderer, defaultMaterial = renderer.material } };
            characterModel.itemDisplayRuleSet = DisplayRules(displays);
            RagdollController ragdoll = model.GetComponent<RagdollController>();
            ragdoll.bones = new[] { model.transform.Find("bone0"), model.transform.Find("bone1") };
            foreach (Transform bone in ragdoll.bones)
            {
                bone.GetComponent<BoxCollider>().material = ragdollMaterial;
            }
            GameObject modelBase = Part("ModelBase", model);
            GameObject aimOrigin = Part("AimOrigin");
            aimOrigin.transform.localPosition = new Vector3(0f, 1f, 0f);
            GameObject body = Part(name, typeof(UnityEngine.Networking.NetworkIdentity), typeof(CharacterBody), typeof(HealthComponent), typeof(TeamComponent), typeof(CharacterDirection), typeof(CharacterMotor), typeof(InputBankTest),
                typeof(CameraTargetParams), typeof(ModelLocator), typeof(Interactor), typeof(InteractionDriver), typeof(SfxLocator), typeof(Rigidbody), typeof(CapsuleCollider), typeof(KinematicCharacterController.KinematicCharacterMotor),
                typeof(NetworkStateMachine), typeof(CharacterDeathBehavior), typeof(SkillLocator), modelBase, Part("CameraPivot"), aimOrigin);
            HurtBox hurtBox = model.GetComponent<HurtBox>();
            hurtBox.healthComponent = body.GetComponent<HealthComponent>();
            model.GetComponent<HurtBoxGroup>().hurtBoxes = new[] { hurtBox };
            body.GetComponent<ModelLocator>().modelTransform = model.transform;
            body.GetComponent<ModelLocator>().modelBaseTransform = modelBase.transform;
            body.GetComponent<CameraTargetParams>().cameraParams = ScriptableObject.CreateInstance<CharacterCameraParams>();
            body.GetComponent<Rigidbody>().mass = mass;
            body.GetComponent<HealthComponent>().health = health;
            CharacterBody cb = body.GetComponent<CharacterBody>();
            cb.baseMaxHealth = health;
            cb.baseDamage = damage;
            cb.baseRegen = 0f;
            cb.baseMoveSpeed = 7f;
            cb.aimOriginTransform = aimOrigin.transform;
            List<EntityStateMachine> machines = new List<EntityStateMachine>();
            foreach (string machineName in new[] { "Body", "Weapon", "Slide" })
            {
                EntityStateMachine machine = body.AddComponent<EntityStateMachine>();
                machine.customName = machineName;
                machine.mainStateType = new SerializableEntityStateType(machineName == "Body" ? typeof(GenericCharacterMain) : typeof(Idle));
                machines.Add(machine);
            }
            body.GetComponent<NetworkStateMachine>().stateMachines = machines.ToArray();
            body.GetComponent<CharacterDeathBehavior>().deathStateMachine = machines[0];
            if (stunnable)
            {
                SetStateOnHurt stun = body.AddComponent<SetStateOnHurt>();
                stun.targetStateMachine = machines[0];
                stun.idleStateMachine = new[] { machines[1] };
            }
            if (survivor)
            {
                SkillLocator skills = body.GetComponent<SkillLocator>();
                skills.primary = body.AddComponent<GenericSkill>();
                skills.secondary = body.AddComponent<GenericSkill>();
                skills.utility = body.AddComponent<GenericSkill>();
                skills.special = body.AddComponent<GenericSkill>();
            }
            return body;
        }

        // Commando's rules show every item of the base game, Croco's its equipment, Mage's the
        // expansion's items; the expansion's equipment has none.
        private static ItemDisplayRuleSet DisplayRules(string owner)
        {
            ItemDisplayRuleSet set = ScriptableObject.CreateInstance<ItemDisplayRuleSet>();
            Type holder = owner == "Commando" ? typeof(RoR2Content.Items) : owner == "Croco" ? typeof(RoR2Content.Equipment) : owner == "Mage" ? typeof(DLC1Content.Items) : null;
            if (holder == null)
            {
                return set;
            }
            List<ItemDisplayRuleSet.KeyAssetRuleGroup> groups = new List<ItemDisplayRuleSet.KeyAssetRuleGroup>();
            foreach (System.Reflection.FieldInfo f in holder.GetFields())
            {
                groups.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
                {
                    keyAsset = (UnityEngine.Object)f.GetValue(null),
                    displayRuleGroup = new DisplayRuleGroup { rules = new[] { new ItemDisplayRule { followerPrefab = Part("Display" + f.Name), childName = "Chest" } } }
                });
            }
            set.keyAssetRuleGroups = groups.ToArray();
            return set;
        }
    }
}
