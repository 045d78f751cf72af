/*
 * Registers a playable survivor at plugin load. Awake builds one static body prefab by cloning the
 * stock Commando body and swapping in a model from the asset bundle, then hangs states, skins,
 * skills, a lobby display, a survivor entry and an AI master off that same prefab. Gameplay rules
 * live in global hooks rather than on the prefab: a stat hook grants shields and utility-buff
 * regen, a damage hook reshapes marked hits into collapse, stun and bleed, and a projectile hook
 * zeroes a damage-over-time zone on every tick. Most hooks recognise the character only by a
 * GameObject name containing "Rahkshi". That name, set on the body in CreatePrefab, is state the
 * rest of the file depends on, and the call order in Awake decides what already exists when each
 * step runs.
 */
using BepInEx;
using R2API;
using R2API.Utils;
using RoR2;
using RoR2.Skills;
using RoR2.ContentManagement;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.Networking;
using System;
using UnityEngine.AddressableAssets;
using System.Linq;
using System.Collections.Generic;
using EntityStates;
using KinematicCharacterController;

namespace Rahkshi
{
    /// <summary>
    /// BepInEx loads R2API before this plugin and will not load this plugin without it. The two
    /// soft dependencies only order loading when those plugins are present; they are not required.
    /// </summary>
    [BepInDependency("com.bepis.r2api", BepInDependency.DependencyFlags.HardDependency)]
    [BepInDependency("com.cwmlolzlz.skills", BepInDependency.DependencyFlags.SoftDependency)]
    [BepInDependency("com.DestroyedClone.AncientScepter", BepInDependency.DependencyFlags.SoftDependency)]
    [BepInPlugin(MODUID, "Rahkshi", "1.0.0")]
    [NetworkCompatibility(CompatibilityLevel.EveryoneMustHaveMod, VersionStrictness.EveryoneNeedSameModVersion)]
    [R2APISubmoduleDependency(new string[] { "PrefabAPI", "SoundAPI", "LanguageAPI", "LoadoutAPI", "DamageAPI", "RecalculateStatsAPI" })]

    public class Rahkshi : BaseUnityPlugin
    {
        // Used as the plugin GUID in BepInPlugin. BepInEx identifies the plugin by this string, so
        // changing it makes this a different plugin to anything that depends on it.
        public const string MODUID = "com.Garterio.Rahkshi";
        // Dark red shared by the body's bodyColor and the survivor's primaryColor, so one edit
        // here changes both.
        public static Color characterColor = new Color(0.73725f, 0.00000f, 0.00000f);
        // Static so the display clone, the doppelganger master and every skill setup method reach
        // the one body built in CreatePrefab. It is null until that method runs, which is why
        // CreatePrefab is called early in Awake.
        public static GameObject characterPrefab;
        // Lobby display cloned from the body's model base in RegisterCharacter.
        public GameObject characterDisplay;
        // AI master clone whose bodyPrefab points back at characterPrefab.
        public GameObject doppelganger;
        // Both scepter SkillDefs are created and registered in SpecialSetup but placed in no
        // family here. They are set before ModCompat.AddScepterSupport runs in Awake.
        public static SkillDef scepterOverrideDef0;
        public static SkillDef scepterOverrideDef1;

        // Order matters. Asset bundles load first because later steps pull sprites, models and
        // materials from Assets.MainAssetBundle. Unlockables are registered before CreatePrefab
        // because the mastery skins read Achievements.rahkshiSkin01Def and rahkshiSkin02Def.
        // CreatePrefab must come before RegisterCharacter and CreateDoppelganger, which both read
        // characterPrefab.
        void Awake()
        {
            //Load the asset bundles
            Assets.PopulateAssets();
            //Registering the character unlockable
            Achievements.RegisterUnlockables();
            //Create the prefabs
            Prefabs.CreatePrefabs();
            // Add body prefab
            CreatePrefab();
            //Register states
            RegisterStates();
            // Add body
            RegisterCharacter();
            //This creates a doppelganger spawn
            CreateDoppelganger();
            //Register hooks to game events
            Hooks();
            //We need to add item display rules
            ItemDisplays.RegisterDisplays();
            // Display rules are registered and populated here, but ItemDisplays.SetIDRS runs later
            // from LateSetup, once content packs have been assigned.
            ItemDisplays.PopulateDisplays();
            //Support for Skills++
            if (ModCompat.SkillsPlusPlusEnabled)
            {
                ModCompat.AddSkillsSupport();
            }
            //Support for Ancient Scepter
            if (ModCompat.AncientScepterEnabled)
            {
                // Runs after RegisterCharacter, so scepterOverrideDef0 and scepterOverrideDef1
                // already hold their SkillDefs when scepter support is added.
                ModCompat.AddScepterSupport();
            }
        }

        // Each subscription is made once from Awake and never removed, so every hook stays active
        // for the whole session. Each hook sees every body, hit or projectile in the game and does
        // its own "Rahkshi" or buff filtering inside the handler.
        private void Hooks()
        {
            // Item display setup is deferred to the moment the content manager assigns content
            // packs, rather than done directly in Awake.
            ContentManager.onContentPacksAssigned += LateSetup;

            // Stat Recalculation
            RecalculateStatsAPI.GetStatCoefficients += RecalculateStatsAPI_GetStatCoefficients;

            //Damage modification (armor, life on hit, bleed mod, etc)
            On.RoR2.HealthComponent.TakeDamage += HealthComponent_TakeDamage;

            //M2 secondary DOT zone modifications
            On.RoR2.Projectile.BoomerangProjectile.FixedUpdate += BoomerangProjectile_FixedUpdate;
        }

        // Runs the game's own boomerang update first. Then, on any boomerang projectile whose
        // object name contains "Rahkshi", it forces the attached ProjectileDotZone's
        // damageCoefficient to 0. Because this repeats on every fixed update, any value set on the
        // zone elsewhere is overwritten on the next tick. Projectiles without that name, or
        // without a dot zone, are left exactly as the original update left them.
        private void BoomerangProjectile_FixedUpdate(On.RoR2.Projectile.BoomerangProjectile.orig_FixedUpdate orig, BoomerangProjectile self)
        {
            orig(self);
            // Unity names instantiated copies with a "(Clone)" suffix, so a Contains check still
            // matches spawned copies of a prefab whose name includes the text.
            if (self.gameObject.name.Contains("Rahkshi"))
            {
                ProjectileDotZone dotZone = self.gameObject.GetComponent<ProjectileDotZone>();
                if (dotZone)
                {
                    dotZone.damageCoefficient = 0;
                }
            }
        }

        //Shield recharge on heal.
        private void HealthComponent_SendHeal(On.RoR2.HealthComponent.orig_SendHeal orig, GameObject target, float amount, bool isCrit)
        {
            orig(target, amount, isCrit);
            if (target)
            {
                CharacterBody body = target.GetComponent<CharacterBody>();
                if (body)
                {
                    if (body.name.Contains("Rahkshi") && body.healthComponent)
                    {
                        body.healthComponent.RechargeShield(amount);
                    }
                }
            }
        }

        // The content packs passed in are ignored; the event is used only as the point at which
        // ItemDisplays.SetIDRS is called.
        private void LateSetup(HG.ReadOnlyArray<ReadOnlyContentPack> obj)
        {
            ItemDisplays.SetIDRS();
        }

        // Edits damageInfo before handing it to the original TakeDamage, so every change here is
        // in place when the game resolves the hit: halved damage, a changed damage type, the proc
        // mask, added buffs and added dots. Hits with no attacker, and calls on a null
        // HealthComponent, skip every branch and reach orig unchanged. The branches are
        // independent ifs, so a single hit can match several of them.
        private void HealthComponent_TakeDamage(On.RoR2.HealthComponent.orig_TakeDamage orig, HealthComponent self, DamageInfo damageInfo)
        {
            if (self && damageInfo.attacker)
            {
                //Extra time to contemplate
                if (DamageAPI.HasModdedDamageType(damageInfo, Prefabs.specExplosionDMG) && self.body.HasBuff(Prefabs.specDMGResist))
                {
                    // Checked before the resist buff is granted below, so a hit carrying both
                    // modded types is not halved by the buff it grants itself. Example: a direct
                    // hit tagged specDMG gives the target specDMGResist for 1 second. An explosion
                    // tagged specExplosionDMG that lands within that second with 1500 damage is
                    // cut to 750.
                    damageInfo.damage *= 0.5f;
                }
                //Add extra time to contemplate here
                if (DamageAPI.HasModdedDamageType(damageInfo, Prefabs.specDMG))
                {
                    // AddTimedBuffAuthority must run on the server, so on clients this branch adds
                    // nothing. On the server, each specDMG hit adds another 1-second timed buff.
                    if (NetworkServer.active)
                    {
                        self.body.AddTimedBuffAuthority(Prefabs.specDMGResist.buffIndex, 1.00f);
                    }
                }
                // Marked hits: clear the flag and inflict collapse
                if (damageInfo.attacker.name.Contains("Rahkshi") && damageInfo.damageType == DamageType.NonLethal)
                {
                    // The equality check above matches only hits whose type is exactly NonLethal,
                    // which serves as a marker. Resetting the type to Generic before orig lets the
                    // marked hit be lethal.
                    damageInfo.damageType = DamageType.Generic;
                    // ProcChainMask is a struct, so a copy is modified and written back. Adding
                    // BoostHeal marks that proc as already part of this hit's chain, so the game
                    // treats it as used for this hit.
                    var procMask = damageInfo.procChainMask;
                    procMask.AddProc(ProcType.BoostHeal);
                    damageInfo.procChainMask = procMask;
                    // The duration comes from the Fracture definition's interval rather than a
                    // fixed number, so it follows whatever interval the game defines for that dot.
                    // The attacker is passed so the dot's damage is credited to it.
                    DotController.DotDef dotDef = DotController.GetDotDef(DotController.DotIndex.Fracture);
                    DotController.InflictDot(self.gameObject, damageInfo.attacker, DotController.DotIndex.Fracture, dotDef.interval, 1f);
                }
                // A second marker: hits from a Rahkshi attacker whose type is exactly BleedOnHit
                // stun and bleed the victim here. The damage type itself is left as it is, so orig
                // still receives BleedOnHit.
                if (damageInfo.attacker.name.Contains("Rahkshi") && damageInfo.damageType == DamageType.BleedOnHit)
                {
                    SetStateOnHurt setStateOnHurt = self.body.gameObject.GetComponent<SetStateOnHurt>();
                    if (setStateOnHurt)
                    {
                        // Targets that have SetStateOnHurt get a 2-second stun through the game's
                        // own stun helper.
                        SetStateOnHurt.SetStunOnObject(self.body.gameObject, 2);
                    }
                    else
                    {
                        // Without a SetStateOnHurt component the stun helper has nothing to act
                        // on. This branch therefore builds stun handling through
                        // Utils.SetupStunComponent and does not call SetStunOnObject for this hit.
                        Utils.SetupStunComponent(self.body.gameObject);
                        self.body.gameObject.AddComponent<StunComponentRemover>();
                        //resets after 2.1 seconds so it can't stack
                        //this only happens if the target has no SetStateOnHurt.
                    }
                    // Bleed lasts 3 seconds when the attacker has no RahkshiBehaviour; otherwise
                    // the attacker's own bleedDuration is used. Example: a behaviour holding 20
                    // gives a 20-second bleed at multiplier 1 on the victim's body object.
                    var dot = 3f;
                    var behaviour = damageInfo.attacker.GetComponent<RahkshiBehaviour>();
                    if (behaviour)
                    {
                        dot = behaviour.bleedDuration;
                    }
                    DotController.InflictDot(self.body.gameObject, damageInfo.attacker, DotController.DotIndex.Bleed, dot, 1f);
                }
                //Check for buff
                if (self.body)
                {
                    // MonoBehaviour.Invoke schedules ForceShieldRegen on this HealthComponent by
                    // method name, 0.5 seconds after each hit taken while the utility buff is
                    // active. Several hits inside that window queue several calls. nameof ties the
                    // string to the game method, so renaming that method breaks compilation
                    // instead of silently missing it.
                    if (self.body.HasBuff(Prefabs.utilityBuff))
                    {
                        //Forcing it a bit sooner than usual to stop damage broken delay.
                        self.Invoke(nameof(HealthComponent.ForceShieldRegen), 0.5f);
                    }
                }
            }
            // The original always runs, after all the edits above. Nothing in this hook cancels a
            // hit; it only reshapes it.
            orig(self, damageInfo);
        }


        //Armor and Shields.
        private void RecalculateStatsAPI_GetStatCoefficients(CharacterBody sender, RecalculateStatsAPI.StatHookEventArgs args)
        {
            // Called during each stat recalculation of every body. The shield bonus applies only
            // to bodies whose name contains "Rahkshi" and equals 20% of the maxHealth the body
            // currently reports. Example: 130 max health adds 26 to base shield.
            if (sender.name.Contains("Rahkshi"))
            {
                args.baseShieldAdd += sender.maxHealth * 0.2f;
            }
            //Utility buff
            if (sender.HasBuff(Prefabs.utilityBuff))
            {
                //Own armor instead of armor plate
                args.armorAdd -= 60;
                //Own regen instead of 300% of max shield per second.
                var amount = 4f;
                // The utility branch applies to any body holding utilityBuff, not only by name.
                // Without a RahkshiBehaviour or HealthComponent the regen stays at the flat 4.
                // Otherwise it becomes 10% of fullHealth plus fullHealth times the kill bonus,
                // with the bonus passed through Utils.Clamp between 0 and 0.25.
                RahkshiBehaviour behaviour = sender.gameObject.GetComponent<RahkshiBehaviour>();
                if (behaviour)
                {
                    if (sender.healthComponent)
                    {
                        //base regen 10% max health + 10% (up to 25%) max health from kills
                        var hpbuff = Utils.Clamp(behaviour.hpBuff, 0f, 0.25f);
                        // Example: fullHealth 200 and hpBuff 0.1 give 20 + 20 = 40. An hpBuff of
                        // 0.4 is held at 0.25, giving 20 + 50 = 70, the most this formula yields
                        // at that health.
                        amount = sender.healthComponent.fullHealth * 0.1f + sender.healthComponent.fullHealth * hpbuff;
                    }
                }
                // Added to base regen together with the 60-armor cut above. Both stop applying
                // once stats are recalculated without the buff.
                args.baseRegenAdd += amount;
            }
        }

        // Strips the three children the Commando clone brings with it and returns the bundle's
        // "rahkshi" model for the caller to parent and position. Object.Destroy is deferred to the
        // end of the frame, so the old children still exist while CreatePrefab builds replacements
        // with the same names. If any child is missing, reading .gameObject from the null Find
        // result throws.
        private static GameObject CreateModel(GameObject main)
        {
            UnityEngine.Object.Destroy(main.transform.Find("ModelBase").gameObject);
            UnityEngine.Object.Destroy(main.transform.Find("CameraPivot").gameObject);
            UnityEngine.Object.Destroy(main.transform.Find("AimOrigin").gameObject);

            GameObject model = Assets.MainAssetBundle.LoadAsset<GameObject>("rahkshi");

            return model;
        }

        // Builds the body prefab in one pass. It clones Commando's body with network registration,
        // adds RahkshiBehaviour and replaces the model hierarchy. It then overwrites the
        // components the clone already carries and adds the model-side ones it lacks. Components
        // fetched with GetComponent come from the clone and must exist on it; components added
        // here are new. The finished prefab is stored in characterPrefab and handed to
        // ContentAddition.AddBody at the end.
        internal static void CreatePrefab()
        {
            // Clone base CharacterBody
            characterPrefab = PrefabAPI.InstantiateClone(
                LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody"),
                "RahkshiBody",
                true
            );
            // localPlayerAuthority gives the client that owns a spawned body authority over its
            // NetworkIdentity.
            characterPrefab.GetComponent<NetworkIdentity>().localPlayerAuthority = true;
            characterPrefab.AddComponent<RahkshiBehaviour>();

            // Clone & attach model
            GameObject model = CreateModel(characterPrefab);

            // Build root GameObjects
            GameObject modelBase = new GameObject("ModelBase");
            modelBase.transform.parent = characterPrefab.transform;
            // Offsets are in local units. The model base sits 0.94 below the body origin. The
            // camera pivot is 1.6 above the model base, which is 0.66 above the origin. The aim
            // origin is 6 above the model base, which is 5.06 above the origin.
            modelBase.transform.localPosition = new Vector3(0f, -0.94f, 0f);
            modelBase.transform.localRotation = Quaternion.identity;
            modelBase.transform.localScale = new Vector3(1f, 1f, 1f);

            GameObject cameraPivot = new GameObject("CameraPivot");
            cameraPivot.transform.parent = modelBase.transform;
            cameraPivot.transform.localPosition = new Vector3(0f, 1.6f, 0f);
            cameraPivot.transform.localRotation = Quaternion.identity;
            cameraPivot.transform.localScale = Vector3.one;

            GameObject aimOrigin = new GameObject("AimOrigin");
            aimOrigin.transform.parent = modelBase.transform;
            aimOrigin.transform.localPosition = new Vector3(0f, 6f, 0f);
            aimOrigin.transform.localRotation = Quaternion.identity;
            aimOrigin.transform.localScale = Vector3.one;

            Transform modelTransform = model.transform;
            // The model sits under the new model base at zero offset, so moving modelBase moves
            // the model, camera pivot and aim origin together.
            modelTransform.parent = modelBase.transform;
            modelTransform.localPosition = Vector3.zero;
            modelTransform.localScale = new Vector3(1f, 1f, 1f);
            modelTransform.localRotation = Quaternion.identity;

            // CharacterDirection tweaks
            CharacterDirection cd = characterPrefab.GetComponent<CharacterDirection>();
            cd.moveVector = Vector3.zero;
            // Turning is applied to modelBase rather than the root, at 720 degrees per second,
            // with root rotation ignored. The animator used is the first one found under the
            // model.
            cd.targetTransform = modelBase.transform;
            cd.overrideAnimatorForwardTransform = null;
            cd.rootMotionAccumulator = null;
            cd.modelAnimator = model.GetComponentInChildren<Animator>();
            cd.driveFromRootRotation = false;
            cd.turnSpeed = 720f;

            // HealthComponent tweaks
            HealthComponent hc = characterPrefab.GetComponent<HealthComponent>();
            // Live health starts at the same 130 as baseMaxHealth below, with no shield, barrier
            // or charge on the prefab.
            hc.health = 130f;
            hc.shield = 0f;
            hc.barrier = 0f;
            hc.magnetiCharge = 0f;
            hc.body = null;
            hc.dontShowHealthbar = false;
            hc.globalDeathEventChanceCoefficient = 1f;

            // CharacterBody stats
            CharacterBody cb = characterPrefab.GetComponent<CharacterBody>();
            // Component.name sets the GameObject's name. Every Contains("Rahkshi") check in the
            // hooks above relies on this, and spawned copies keep the text with a "(Clone)"
            // suffix.
            cb.name = "RahkshiBody";
            cb.baseNameToken = "RAHKSHI_NAME";
            cb.subtitleNameToken = "RAHKSHI_SUBTITLE";
            // Assignment replaces every flag inherited from Commando, leaving only
            // ImmuneToExecutes.
            cb.bodyFlags = CharacterBody.BodyFlags.ImmuneToExecutes;
            cb.rootMotionInMainState = false;
            cb.mainRootSpeed = 0f;
            // Per-level values add to the base once for each level past the first. At level 3, max
            // health is 130 + 2 × 40 = 210 before items, and damage is 12 + 2 × 2.4 = 16.8.
            cb.baseMaxHealth = 130f;
            cb.levelMaxHealth = 40f;
            cb.baseRegen = 1f;
            cb.levelRegen = 0.33f;
            cb.baseMaxShield = 0f;
            cb.levelMaxShield = 0f;
            cb.baseMoveSpeed = 6.5f;
            cb.levelMoveSpeed = 0f;
            cb.baseAcceleration = 110f;
            cb.baseJumpPower = 15f;
            cb.levelJumpPower = 0f;
            cb.baseDamage = 12f;
            cb.levelDamage = 2.4f;
            cb.baseAttackSpeed = 1f;
            cb.levelAttackSpeed = 0f;
            cb.baseCrit = 1f;
            cb.levelCrit = 0f;
            // This base armor of 90 is what the utility buff reduces by 60, leaving 30 while the
            // buff lasts (before items).
            cb.baseArmor = 90f;
            cb.levelArmor = 0f;
            cb.baseJumpCount = 1;
            // Sprinting multiplies move speed by 1.45, so 6.5 becomes about 9.4.
            cb.sprintingSpeedMultiplier = 1.45f;
            cb.wasLucky = false;
            // WaitForCompletion blocks until the Addressables load finishes, so the crosshair is
            // loaded synchronously during Awake.
            cb._defaultCrosshairPrefab = Addressables
                   .LoadAssetAsync<GameObject>("RoR2/Base/UI/SimpleDotCrosshair.prefab")
                   .WaitForCompletion();
            cb.hideCrosshair = false;
            cb.aimOriginTransform = aimOrigin.transform;
            cb.hullClassification = HullClassification.Human;
            // portraitIcon takes a Texture, so the texture behind the bundle's "portrait" sprite
            // is used.
            cb.portraitIcon = Assets.MainAssetBundle.LoadAsset<Sprite>("portrait").texture;
            cb.isChampion = false;
            cb.currentVehicle = null;
            cb.preferredPodPrefab = null;
            cb.bodyColor = characterColor;

            // CharacterMotor tweaks
            CharacterMotor cm = characterPrefab.GetComponent<CharacterMotor>();
            cm.walkSpeedPenaltyCoefficient = 1f;
            // The motor points at the same CharacterDirection as above. Its mass of 300 matches
            // the Rigidbody mass set further down.
            cm.characterDirection = cd;
            cm.muteWalkMotion = false;
            cm.mass = 300f;
            cm.airControl = 0.25f;
            cm.disableAirControlUntilCollision = false;
            cm.generateParametersOnAwake = true;

            // InputBankTest
            InputBankTest ib = characterPrefab.GetComponent<InputBankTest>();
            ib.moveVector = Vector3.zero;

            // CameraTargetParams
            CameraTargetParams ctp = characterPrefab.GetComponent<CameraTargetParams>();
            // Camera parameters are copied from a freshly loaded Commando body, the same source
            // the clone came from.
            ctp.cameraParams = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody")
                              .GetComponent<CameraTargetParams>().cameraParams;
            ctp.cameraPivotTransform = null;
            ctp.recoil = Vector2.zero;
            ctp.dontRaycastToPivot = false;

            // ModelLocator assignments
            ModelLocator ml = characterPrefab.GetComponent<ModelLocator>();
            // ModelLocator now points at the new model and base. Later code that asks it for
            // modelTransform, including the skin setup and RegisterCharacter's display clone,
            // therefore gets this model.
            ml.modelTransform = modelTransform;
            ml.modelBaseTransform = modelBase.transform;
            ml.dontReleaseModelOnDeath = false;
            ml.autoUpdateModelTransform = true;
            ml.dontDetatchFromParent = false;
            ml.noCorpse = false;
            ml.normalizeToFloor = false;
            ml.preserveModel = false;

            // ChildLocator & CharacterModel on the “rahkshi” root GameObject
            ChildLocator childLocator = model.GetComponent<ChildLocator>();
            // CharacterModel is added to the model root with a single renderer entry: the first
            // SkinnedMeshRenderer found under the model, using its material as the default. Every
            // skin below copies this one-entry array, so index 0 is the only renderer slot the
            // skins change.
            CharacterModel charModel = model.AddComponent<CharacterModel>();
            charModel.body = cb;
            charModel.baseRendererInfos = new CharacterModel.RendererInfo[]
            {
                new CharacterModel.RendererInfo
                {
                    // In Unity, Renderer.material returns an instanced copy of the renderer's
                    // material, so this default does not share edits with the bundle asset.
                    defaultMaterial     = model.GetComponentInChildren<SkinnedMeshRenderer>().material,
                    renderer            = model.GetComponentInChildren<SkinnedMeshRenderer>(),
                    defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                    ignoreOverlays      = false,
                }
            };
            charModel.autoPopulateLightInfos = true;
            charModel.invisibilityCount = 0;
            charModel.temporaryOverlays = new List<TemporaryOverlay>();
            // R2API's SetFieldValue writes mainSkinnedMeshRenderer by reflection, pointing it at
            // the same renderer as baseRendererInfos[0].
            charModel.SetFieldValue("mainSkinnedMeshRenderer",
                charModel.baseRendererInfos[0].renderer
                .gameObject.GetComponent<SkinnedMeshRenderer>());

            // Build SkinDefInfo array on the “model.transform” (child of modelBase)
            GameObject modelTransformGO = characterPrefab.GetComponentInChildren<ModelLocator>().modelTransform.gameObject;
            CharacterModel charModelChild = modelTransformGO.GetComponent<CharacterModel>();
            ModelSkinController skinCtrl = modelTransformGO.AddComponent<ModelSkinController>();
            ChildLocator modelChildLocator = modelTransformGO.GetComponent<ChildLocator>();

            SkinnedMeshRenderer mainRenderer = charModelChild.GetFieldValue<SkinnedMeshRenderer>("mainSkinnedMeshRenderer");

            // Each skin registers its display name as a language token and uses that token as both
            // Name and NameToken below.
            LanguageAPI.Add("RAHKSHIBODY_DEFAULT_SKIN_NAME", "Default");
            LanguageAPI.Add("RAHKSHIBODY_SKIN01_SKIN_NAME", "Mastery");
            LanguageAPI.Add("RAHKSHIBODY_SKIN02_SKIN_NAME", "Grand Mastery");

            Sprite iconDefault = Assets.portraitSkinDefault;
            Sprite iconSkin01 = Assets.portraitSkin01;
            Sprite iconSkin02 = Assets.portraitSkin02;

            // The default skin has no unlockable, no mesh swaps and no object toggles; only its
            // renderer material differs from the base.
            LoadoutAPI.SkinDefInfo skinDefAPIDefaultInfo = new LoadoutAPI.SkinDefInfo
            {
                BaseSkins = Array.Empty<SkinDef>(),
                MinionSkinReplacements = new SkinDef.MinionSkinReplacement[0],
                ProjectileGhostReplacements = new SkinDef.ProjectileGhostReplacement[0],
                GameObjectActivations = new SkinDef.GameObjectActivation[0],
                Icon = iconDefault,
                MeshReplacements = new SkinDef.MeshReplacement[0],
                Name = "RAHKSHIBODY_DEFAULT_SKIN_NAME",
                NameToken = "RAHKSHIBODY_DEFAULT_SKIN_NAME",
                RendererInfos = charModelChild.baseRendererInfos,
                RootObject = modelTransformGO,
                UnlockableDef = null,
            };


            // RendererInfo is a struct, so CopyTo yields an independent array whose entries can
            // change without touching charModelChild.baseRendererInfos.
            CharacterModel.RendererInfo[] skinDefAPIDefaultInfoRendererInfosCopy = skinDefAPIDefaultInfo.RendererInfos;
            CharacterModel.RendererInfo[] defaultRenderer = new CharacterModel.RendererInfo[skinDefAPIDefaultInfoRendererInfosCopy.Length];
            skinDefAPIDefaultInfoRendererInfosCopy.CopyTo(defaultRenderer, 0);
            Material defaultMat = defaultRenderer[0].defaultMaterial;
            // Unity's bool conversion is false when the renderer has no material. The result is
            // computed once here and reused for both later skins, so all three skins swap
            // materials only if the base renderer had one.
            bool hasDefaultMaterial = defaultMat;
            if (hasDefaultMaterial)
            {
                // Each skin builds a new material through Utils.InstantiateMaterial. Across the
                // three calls only the bundle texture name and the tint color differ; the shared
                // "emission" texture and the other arguments stay the same.
                defaultMat = Utils.InstantiateMaterial(Color.white, Assets.MainAssetBundle.LoadAsset<Material>("base").GetTexture("_MainTex"), new Color(1f, 0.61961f, 0f), 2f, Assets.MainAssetBundle.LoadAsset<Texture2D>("emission"), 1f);
                defaultRenderer[0].defaultMaterial = defaultMat;
            }
            // From here on, skinDefAPIDefaultInfo.RendererInfos is the default skin's own array,
            // and the two later skins copy from it rather than from the base.
            skinDefAPIDefaultInfo.RendererInfos = defaultRenderer;

            // The order in which SkinDefs are placed in skinCtrl.skins later decides each one's
            // index.
            SkinDef regSkin = LoadoutAPI.CreateNewSkinDef(skinDefAPIDefaultInfo);


            // Mastery skin, locked behind Achievements.rahkshiSkin01Def.
            LoadoutAPI.SkinDefInfo skinDefAPISkin1Info = new LoadoutAPI.SkinDefInfo
            {
                BaseSkins = Array.Empty<SkinDef>(),
                MinionSkinReplacements = new SkinDef.MinionSkinReplacement[0],
                ProjectileGhostReplacements = new SkinDef.ProjectileGhostReplacement[0],
                GameObjectActivations = new SkinDef.GameObjectActivation[0],
                Icon = iconSkin02,
                MeshReplacements = new SkinDef.MeshReplacement[0],
                Name = "RAHKSHIBODY_SKIN01_SKIN_NAME",
                NameToken = "RAHKSHIBODY_SKIN01_SKIN_NAME",
                RendererInfos = charModelChild.baseRendererInfos,
                RootObject = modelTransformGO,
                UnlockableDef = Achievements.rahkshiSkin01Def,
            };


            // The copy starts from the default skin's array, but its first entry is replaced
            // before use, so the default skin's material does not carry into this skin.
            skinDefAPIDefaultInfoRendererInfosCopy = skinDefAPIDefaultInfo.RendererInfos;
            defaultRenderer = new CharacterModel.RendererInfo[skinDefAPIDefaultInfoRendererInfosCopy.Length];
            skinDefAPIDefaultInfoRendererInfosCopy.CopyTo(defaultRenderer, 0);
            defaultMat = defaultRenderer[0].defaultMaterial;
            if (hasDefaultMaterial)
            {
                defaultMat = Utils.InstantiateMaterial(Color.white, Assets.MainAssetBundle.LoadAsset<Material>("mastery").GetTexture("_MainTex"), new Color(0.32192f, 0.73737f, 0.61176f), 2f, Assets.MainAssetBundle.LoadAsset<Texture2D>("emission"), 1f);
                defaultRenderer[0].defaultMaterial = defaultMat;
            }
            defaultMat = defaultRenderer[0].defaultMaterial;
            skinDefAPISkin1Info.RendererInfos = defaultRenderer;

            SkinDef skin1 = LoadoutAPI.CreateNewSkinDef(skinDefAPISkin1Info);


            // Grand mastery skin, locked behind Achievements.rahkshiSkin02Def and built the same
            // way as the mastery skin.
            LoadoutAPI.SkinDefInfo skinDefAPISkin2Info = new LoadoutAPI.SkinDefInfo
            {
                BaseSkins = Array.Empty<SkinDef>(),
                MinionSkinReplacements = new SkinDef.MinionSkinReplacement[0],
                ProjectileGhostReplacements = new SkinDef.ProjectileGhostReplacement[0],
                GameObjectActivations = new SkinDef.GameObjectActivation[0],
                Icon = iconSkin01,
                MeshReplacements = new SkinDef.MeshReplacement[0],
                Name = "RAHKSHIBODY_SKIN02_SKIN_NAME",
                NameToken = "RAHKSHIBODY_SKIN02_SKIN_NAME",
                RendererInfos = charModelChild.baseRendererInfos,
                RootObject = modelTransformGO,
                UnlockableDef = Achievements.rahkshiSkin02Def,
            };


            skinDefAPIDefaultInfoRendererInfosCopy = skinDefAPIDefaultInfo.RendererInfos;
            defaultRenderer = new CharacterModel.RendererInfo[skinDefAPIDefaultInfoRendererInfosCopy.Length];
            skinDefAPIDefaultInfoRendererInfosCopy.CopyTo(defaultRenderer, 0);
            defaultMat = defaultRenderer[0].defaultMaterial;
            if (hasDefaultMaterial)
            {
                defaultMat = Utils.InstantiateMaterial(Color.white, Assets.MainAssetBundle.LoadAsset<Material>("grandmastery").GetTexture("_MainTex"), new Color(0f, 0.57255f, 0.73725f), 2f, Assets.MainAssetBundle.LoadAsset<Texture2D>("emission"), 1f);
                defaultRenderer[0].defaultMaterial = defaultMat;
            }
            defaultMat = defaultRenderer[0].defaultMaterial;
            skinDefAPISkin2Info.RendererInfos = defaultRenderer;

            SkinDef skin2 = LoadoutAPI.CreateNewSkinDef(skinDefAPISkin2Info);

            // Assign SkinDefs to ModelSkinController
            skinCtrl.skins = new SkinDef[] { regSkin, skin1, skin2 };

            // Teams & Interactor
            TeamComponent teamComp = characterPrefab.GetComponent<TeamComponent>();
            teamComp.hideAllyCardDisplay = false;
            // The prefab carries TeamIndex.None; no team is fixed here.
            teamComp.teamIndex = TeamIndex.None;

            Interactor interactor = characterPrefab.GetComponent<Interactor>();
            // Interactables can be used from up to 8 units away, and the targeted one is
            // highlighted.
            interactor.maxInteractionDistance = 8f;

            InteractionDriver interactionDriver = characterPrefab.GetComponent<InteractionDriver>();
            interactionDriver.highlightInteractor = true;

            // Sound locator
            SfxLocator sfx = characterPrefab.GetComponent<SfxLocator>();
            // Each field holds a sound event name for the game's sound system; an empty string
            // leaves that slot silent.
            sfx.deathSound = "Play_ui_player_death";
            sfx.barkSound = "Play_moonBrother_idle_VO";
            sfx.openSound = "";
            sfx.landingSound = "Play_gravekeeper_land";
            sfx.fallDamageSound = "Play_char_land_fall_damage";
            sfx.aliveLoopStart = "";
            sfx.aliveLoopStop = "";

            // Rigidbody settings
            Rigidbody rb = characterPrefab.GetComponent<Rigidbody>();
            // The Rigidbody is kinematic and ignores gravity because KinematicCharacterMotor moves
            // the body. Its mass of 300 matches CharacterMotor.mass.
            rb.mass = 300f;
            rb.drag = 0f;
            rb.angularDrag = 0f;
            rb.useGravity = false;
            rb.isKinematic = true;
            rb.interpolation = RigidbodyInterpolation.None;
            rb.collisionDetectionMode = CollisionDetectionMode.Discrete;
            rb.constraints = RigidbodyConstraints.None;

            // CapsuleCollider + KinematicCharacterMotor
            CapsuleCollider capsule = characterPrefab.GetComponent<CapsuleCollider>();
            capsule.isTrigger = false;
            capsule.material = null;
            // A direction of 1 aligns the capsule with the Y axis.
            capsule.direction = 1;

            KinematicCharacterMotor kcm = characterPrefab.GetComponent<KinematicCharacterMotor>();
            // The motor takes the CharacterMotor as its controller, along with the capsule and
            // Rigidbody configured just above, so all three must stay on this object.
            kcm.CharacterController = cm;  // CharacterMotor (acts as the CharacterController)
            kcm.Capsule = capsule;
            kcm.Rigidbody = rb;
            kcm.DetectDiscreteCollisions = false;
            kcm.GroundDetectionExtraDistance = 0f;
            // Slopes up to 55 degrees count as stable. With StepHandling set to None, step
            // climbing is off regardless of the 0.2 MaxStepHeight.
            kcm.MaxStepHeight = 0.2f;
            kcm.MinRequiredStepDepth = 0.1f;
            kcm.MaxStableSlopeAngle = 55f;
            kcm.MaxStableDistanceFromLedge = 0.5f;
            kcm.PreventSnappingOnLedges = false;
            kcm.MaxStableDenivelationAngle = 55f;
            kcm.RigidbodyInteractionType = RigidbodyInteractionType.None;
            kcm.PreserveAttachedRigidbodyMomentum = true;
            kcm.HasPlanarConstraint = false;
            kcm.PlanarConstraintAxis = Vector3.up;
            kcm.StepHandling = StepHandlingMethod.None;
            kcm.LedgeHandling = true;
            kcm.InteractiveRigidbodyHandling = true;
            kcm.SafeMovement = false;

            // HurtBox & its group
            HurtBoxGroup hbg = model.AddComponent<HurtBoxGroup>();
            // The hurt box goes on the first CapsuleCollider found under the model, so that
            // collider defines where the body can be hit. It sits on the entityPrecise layer, is
            // marked bullseye, and is the only box in its group, which is why bullseyeCount is 1.
            HurtBox hb = model.GetComponentInChildren<CapsuleCollider>().gameObject.AddComponent<HurtBox>();
            hb.gameObject.layer = LayerIndex.entityPrecise.intVal;
            hb.healthComponent = hc;
            hb.isBullseye = true;
            hb.damageModifier = HurtBox.DamageModifier.Normal;
            hb.hurtBoxGroup = hbg;
            hb.indexInGroup = 0;
            hbg.hurtBoxes = new HurtBox[] { hb };
            hbg.mainHurtBox = hb;
            hbg.bullseyeCount = 1;

            // AimAnimator
            AimAnimator aimAnim = model.AddComponent<AimAnimator>();
            aimAnim.inputBank = ib;
            aimAnim.directionComponent = cd;
            // Pitch is limited to between -50 and 55 degrees and yaw to between -44 and 44
            // degrees.
            aimAnim.pitchRangeMax = 55f;
            aimAnim.pitchRangeMin = -50f;
            aimAnim.yawRangeMin = -44f;
            aimAnim.yawRangeMax = 44f;
            aimAnim.pitchGiveupRange = 30f;
            aimAnim.yawGiveupRange = 10f;
            aimAnim.giveupDuration = 8f;

            // FootstepHandler
            FootstepHandler footstep = model.AddComponent<FootstepHandler>();
            // Footsteps play the named sound events, with dust from a prefab loaded synchronously
            // through Addressables.
            footstep.baseFootstepString = "Play_moonBrother_step";
            footstep.sprintFootstepOverrideString = "Play_moonBrother_sprint";
            footstep.enableFootstepDust = true;
            footstep.footstepDustPrefab = Addressables
                                            .LoadAssetAsync<GameObject>("RoR2/Base/Brother/BrotherFootstepDust.prefab")
                                            .WaitForCompletion();

            // RagdollController (using Commando's ragdoll bones, renamed)
            PhysicMaterial ragMat = LegacyResourcesAPI
                                    .Load<GameObject>("Prefabs/CharacterBodies/CommandoBody")
                                    .GetComponentInChildren<RagdollController>()
                                    .bones[1].GetComponent<Collider>()
                                    .material;

            RagdollController rag = model.AddComponent<RagdollController>();
            List<Transform> boneList = new List<Transform>();
            // Every BoxCollider under the model becomes a ragdoll bone, in the order found. Each
            // such GameObject must also carry a Rigidbody for the drag assignment to succeed.
            foreach (BoxCollider bc in model.GetComponentsInChildren<BoxCollider>())
            {
                if (bc.gameObject)
                {
                    bc.gameObject.GetComponent<Rigidbody>().drag = 0.1f;
                    bc.gameObject.layer = LayerIndex.ragdoll.intVal;
                    bc.material = ragMat;
                    bc.sharedMaterial = ragMat;
                    boneList.Add(bc.gameObject.transform);
                }
            }
            rag.bones = boneList.ToArray();

            // Add HitBoxes for primary and secondary attacks.
            GameObject hitBox = new GameObject("PrimaryHitbox");
            // Both hit boxes are children of the ChildLocator entry "slashHitbox", so they follow
            // that point. Their local scale is the box size, 5 × 5 × 9 for this one.
            hitBox.transform.SetParent(modelChildLocator.FindChild("slashHitbox"));
            hitBox.transform.localPosition = Vector3.zero;
            hitBox.transform.localRotation = Quaternion.identity;
            hitBox.transform.localScale = new Vector3(5f, 5f, 9f);
            HitBoxGroup primHitGroup = model.AddComponent<HitBoxGroup>();
            HitBox primHit = hitBox.AddComponent<HitBox>();
            hitBox.layer = LayerIndex.projectile.intVal;
            primHitGroup.hitBoxes = new HitBox[] { primHit };
            // Hit box groups are looked up by group name, so "Slash" and "SlashSecondary" must
            // match the names used wherever these groups are found.
            primHitGroup.groupName = "Slash";

            GameObject hitBoxSecondary = new GameObject("SecondaryHitbox");
            hitBoxSecondary.transform.SetParent(modelChildLocator.FindChild("slashHitbox"));
            hitBoxSecondary.transform.localPosition = Vector3.zero;
            hitBoxSecondary.transform.localRotation = Quaternion.identity;
            // The secondary box is narrower but longer: 3 wide and 16 deep, against the primary's
            // 5 and 9.
            hitBoxSecondary.transform.localScale = new Vector3(3f, 5f, 16f);
            HitBoxGroup secondaryHitGroup = model.AddComponent<HitBoxGroup>();
            HitBox secondaryHit = hitBoxSecondary.AddComponent<HitBox>();
            hitBoxSecondary.layer = LayerIndex.projectile.intVal;
            secondaryHitGroup.hitBoxes = new HitBox[] { secondaryHit };
            secondaryHitGroup.groupName = "SlashSecondary";

            // EntityStateMachines & CharacterDeathBehavior
            EntityStateMachine mainESM = cb.GetComponent<EntityStateMachine>();
            // GetComponent returns the first EntityStateMachine on the body. That machine gets
            // RahkshiMain as its main state and is also the one that runs death below.
            mainESM.mainStateType = new SerializableEntityStateType(typeof(RahkshiMain));

            CharacterDeathBehavior cdb = characterPrefab.GetComponent<CharacterDeathBehavior>();
            cdb.deathStateMachine = characterPrefab.GetComponent<EntityStateMachine>();
            // Death reuses Commando's death state.
            cdb.deathState = new SerializableEntityStateType(
                typeof(EntityStates.Commando.DeathState)
            );

            // Throw state machine
            EntityStateMachine throwESM = characterPrefab.AddComponent<EntityStateMachine>();
            // The separate Throw machine starts and rests in Idle. The alternate secondary names
            // "Throw" as its activation machine, so it runs here without occupying the machines
            // other skills use.
            throwESM.customName = "Throw";
            throwESM.initialStateType = new SerializableEntityStateType(typeof(Idle));
            throwESM.mainStateType = new SerializableEntityStateType(typeof(Idle));

            NetworkStateMachine networkStateMachine = cb.GetComponent<NetworkStateMachine>();
            // The new machine is appended to NetworkStateMachine's array so that its state changes
            // are synchronised like the body's other machines.
            List<EntityStateMachine> stateMachines = networkStateMachine.stateMachines.ToList();
            stateMachines.Add(throwESM);
            networkStateMachine.stateMachines = stateMachines.ToArray();

            // Finally, register the fully‐assembled body
            ContentAddition.AddBody(characterPrefab);
        }

        // Each state type that a SkillDef or the main machine in this file names appears in this
        // list, so adding a skill means adding its state here as well. The out flag reporting
        // whether registration succeeded is discarded.
        private void RegisterStates()
        {
            // Register the setup for your character's main state.
            ContentAddition.AddEntityState<RahkshiMain>(out _);
            //regular states
            ContentAddition.AddEntityState<RahkshiPrimary>(out _);
            ContentAddition.AddEntityState<RahkshiSecondary>(out _);
            ContentAddition.AddEntityState<RahkshiSecondaryThrow>(out _);
            ContentAddition.AddEntityState<RahkshiUtility>(out _);
            //special skill
            ContentAddition.AddEntityState<RahkshiSpecial>(out _);
            ContentAddition.AddEntityState<RahkshiSpecialAltBase>(out _);
            ContentAddition.AddEntityState<RahkshiSpecialAltFire>(out _);
            ContentAddition.AddEntityState<RahkshiSpecialAltBaseScepter>(out _);
            ContentAddition.AddEntityState<RahkshiSpecialScepter>(out _);
        }

        // The lobby display is a copy of the body's model; the survivor ties it to the body.
        private void RegisterCharacter()
        {
            // The display is a network-registered clone of the body's model base, so it carries
            // the model, its CharacterModel and the skin controller set up in CreatePrefab.
            // DelayedDisplaySound is added only to the display.
            characterDisplay = PrefabAPI.InstantiateClone(characterPrefab.GetComponent<ModelLocator>().modelBaseTransform.gameObject, "RahkshiDisplay", true);
            characterDisplay.AddComponent<DelayedDisplaySound>();

            // These tokens match baseNameToken and subtitleNameToken set on the body in
            // CreatePrefab.
            LanguageAPI.Add("RAHKSHI_NAME", "Rahkshi");
            LanguageAPI.Add("RAHKSHI_SUBTITLE", "Survivor");

            SurvivorDef survivorDef = ScriptableObject.CreateInstance<SurvivorDef>();
            survivorDef.cachedName = "Rahkshi";
            survivorDef.bodyPrefab = characterPrefab;
            survivorDef.displayPrefab = characterDisplay;
            survivorDef.displayNameToken = "RAHKSHI_NAME";
            survivorDef.primaryColor = characterColor;
            // The survivor entry ties body and display together. It is registered before
            // SkillSetup runs, and SkillSetup still edits the same prefab object afterwards.
            ContentAddition.AddSurvivorDef(survivorDef);

            SkillSetup();
        }

        // Removes every GenericSkill the Commando clone carries, then rebuilds one family per slot
        // in passive, primary, secondary, utility, special order.
        private void SkillSetup()
        {
            foreach (GenericSkill genericSkill in characterPrefab.GetComponentsInChildren<GenericSkill>())
            {
                // DestroyImmediate is needed because Destroy would leave the old skills in place
                // until the end of the frame, while the setup methods add new GenericSkill
                // components straight away.
                DestroyImmediate(genericSkill);
            }

            PassiveSetup();
            PrimarySetup();
            SecondarySetup();
            UtilitySetup();
            SpecialSetup();
        }
        private void PassiveSetup()
        {
            // The passive is display only: the SkillLocator gets tokens and an icon, while the
            // shield bonus itself is granted by RecalculateStatsAPI_GetStatCoefficients.
            SkillLocator skillLocator = characterPrefab.GetComponent<SkillLocator>();


            //Add names for each of your skill backend name, frontend name, and description
            LanguageAPI.Add("RAHKSHI_PASSIVE_NAME", "Antidermis");
            LanguageAPI.Add("RAHKSHI_PASSIVE_DESCRIPTION", "<style=cIsHealth>20% of max HP</style> is shields. All <style=cIsHealing>healing</style> applies to shields.");

            skillLocator.passiveSkill.enabled = true;
            skillLocator.passiveSkill.skillNameToken = "RAHKSHI_PASSIVE_NAME";
            skillLocator.passiveSkill.skillDescriptionToken = "RAHKSHI_PASSIVE_DESCRIPTION";
            skillLocator.passiveSkill.icon = Assets.MainAssetBundle.LoadAsset<Sprite>("passive");
        }

        private void PrimarySetup()
        {
            SkillLocator skillLocator = characterPrefab.GetComponent<SkillLocator>();

            LanguageAPI.Add("RAHKSHI_M1", "Exclude");
            LanguageAPI.Add("RAHKSHI_M1_DESCRIPTION", "Slash and whack with your staff for <style=cIsDamage>250% damage</style>, <style=cIsUtility>knocking</style> light enemies back.");

            // With zero stock, zero recharge and zero required stock, the primary never waits on
            // stock. Setting mustKeyPress to false lets a held button keep firing.
            SkillDef primary = ScriptableObject.CreateInstance<SkillDef>();

            primary.activationState = new SerializableEntityStateType(typeof(RahkshiPrimary));
            // The Weapon machine comes from the Commando clone; the only machine this file adds is
            // Throw.
            primary.activationStateMachineName = "Weapon";
            primary.baseMaxStock = 0;
            primary.baseRechargeInterval = 0f;
            primary.beginSkillCooldownOnSkillEnd = true;
            primary.canceledFromSprinting = false;
            primary.fullRestockOnAssign = true;
            primary.interruptPriority = InterruptPriority.Any;
            primary.isCombatSkill = true;
            primary.mustKeyPress = false;
            primary.cancelSprintingOnActivation = true;
            primary.rechargeStock = 0;
            primary.requiredStock = 0;
            primary.stockToConsume = 0;

            primary.icon = Assets.MainAssetBundle.LoadAsset<Sprite>("primary");
            primary.skillDescriptionToken = "RAHKSHI_M1_DESCRIPTION";
            primary.skillName = "RAHKSHI_M1";
            primary.skillNameToken = "RAHKSHI_M1";

            ContentAddition.AddSkillDef(primary);

            // The new GenericSkill sits on the prefab root and fills the SkillLocator's primary
            // slot.
            skillLocator.primary = characterPrefab.AddComponent<GenericSkill>();

            SkillFamily primaryFamily = ScriptableObject.CreateInstance<SkillFamily>();
            primaryFamily.variants = new SkillFamily.Variant[1];
            // The family is stored in the private _skillFamily field by reflection and read back
            // through the skillFamily property, so newPrimaryFamily is the same object just
            // created.
            skillLocator.primary.SetFieldValue("_skillFamily", primaryFamily);
            SkillFamily newPrimaryFamily = skillLocator.primary.skillFamily;

            // A one-slot family: this is the only primary variant, and it has no unlockable.
            newPrimaryFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = primary,
                viewableNode = new ViewablesCatalog.Node(primary.skillNameToken, false, null)
            };
            ContentAddition.AddSkillFamily(newPrimaryFamily);
        }

        private void SecondarySetup()
        {
            SkillLocator skillLocator = characterPrefab.GetComponent<SkillLocator>();

            //Offhand secondary
            LanguageAPI.Add("RAHKSHI_M2", "Interject");
            LanguageAPI.Add("RAHKSHI_M2_DESCRIPTION", "Ram your staff into a target for <style=cIsDamage>550% damage</style>, <style=cIsDamage>stunning</style> for <style=cIsUtility>2s (0.2 for bosses)</style> and inflicting <style=cIsDamage>bleeding</style> for <style=cIsUtility>20s</style>.");
            //Offhand secondaryalt
            LanguageAPI.Add("RAHKSHI_ALTM2", "Interdict");
            LanguageAPI.Add("RAHKSHI_ALTM2_DESCRIPTION", "Hurl your staff at targets and recall it, dealing <style=cIsDamage>260% damage</style>.");


            SkillDef secondary = ScriptableObject.CreateInstance<SkillDef>();

            secondary.activationState = new SerializableEntityStateType(typeof(RahkshiSecondary));
            // Interject runs on the Slide machine, as do the utility and the bomb special, so
            // activating one of them can interrupt another there according to interruptPriority.
            secondary.activationStateMachineName = "Slide";
            secondary.baseMaxStock = 1;
            // One charge, refilled 5 seconds after the skill's state ends because
            // beginSkillCooldownOnSkillEnd is true.
            secondary.baseRechargeInterval = 5f;
            secondary.beginSkillCooldownOnSkillEnd = true;
            secondary.canceledFromSprinting = false;
            secondary.fullRestockOnAssign = false;
            secondary.interruptPriority = InterruptPriority.Any;
            secondary.isCombatSkill = true;
            secondary.mustKeyPress = true;
            secondary.cancelSprintingOnActivation = true;
            secondary.rechargeStock = 1;
            secondary.requiredStock = 1;
            secondary.stockToConsume = 1;

            secondary.icon = Assets.MainAssetBundle.LoadAsset<Sprite>("secondary");
            secondary.skillDescriptionToken = "RAHKSHI_M2_DESCRIPTION";
            secondary.skillName = "RAHKSHI_M2";
            secondary.skillNameToken = "RAHKSHI_M2";
            ContentAddition.AddSkillDef(secondary);

            skillLocator.secondary = characterPrefab.AddComponent<GenericSkill>();

            SkillFamily secondaryFamily = ScriptableObject.CreateInstance<SkillFamily>();
            secondaryFamily.variants = new SkillFamily.Variant[1];
            skillLocator.secondary.SetFieldValue("_skillFamily", secondaryFamily);
            SkillFamily newSecondaryFamily = skillLocator.secondary.skillFamily;

            newSecondaryFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = secondary,
                viewableNode = new ViewablesCatalog.Node(secondary.skillNameToken, false, null)
            };
            // The family is registered with only the first variant. The alternate is appended to
            // this same family object below, and no second AddSkillFamily call is made for it.
            ContentAddition.AddSkillFamily(newSecondaryFamily);

            //Alt secondary
            secondary = ScriptableObject.CreateInstance<SkillDef>();

            secondary.activationState = new SerializableEntityStateType(typeof(RahkshiSecondaryThrow));
            // The alternate secondary uses the Throw machine added in CreatePrefab, with Skill
            // interrupt priority and without cancelling sprint.
            secondary.activationStateMachineName = "Throw";
            secondary.baseMaxStock = 1;
            secondary.baseRechargeInterval = 4f;
            secondary.beginSkillCooldownOnSkillEnd = true;
            secondary.canceledFromSprinting = false;
            secondary.fullRestockOnAssign = false;
            secondary.interruptPriority = InterruptPriority.Skill;
            secondary.isCombatSkill = true;
            secondary.mustKeyPress = true;
            secondary.cancelSprintingOnActivation = false;
            secondary.rechargeStock = 1;
            secondary.requiredStock = 1;
            secondary.stockToConsume = 1;

            secondary.icon = Assets.MainAssetBundle.LoadAsset<Sprite>("secondaryalt");
            secondary.skillDescriptionToken = "RAHKSHI_ALTM2_DESCRIPTION";
            secondary.skillName = "RAHKSHI_ALTM2";
            secondary.skillNameToken = "RAHKSHI_ALTM2";

            ContentAddition.AddSkillDef(secondary);

            // Array.Resize allocates a longer array and writes it back into the family's variants
            // field. The new last slot holds the alternate, locked behind
            // Achievements.rahkshiM2AltDef.
            Array.Resize(ref newSecondaryFamily.variants, newSecondaryFamily.variants.Length + 1);
            newSecondaryFamily.variants[newSecondaryFamily.variants.Length - 1] = new SkillFamily.Variant
            {
                skillDef = secondary,
                unlockableDef = Achievements.rahkshiM2AltDef,
                viewableNode = new ViewablesCatalog.Node(secondary.skillNameToken, false, null)
            };
        }

        private void UtilitySetup()
        {
            SkillLocator skillLocator = characterPrefab.GetComponent<SkillLocator>();

            LanguageAPI.Add("RAHKSHI_UTIL", "Reinvigorate");
            LanguageAPI.Add("RAHKSHI_UTIL_DESCRIPTION", "The Rahkshi self-repairs, <style=cIsHealing>regenerating 10% max HP</style> and setting shield recharge delay to 0.5s. Armor is reduced by <style=cIsDamage>60</style>.");


            SkillDef utility = ScriptableObject.CreateInstance<SkillDef>();

            utility.activationState = new SerializableEntityStateType(typeof(RahkshiUtility));
            // The utility shares the Slide machine. With isCombatSkill false, using it does not
            // mark the body as in combat.
            utility.activationStateMachineName = "Slide";
            utility.baseMaxStock = 1;
            utility.baseRechargeInterval = 4f;
            utility.beginSkillCooldownOnSkillEnd = true;
            utility.canceledFromSprinting = false;
            utility.fullRestockOnAssign = false;
            utility.interruptPriority = InterruptPriority.Any;
            utility.isCombatSkill = false;
            utility.mustKeyPress = true;
            utility.cancelSprintingOnActivation = false;
            utility.rechargeStock = 1;
            utility.requiredStock = 1;
            utility.stockToConsume = 1;

            utility.icon = Assets.MainAssetBundle.LoadAsset<Sprite>("utility");
            utility.skillDescriptionToken = "RAHKSHI_UTIL_DESCRIPTION";
            utility.skillName = "RAHKSHI_UTIL";
            utility.skillNameToken = "RAHKSHI_UTIL";


            ContentAddition.AddSkillDef(utility);

            skillLocator.utility = characterPrefab.AddComponent<GenericSkill>();

            SkillFamily utilityFamily = ScriptableObject.CreateInstance<SkillFamily>();
            utilityFamily.variants = new SkillFamily.Variant[1];
            skillLocator.utility.SetFieldValue("_skillFamily", utilityFamily);
            SkillFamily newUtilityFamily = skillLocator.utility.skillFamily;

            newUtilityFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = utility,
                viewableNode = new ViewablesCatalog.Node(utility.skillNameToken, false, null)
            };
            ContentAddition.AddSkillFamily(newUtilityFamily);
        }

        private void SpecialSetup()
        {
            SkillLocator skillLocator = characterPrefab.GetComponent<SkillLocator>();

            //Special neutron bomb
            LanguageAPI.Add("RAHKSHI_SPEC", "Sunder");
            LanguageAPI.Add("RAHKSHI_SPEC_DESCRIPTION", "Fire a large explosive from your staff, direct hits for <style=cIsDamage>400% damage</style> and explode on impact in a <style=cIsDamage>10m radius</style> for <style=cIsDamage>1500% damage</style>. Enemies hit directly take 50% less damage from the explosion. Deals bonus damage to bosses and Elites.");
            LanguageAPI.Add("RAHKSHI_SPEC_SCEPTER", "Fissile Atoms");
            LanguageAPI.Add("RAHKSHI_SPEC_DESCRIPTION_SCEPTER", "Fire a large explosive from your staff, direct hits for <style=cIsDamage>400% damage</style> and explode on impact in a <style=cIsDamage>10m radius</style> for <style=cIsDamage>1500% damage</style>. Enemies hit directly take 50% less damage from the explosion. Deals bonus damage to bosses and Elites. A trail of detonations follows the explosive for <style=cIsDamage>250% damage</style> each.");
            //Special laser
            LanguageAPI.Add("RAHKSHI_SPEC_ALT", "Eradicate");
            LanguageAPI.Add("RAHKSHI_SPEC_ALT_DESCRIPTION", "Charge a devastating beam and fire it from your staff, dealing <style=cIsDamage>300% damage</style> to anything in its path.");
            LanguageAPI.Add("RAHKSHI_SPEC_ALT_SCEPTER", "Broken Bonds");
            LanguageAPI.Add("RAHKSHI_SPEC_ALT_DESCRIPTION_SCEPTER", "Charge a devastating beam and fire it from your staff, dealing <style=cIsDamage>300% damage</style> to anything in its path. <style=cIsDamage>Collapse</style> on hit.");

            SkillDef special = ScriptableObject.CreateInstance<SkillDef>();

            special.activationState = new SerializableEntityStateType(typeof(RahkshiSpecial));
            // The bomb special shares the Slide machine with the secondary and utility; the laser
            // variant and both scepter overrides run on Body instead.
            special.activationStateMachineName = "Slide";
            special.baseMaxStock = 1;
            // All four special definitions in this method use a single charge with a 12-second
            // recharge that starts when the skill's state ends.
            special.baseRechargeInterval = 12f;
            special.beginSkillCooldownOnSkillEnd = true;
            special.canceledFromSprinting = false;
            special.fullRestockOnAssign = false;
            special.interruptPriority = InterruptPriority.Any;
            special.isCombatSkill = true;
            special.mustKeyPress = true;
            special.cancelSprintingOnActivation = true;
            special.rechargeStock = 1;
            special.requiredStock = 1;
            special.stockToConsume = 1;

            special.icon = Assets.MainAssetBundle.LoadAsset<Sprite>("special");
            special.skillDescriptionToken = "RAHKSHI_SPEC_DESCRIPTION";
            special.skillName = "RAHKSHI_SPEC";
            special.skillNameToken = "RAHKSHI_SPEC";

            ContentAddition.AddSkillDef(special);

            skillLocator.special = characterPrefab.AddComponent<GenericSkill>();

            SkillFamily specialFamily = ScriptableObject.CreateInstance<SkillFamily>();
            specialFamily.variants = new SkillFamily.Variant[1];
            skillLocator.special.SetFieldValue("_skillFamily", specialFamily);
            SkillFamily newSpecialFamily = skillLocator.special.skillFamily;

            newSpecialFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = special,
                viewableNode = new ViewablesCatalog.Node(special.skillNameToken, false, null)
            };
            ContentAddition.AddSkillFamily(newSpecialFamily);

            //Special laser variant
            special = ScriptableObject.CreateInstance<SkillDef>();

            special.activationState = new SerializableEntityStateType(typeof(RahkshiSpecialAltBase));
            special.activationStateMachineName = "Body";
            special.baseMaxStock = 1;
            special.baseRechargeInterval = 12f;
            special.beginSkillCooldownOnSkillEnd = true;
            special.canceledFromSprinting = false;
            special.fullRestockOnAssign = false;
            special.interruptPriority = InterruptPriority.Skill;
            special.isCombatSkill = true;
            special.mustKeyPress = true;
            special.cancelSprintingOnActivation = false;
            special.rechargeStock = 1;
            special.requiredStock = 1;
            special.stockToConsume = 1;

            special.icon = Assets.MainAssetBundle.LoadAsset<Sprite>("specialalt");
            special.skillDescriptionToken = "RAHKSHI_SPEC_ALT_DESCRIPTION";
            special.skillName = "RAHKSHI_SPEC_ALT";
            special.skillNameToken = "RAHKSHI_SPEC_ALT";

            ContentAddition.AddSkillDef(special);

            // The laser is appended to the already registered family the same way as the alternate
            // secondary, locked behind Achievements.rahkshiSpecAltDef.
            Array.Resize(ref newSpecialFamily.variants, newSpecialFamily.variants.Length + 1);
            newSpecialFamily.variants[newSpecialFamily.variants.Length - 1] = new SkillFamily.Variant
            {
                skillDef = special,
                unlockableDef = Achievements.rahkshiSpecAltDef,
                viewableNode = new ViewablesCatalog.Node(special.skillNameToken, false, null)
            };

            //Scepter overrides for the special skills

            scepterOverrideDef0 = ScriptableObject.CreateInstance<SkillDef>();

            // The scepter overrides are registered as skill defs and kept in static fields, but
            // placed in no SkillFamily here. This one pairs with the bomb special yet runs on Body
            // with Skill priority and no sprint cancel, where the bomb uses Slide, Any and cancels
            // sprint.
            scepterOverrideDef0.activationState = new SerializableEntityStateType(typeof(RahkshiSpecialScepter));
            scepterOverrideDef0.activationStateMachineName = "Body";
            scepterOverrideDef0.baseMaxStock = 1;
            scepterOverrideDef0.baseRechargeInterval = 12f;
            scepterOverrideDef0.beginSkillCooldownOnSkillEnd = true;
            scepterOverrideDef0.canceledFromSprinting = false;
            scepterOverrideDef0.fullRestockOnAssign = false;
            scepterOverrideDef0.interruptPriority = InterruptPriority.Skill;
            scepterOverrideDef0.isCombatSkill = true;
            scepterOverrideDef0.mustKeyPress = true;
            scepterOverrideDef0.cancelSprintingOnActivation = false;
            scepterOverrideDef0.rechargeStock = 1;
            scepterOverrideDef0.requiredStock = 1;
            scepterOverrideDef0.stockToConsume = 1;

            scepterOverrideDef0.icon = Assets.MainAssetBundle.LoadAsset<Sprite>("special");
            scepterOverrideDef0.skillDescriptionToken = "RAHKSHI_SPEC_DESCRIPTION_SCEPTER";
            scepterOverrideDef0.skillName = "RAHKSHI_SPEC_SCEPTER";
            scepterOverrideDef0.skillNameToken = "RAHKSHI_SPEC_SCEPTER";

            ContentAddition.AddSkillDef(scepterOverrideDef0);

            scepterOverrideDef1 = ScriptableObject.CreateInstance<SkillDef>();

            // This override copies every setting of the laser variant and differs only in state,
            // tokens and description.
            scepterOverrideDef1.activationState = new SerializableEntityStateType(typeof(RahkshiSpecialAltBaseScepter));
            scepterOverrideDef1.activationStateMachineName = "Body";
            scepterOverrideDef1.baseMaxStock = 1;
            scepterOverrideDef1.baseRechargeInterval = 12f;
            scepterOverrideDef1.beginSkillCooldownOnSkillEnd = true;
            scepterOverrideDef1.canceledFromSprinting = false;
            scepterOverrideDef1.fullRestockOnAssign = false;
            scepterOverrideDef1.interruptPriority = InterruptPriority.Skill;
            scepterOverrideDef1.isCombatSkill = true;
            scepterOverrideDef1.mustKeyPress = true;
            scepterOverrideDef1.cancelSprintingOnActivation = false;
            scepterOverrideDef1.rechargeStock = 1;
            scepterOverrideDef1.requiredStock = 1;
            scepterOverrideDef1.stockToConsume = 1;

            scepterOverrideDef1.icon = Assets.MainAssetBundle.LoadAsset<Sprite>("specialalt");
            scepterOverrideDef1.skillDescriptionToken = "RAHKSHI_SPEC_ALT_DESCRIPTION_SCEPTER";
            scepterOverrideDef1.skillName = "RAHKSHI_SPEC_ALT_SCEPTER";
            scepterOverrideDef1.skillNameToken = "RAHKSHI_SPEC_ALT_SCEPTER";

            ContentAddition.AddSkillDef(scepterOverrideDef1);
        }

        // Clones the AI master from Commando's monster version, registers it, and points it at
        // characterPrefab so the AI spawns this body. characterPrefab must be built before this
        // runs.
        private void CreateDoppelganger()
        {
            doppelganger = PrefabAPI.InstantiateClone(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterMasters/CommandoMonsterMaster"), "RahkshiMaster", true);

            ContentAddition.AddMaster(doppelganger);

            CharacterMaster master = doppelganger.GetComponent<CharacterMaster>();

            // bodyPrefab is set on the same object that was just registered, so assigning it after
            // AddMaster still reaches the registered master.
            master.bodyPrefab = characterPrefab;
        }
    }
}
