/*
 * Gives a custom character model item displays by borrowing the display prefabs that three
 * built-in survivors already use. PopulateDisplays reads each donor body's display rule set and
 * caches one follower prefab per item or equipment definition in a shared dictionary.
 * RegisterDisplays creates an empty rule set and attaches it to the custom model. SetIDRS then
 * fills that same set with hand-placed rules: NewIDRS and NewDualIDRS look up each prefab through
 * LoadDisplay and build rules with newDisplayRule. PopulateDisplays and RegisterDisplays must both
 * run before SetIDRS; otherwise every prefab lookup misses, or the final assignment hits a null
 * rule set.
 */
using UnityEngine;
using RoR2;
using System.Collections.Generic;

namespace Rahkshi
{
    /// <summary>
    /// Holds only static members, so all callers share one prefab cache, one rule set and one rule
    /// list for the whole process.
    /// </summary>
    class ItemDisplays
    {

        /// <summary>
        /// Cache from an ItemDef or EquipmentDef to the first follower prefab found for it among
        /// the donor bodies. It is filled by PopulateFromBody and read by LoadDisplay. Entries are
        /// only ever added, never removed or replaced, so calling PopulateDisplays again keeps
        /// every earlier prefab.
        /// </summary>
        private static Dictionary<UnityEngine.Object, GameObject> itemDisplayPrefabs = new Dictionary<UnityEngine.Object, GameObject>();

        /// <summary>
        /// The rule set created by RegisterDisplays and attached to the custom model. SetIDRS
        /// writes its groups into this same instance, so it stays null and SetIDRS fails until
        /// RegisterDisplays has run.
        /// </summary>
        internal static ItemDisplayRuleSet itemDisplayRuleSet;
        /// <summary>
        /// Working list that SetIDRS rebuilds from scratch on each call and that NewIDRS and
        /// NewDualIDRS append to. It is copied into the rule set as an array at the end of SetIDRS.
        /// </summary>
        internal static List<ItemDisplayRuleSet.KeyAssetRuleGroup> itemDisplayRules;

        /// <summary>
        /// Fills the prefab cache from three donor bodies, one after another. This must happen
        /// before SetIDRS, because LoadDisplay only returns prefabs that are already in the cache.
        /// </summary>
        internal static void PopulateDisplays()
        {
            // Order sets priority. A key that is already cached is skipped later, so when Commando
            // and Croco both show the same item, Commando's prefab is the one kept.
            PopulateFromBody("Commando");
            PopulateFromBody("Croco");
            PopulateFromBody("Mage");
        }

        /// <summary>
        /// Walks every key-asset group in the named body's display rule set and records the first
        /// usable follower prefab for each item or equipment key.
        /// </summary>
        private static void PopulateFromBody(string bodyName)
        {
            // Goes from the body prefab loaded by path, to its ModelLocator, to the model
            // transform, to the CharacterModel, and ends at that model's rule set. If any link is
            // missing, this chained call throws. This local deliberately shadows the static field
            // of the same name, so the custom model's rule set is not touched here.
            ItemDisplayRuleSet itemDisplayRuleSet = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/" + bodyName + "Body").GetComponent<ModelLocator>().modelTransform.GetComponent<CharacterModel>().itemDisplayRuleSet;

            // Each group pairs one key asset with the display rules for it. A key can have several
            // rules, for example one per side of the body.
            ItemDisplayRuleSet.KeyAssetRuleGroup[] rules = itemDisplayRuleSet.keyAssetRuleGroups;
            for (int i = 0; i < rules.Length; i++)
            {
                // Scans every rule in the group, not just the first one, because some rules carry
                // no follower prefab. A later rule in the same group can still supply one.
                ItemDisplayRule[] displayRules = rules[i].displayRuleGroup.rules;
                for (int j = 0; j < displayRules.Length; j++)
                {
                    GameObject followerPrefab = displayRules[j].followerPrefab;
                    // Uses Unity's object truthiness, so both a null prefab and a destroyed one
                    // are skipped. Rules with no prefab add nothing to the cache.
                    if (followerPrefab)
                    {
                        // The key asset is tried as both definition types. At most one cast
                        // succeeds, and a key of any other type leaves both null and is ignored.
                        ItemDef itemDef = rules[i].keyAsset as ItemDef;
                        EquipmentDef equipmentDef = rules[i].keyAsset as EquipmentDef;
                        if (itemDef != null)
                        {
                            // The ContainsKey guard keeps the first prefab seen and prevents
                            // Dictionary.Add from throwing on a duplicate key. This covers a
                            // second rule in the same group and the same item on a later donor
                            // body.
                            if (!itemDisplayPrefabs.ContainsKey(itemDef))
                            {
                                itemDisplayPrefabs.Add(itemDef, followerPrefab);
                            }
                        }
                        // Mirrors the item branch for equipment. The check is separate rather than
                        // an else, which is harmless because only one of the two casts can be
                        // non-null.
                        if (equipmentDef != null)
                        {
                            if (!itemDisplayPrefabs.ContainsKey(equipmentDef))
                            {
                                itemDisplayPrefabs.Add(equipmentDef, followerPrefab);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates the custom model's rule set and attaches it to the model while it is still
        /// empty. It must run before SetIDRS, which fills this object in place.
        /// </summary>
        public static void RegisterDisplays()
        {
            // Rule sets are ScriptableObjects, so the instance is created with CreateInstance
            // rather than a constructor.
            itemDisplayRuleSet = ScriptableObject.CreateInstance<ItemDisplayRuleSet>();
            itemDisplayRuleSet.name = "RahkshiIDRS";

            // Reads the character prefab from Rahkshi.characterPrefab. That prefab must already
            // exist when this runs, or the model lookup below throws.
            GameObject characterPrefab = Rahkshi.characterPrefab;
            // Searches child objects for the ModelLocator, so the locator does not have to sit on
            // the prefab's root object.
            GameObject model = characterPrefab.GetComponentInChildren<ModelLocator>().modelTransform.gameObject;
            CharacterModel characterModel = model.GetComponent<CharacterModel>();

            // The model keeps a reference to this object. SetIDRS later assigns groups to the same
            // instance, so the model sees them without being assigned again.
            characterModel.itemDisplayRuleSet = itemDisplayRuleSet;
        }

        /// <summary>
        /// Builds every display rule for the custom model and installs them in the rule set made by
        /// RegisterDisplays. Each entry gives a key, a child name on the model, a local position,
        /// Euler angles in degrees and a local scale. All three are measured in that child's local
        /// space.
        /// </summary>
        public static void SetIDRS()
        {
            // A fresh list on each call means running SetIDRS twice replaces the groups instead of
            // duplicating them.
            itemDisplayRules = new List<ItemDisplayRuleSet.KeyAssetRuleGroup>();
            // Each call adds one group with a single rule. Its prefab comes from the cache, so an
            // item that none of the three donor bodies displays gets a rule with a null follower
            // prefab.
            NewIDRS(RoR2Content.Items.AlienHead, "thigh.l", new Vector3(-0.00194f, -0.00625f, 0.00376f), new Vector3(39.58516f, 192.6752f, 207.0182f), new Vector3(0.07f, 0.07f, 0.07f));
            NewIDRS(RoR2Content.Items.ArmorPlate, "calf.r", new Vector3(0.00055f, 0.0253f, 0.00142f), new Vector3(84.40256f, 190.6451f, 286.1974f), new Vector3(-0.02227f, 0.02227f, 0.02227f));
            NewIDRS(RoR2Content.Items.ArmorReductionOnHit, "chest", new Vector3(-0.00132f, -0.00381f, -0.0181f), new Vector3(312.3394f, 178.8981f, 1.82002f), new Vector3(0.01f, 0.01f, 0.01f));
            NewIDRS(RoR2Content.Items.AttackSpeedOnCrit, "head", new Vector3(-0.00049f, 0.01891f, -0.00199f), new Vector3(278.0899f, 7.12277f, 353.93f), new Vector3(0.04f, 0.04f, 0.04f));
            NewIDRS(RoR2Content.Items.AutoCastEquipment, "thigh.l", new Vector3(-0.00343f, 0.0064f, 0.00661f), new Vector3(55.82092f, 251.6435f, 170.346f), new Vector3(0.05f, 0.05f, 0.05f));
            NewIDRS(RoR2Content.Items.Bandolier, "stomach", new Vector3(-0.00017f, 0.02002f, 0.01908f), new Vector3(312.5225f, 270.1005f, 90.9097f), new Vector3(0.03186f, 0.03186f, 0.03186f));
            NewIDRS(RoR2Content.Items.BarrierOnKill, "stomach", new Vector3(-0.00335f, 0.01672f, 0.02515f), new Vector3(87.05643f, 19.86423f, 20.8226f), new Vector3(0.04882f, 0.04882f, 0.04882f));
            NewIDRS(RoR2Content.Items.BarrierOnOverHeal, "forearm.l", new Vector3(-0.00097f, 0.00354f, -0.00202f), new Vector3(76.41936f, 91.86555f, 354.9428f), new Vector3(0.017f, 0.017f, 0.017f));
            NewIDRS(RoR2Content.Items.Bear, "chest", new Vector3(0.00018f, -0.00374f, -0.01657f), new Vector3(38.70078f, 179.4649f, 0.92441f), new Vector3(0.01f, 0.01f, 0.01f));
            NewIDRS(RoR2Content.Items.BeetleGland, "thigh.r", new Vector3(0.00398f, 0.00178f, 0.00894f), new Vector3(326.5586f, 341.2204f, 241.1109f), new Vector3(0.006f, 0.006f, 0.006f));
            NewIDRS(RoR2Content.Items.Behemoth, "chest", new Vector3(-0.00383f, -0.00315f, -0.01966f), new Vector3(325.4946f, 119.0175f, 310.8388f), new Vector3(0.005f, 0.005f, 0.005f));
            NewIDRS(RoR2Content.Items.BleedOnHit, "chest", new Vector3(-0.01035f, 0.01167f, -0.02009f), new Vector3(355.7668f, 29.07686f, 20.29488f), new Vector3(0.01745f, 0.01745f, 0.01745f));
            NewIDRS(RoR2Content.Items.BleedOnHitAndExplode, "thigh.r", new Vector3(0.00064f, 0.0116f, 0.01035f), new Vector3(350.5026f, 359.1632f, 160.1252f), new Vector3(0.005f, 0.005f, 0.005f));
            NewIDRS(RoR2Content.Items.BonusGoldPackOnKill, "chest", new Vector3(0.00034f, -0.00555f, -0.01623f), new Vector3(28.79167f, 183.9377f, 0.47536f), new Vector3(0.005f, 0.005f, 0.005f));
            NewIDRS(RoR2Content.Items.BossDamageBonus, "thigh.r", new Vector3(0.00507f, 0.02064f, 0.00596f), new Vector3(62.67278f, 284.3928f, 287.4999f), new Vector3(0.04118f, 0.04118f, 0.04118f));
            NewIDRS(RoR2Content.Items.BounceNearby, "chest", new Vector3(0f, -0.00943f, -0.00388f), new Vector3(291.2855f, 354.1878f, 3.58113f), new Vector3(0.03232f, 0.03232f, 0.03232f));
            NewIDRS(RoR2Content.Items.ChainLightning, "chest", new Vector3(0.00065f, -0.00494f, -0.01724f), new Vector3(33.42979f, 179.7613f, 19.76196f), new Vector3(0.03f, 0.03f, 0.03f));
            NewIDRS(RoR2Content.Items.Clover, "head", new Vector3(0.00681f, 0.00587f, -0.00623f), new Vector3(357.7661f, 230.6738f, 81.13314f), new Vector3(0.04f, 0.04f, 0.04f));
            NewIDRS(RoR2Content.Items.CritGlasses, "head", new Vector3(9e-05f, 0.02087f, -0.0032f), new Vector3(272.1959f, 191.8527f, 168.2882f), new Vector3(0.02006f, 0.02006f, 0.02006f));
            NewIDRS(RoR2Content.Items.Crowbar, "chest", new Vector3(0.00043f, -0.01062f, -0.01193f), new Vector3(290.5001f, 350.8763f, 24.68672f), new Vector3(0.02f, 0.02f, 0.02f));
            NewIDRS(RoR2Content.Items.Dagger, "chest", new Vector3(0.00458f, 0.00327f, -0.0106f), new Vector3(335.3647f, 208.8315f, 165.8905f), new Vector3(0.03f, 0.03f, 0.03f));
            NewIDRS(RoR2Content.Items.DeathMark, "hand.r", new Vector3(0.0004f, 0.0118f, -0.00623f), new Vector3(339.2589f, 181.3534f, 359.148f), new Vector3(0.002f, 0.002f, 0.002f));
            NewIDRS(RoR2Content.Items.EnergizedOnEquipmentUse, "thigh.r", new Vector3(0.00014f, 0.00782f, 0.00678f), new Vector3(4.86295f, 181.9799f, 298.7258f), new Vector3(0.03004f, 0.03004f, 0.03004f));
            NewIDRS(RoR2Content.Items.EquipmentMagazine, "chest", new Vector3(-0.00544f, -0.01403f, -0.00015f), new Vector3(9.13457f, 79.11183f, 39.16734f), new Vector3(0.025f, 0.025f, 0.025f));
            NewIDRS(RoR2Content.Items.ExecuteLowHealthElite, "chest", new Vector3(-0.00039f, -0.00288f, -0.01629f), new Vector3(294.265f, 177.5665f, 183.2013f), new Vector3(0.01f, 0.01f, 0.01f));
            NewIDRS(RoR2Content.Items.ExplodeOnDeath, "pelvis", new Vector3(0.02005f, 0.00176f, 0.00175f), new Vector3(3.46475f, 179.349f, 186.7914f), new Vector3(0.00332f, 0.00332f, 0.00332f));
            NewIDRS(RoR2Content.Items.ExtraLife, "chest", new Vector3(0.00018f, -0.00374f, -0.01657f), new Vector3(38.70078f, 179.4649f, 0.92441f), new Vector3(0.01f, 0.01f, 0.01f));
            // The dual form adds two rules under one key. Here one boot goes on each foot, at x =
            // 0.00346 on "foot.r" and x = -0.00249 on "foot.l", both at scale 0.01558.
            NewDualIDRS(RoR2Content.Items.FallBoots, "foot.r", new Vector3(0.00346f, -0.00238f, 0.00048f), new Vector3(331.7195f, 94.55103f, 178.7282f), new Vector3(0.01558f, 0.01558f, 0.01558f), "foot.l", new Vector3(-0.00249f, -0.00299f, 0.00049f), new Vector3(32.37601f, 87.69682f, 178.663f), new Vector3(0.01558f, 0.01558f, 0.01558f));
            NewIDRS(RoR2Content.Items.Feather, "arm.l", new Vector3(-0.00325f, 0.00341f, 0.00364f), new Vector3(12.67816f, 98.40171f, 62.14489f), new Vector3(0.0015f, 0.0015f, 0.0015f));
            NewIDRS(RoR2Content.Items.FireballsOnHit, "forearm.r", new Vector3(0.00535f, 0.01349f, -0.00348f), new Vector3(281.3875f, 47.39231f, 215.0399f), new Vector3(0.005f, 0.005f, 0.005f));
            NewIDRS(RoR2Content.Items.FireRing, "hand.r", new Vector3(0.00145f, 0.01615f, -0.00073f), new Vector3(88.04155f, 30.69973f, 31.66755f), new Vector3(0.02f, 0.02f, 0.02f));
            NewIDRS(RoR2Content.Items.Firework, "chest", new Vector3(0.00368f, -0.00466f, -0.01895f), new Vector3(320.3475f, 149.5479f, 153.9506f), new Vector3(0.03f, 0.03f, 0.03f));
            NewIDRS(RoR2Content.Items.FlatHealth, "stomach", new Vector3(-0.00052f, 0.02267f, 0.02718f), new Vector3(331.2355f, 1.14061f, 0.43363f), new Vector3(0.007f, 0.007f, 0.007f));
            NewIDRS(RoR2Content.Items.GhostOnKill, "head", new Vector3(7e-05f, 0.01994f, -0.00163f), new Vector3(293.978f, 177.5391f, 183.2313f), new Vector3(0.04f, 0.04f, 0.04f));
            NewIDRS(RoR2Content.Items.GoldOnHit, "head", new Vector3(0.00011f, 0.00897f, -0.00258f), new Vector3(278.634f, 11.22067f, 347.9488f), new Vector3(0.07f, 0.07f, 0.07f));
            NewIDRS(RoR2Content.Items.HeadHunter, "pelvis", new Vector3(0.00022f, -0.00049f, -0.00515f), new Vector3(7.83539f, 359.2857f, 178.6439f), new Vector3(0.022f, 0.01f, 0.01f));
            NewIDRS(RoR2Content.Items.HealOnCrit, "chest", new Vector3(0.00188f, -0.00705f, -0.01399f), new Vector3(316.5915f, 244.0459f, 159.0979f), new Vector3(0.03f, 0.03f, 0.03f));
            NewIDRS(RoR2Content.Items.HealWhileSafe, "chest", new Vector3(0.00412f, 0.03068f, -0.00168f), new Vector3(44.40525f, 219.5153f, 68.12788f), new Vector3(0.007f, 0.007f, 0.007f));
            // One of only two entries that pass a limb mask. RightLeg is copied into the rule's
            // limbMask by newDisplayRule, while every other entry keeps the default
            // LimbFlags.None.
            NewIDRS(RoR2Content.Items.Hoof, "calf.r", new Vector3(0.00298f, 0.03813f, -0.00149f), new Vector3(84.62251f, 280.3062f, 3.66726f), new Vector3(0.0095f, 0.0095f, 0.0095f), RoR2.LimbFlags.RightLeg);
            NewIDRS(RoR2Content.Items.IceRing, "hand.r", new Vector3(0.00145f, 0.01615f, -0.00073f), new Vector3(88.04155f, 30.69973f, 31.66755f), new Vector3(0.02f, 0.02f, 0.02f));
            // Entries parented to "slashHitbox" use positions of roughly 1 to 4 and a scale of 1.
            // Bone entries use values of roughly 0.001 to 0.1. Each triple is read in its own
            // parent's local space, so values cannot be moved between children without rescaling.
            NewIDRS(RoR2Content.Items.Icicle, "slashHitbox", new Vector3(-1.37034f, 3.7502f, -1.73361f), new Vector3(90f, 0f, 0f), new Vector3(1f, 1f, 1f));
            NewIDRS(RoR2Content.Items.IgniteOnKill, "thigh.l", new Vector3(0.00115f, 0.01539f, 0.00759f), new Vector3(82.29176f, 145.5693f, 44.27754f), new Vector3(0.05f, 0.05f, 0.05f));
            // Both rules sit on "head". The second uses x = 0.0044 against -0.00579 and a scale X
            // of -0.02, and a negative scale mirrors the prefab, so the two copies face opposite
            // ways.
            NewDualIDRS(RoR2Content.Items.IncreaseHealing, "head", new Vector3(-0.00579f, 0.00744f, -0.00523f), new Vector3(25.62015f, 192.5132f, 335.9238f), new Vector3(0.02f, 0.02f, 0.02f), "head", new Vector3(0.0044f, 0.00744f, -0.00523f), new Vector3(24.6808f, 124.3339f, 333.2996f), new Vector3(-0.02f, 0.02f, 0.02f));
            NewIDRS(RoR2Content.Items.Infusion, "pelvis", new Vector3(-0.00831f, 0.00432f, -0.01078f), new Vector3(4.77141f, 359.8326f, 197.6771f), new Vector3(0.05f, 0.05f, 0.05f));
            NewIDRS(RoR2Content.Items.JumpBoost, "head", new Vector3(0.00108f, 0.00388f, 0.02382f), new Vector3(271.0611f, 131.7071f, 229.2764f), new Vector3(0.05f, 0.05f, 0.05f));
            NewIDRS(RoR2Content.Items.KillEliteFrenzy, "head", new Vector3(-0.00097f, 0.0089f, -0.00245f), new Vector3(275.79f, 9.9603f, 351.0721f), new Vector3(0.015f, 0.015f, 0.015f));
            NewIDRS(RoR2Content.Items.Knurl, "shoulder.r", new Vector3(-0.00826f, 0.02431f, 0.00035f), new Vector3(338.9116f, 265.0623f, 80.40175f), new Vector3(0.008f, 0.008f, 0.008f));
            NewIDRS(RoR2Content.Items.LaserTurbine, "arm.r", new Vector3(0.00007f, 0.0044f, 0.00369f), new Vector3(349.9828f, 350.2753f, 6.76789f), new Vector3(-0.0198f, -0.0198f, -0.0198f));
            NewIDRS(RoR2Content.Items.LightningStrikeOnHit, "forearm.l", new Vector3(-0.00347f, 0.00891f, -0.00557f), new Vector3(4.73669f, 248.4093f, 174.9837f), new Vector3(0.1f, 0.1f, 0.1f));
            NewIDRS(RoR2Content.Items.LunarDagger, "chest", new Vector3(0.01134f, -0.00546f, -0.01999f), new Vector3(36.37918f, 26.33838f, 11.12309f), new Vector3(0.065f, 0.065f, 0.065f));
            NewIDRS(RoR2Content.Items.LunarPrimaryReplacement, "head", new Vector3(0.00035f, 0.02093f, -0.00018f), new Vector3(20.49629f, 178.9326f, 180.6088f), new Vector3(0.02131f, 0.02131f, 0.02131f));
            NewIDRS(RoR2Content.Items.LunarSecondaryReplacement, "chest", new Vector3(-0.00607f, 0.00481f, -0.0106f), new Vector3(2.24245f, 328.9334f, 2.52482f), new Vector3(0.035f, 0.035f, 0.035f));
            NewIDRS(RoR2Content.Items.LunarSpecialReplacement, "slashHitbox", new Vector3(-1.43038f, 2.85965f, 0.3586f), new Vector3(1f, 1f, 1f), new Vector3(1f, 1f, 1f));
            NewIDRS(RoR2Content.Items.LunarTrinket, "hand.r", new Vector3(0.00458f, 0.01102f, -0.00177f), new Vector3(3.6337f, 51.04445f, 274.2723f), new Vector3(0.1f, 0.1f, 0.1f));
            NewIDRS(RoR2Content.Items.LunarUtilityReplacement, "head", new Vector3(0.00226f, 0.01572f, -0.005f), new Vector3(344.9398f, 270.6316f, 27.49119f), new Vector3(0.05f, 0.05f, 0.05f));
            NewIDRS(RoR2Content.Items.Medkit, "pelvis", new Vector3(-0.01585f, 0.00672f, -0.00506f), new Vector3(78.03735f, 66.20206f, 358.3965f), new Vector3(0.05f, 0.05f, 0.05f));
            NewIDRS(RoR2Content.Items.Missile, "chest", new Vector3(-0.01188f, 0.01208f, -0.03766f), new Vector3(291.9063f, 330.3075f, 38.71974f), new Vector3(0.007f, 0.007f, 0.007f));
            NewIDRS(RoR2Content.Items.MonstersOnShrineUse, "thigh.l", new Vector3(-0.01109f, 0.00972f, -0.00395f), new Vector3(48.02803f, 194.731f, 14.23945f), new Vector3(0.007f, 0.007f, 0.007f));
            NewIDRS(RoR2Content.Items.Mushroom, "shoulder.r", new Vector3(-0.01003f, 0.02249f, -0.00151f), new Vector3(353.3766f, 349.2445f, 80.79232f), new Vector3(0.005f, 0.005f, 0.005f));
            NewIDRS(RoR2Content.Items.NearbyDamageBonus, "hand.l", new Vector3(-0.00124f, 0.00882f, -0.00555f), new Vector3(273.1509f, 305.9044f, 328.9158f), new Vector3(0.008f, 0.008f, 0.008f));
            NewDualIDRS(RoR2Content.Items.NovaOnHeal, "head", new Vector3(0.00096f, 0.00749f, -0.00053f), new Vector3(286.5203f, 50.47865f, 329.3129f), new Vector3(0.05f, 0.05f, 0.05f), "head", new Vector3(-0.00122f, 0.00749f, -0.00053f), new Vector3(285.9185f, 337.656f, 337.8991f), new Vector3(-0.05f, 0.05f, 0.05f));
            NewIDRS(RoR2Content.Items.NovaOnLowHealth, "head", new Vector3(-0.00546f, 0.00091f, -0.00406f), new Vector3(304.2072f, 1.77868f, 359.5114f), new Vector3(0.013f, 0.01f, 0.01f));
            NewIDRS(RoR2Content.Items.ParentEgg, "stomach", new Vector3(0.00021f, 0.00429f, 0.03068f), new Vector3(1f, 1f, 1f), new Vector3(0.008f, 0.008f, 0.008f));
            NewIDRS(RoR2Content.Items.Pearl, "forearm.l", new Vector3(-0.00058f, 0.01894f, -0.00317f), new Vector3(90f, 0f, 0f), new Vector3(0.005f, 0.005f, 0.005f));
            NewIDRS(RoR2Content.Items.PersonalShield, "stomach", new Vector3(-0.00007f, 0.01948f, 0.02542f), new Vector3(272.3734f, 155.0794f, 205.8844f), new Vector3(0.015f, 0.015f, 0.015f));
            NewIDRS(RoR2Content.Items.Phasing, "stomach", new Vector3(0.00035f, 0.01902f, 0.02972f), new Vector3(272.5576f, 337.9843f, 23.0188f), new Vector3(0.02f, 0.02f, 0.02f));
            NewIDRS(RoR2Content.Items.Plant, "thigh.r", new Vector3(0.009f, 0.01263f, 0.00487f), new Vector3(79.04032f, 14.78856f, 331.8216f), new Vector3(0.005f, 0.005f, 0.005f));
            NewIDRS(RoR2Content.Items.RandomDamageZone, "hand.r", new Vector3(0.00231f, 0.00024f, -0.00527f), new Vector3(348.754f, 12.80849f, 266.0903f), new Vector3(0.0025f, 0.0025f, 0.0025f));
            NewIDRS(RoR2Content.Items.RepeatHeal, "stomach", new Vector3(-0.00008f, 0.01861f, 0.02514f), new Vector3(90f, 0f, 0f), new Vector3(0.02f, 0.02f, 0.02f));
            NewIDRS(RoR2Content.Items.SecondarySkillMagazine, "weapon.l", new Vector3(0.0108f, 0.00412f, -0.0013f), new Vector3(320.0812f, 275.7061f, 357.255f), new Vector3(0.005f, 0.005f, 0.005f));
            NewIDRS(RoR2Content.Items.Seed, "thigh.l", new Vector3(-0.00402f, 0.01022f, 0.00399f), new Vector3(74.80457f, 113.0822f, 153.1214f), new Vector3(0.005f, 0.005f, 0.005f));
            NewDualIDRS(RoR2Content.Items.ShieldOnly, "head", new Vector3(-0.00624f, 0.00976f, -0.0074f), new Vector3(6.48776f, 318.1426f, 100.1918f), new Vector3(0.015f, 0.015f, 0.015f), "head", new Vector3(0.00637f, 0.00976f, -0.0074f), new Vector3(8.73404f, 256.9732f, 100.9088f), new Vector3(0.015f, 0.015f, 0.015f));
            NewIDRS(RoR2Content.Items.ShinyPearl, "forearm.r", new Vector3(-0.00068f, 0.00841f, -0.00351f), new Vector3(90f, 0f, 0f), new Vector3(0.005f, 0.005f, 0.005f));
            NewIDRS(RoR2Content.Items.ShockNearby, "chest", new Vector3(0.00017f, -0.00821f, 0.00504f), new Vector3(325.6715f, 178.7893f, 181.6654f), new Vector3(0.03f, 0.03f, 0.03f));
            NewIDRS(RoR2Content.Items.SiphonOnLowHealth, "thigh.l", new Vector3(-0.01127f, 0.00508f, -0.00143f), new Vector3(358.7848f, 268.6545f, 165.0837f), new Vector3(0.005f, 0.005f, 0.005f));
            NewIDRS(RoR2Content.Items.SlowOnHit, "thigh.r", new Vector3(0.00391f, 0.02232f, 0.01065f), new Vector3(8.99714f, 95.27232f, 159.1898f), new Vector3(0.015f, 0.015f, 0.015f));
            NewIDRS(RoR2Content.Items.SprintArmor, "forearm.l", new Vector3(-0.00058f, 0.01875f, -0.00534f), new Vector3(3.65508f, 253.8386f, 86.98676f), new Vector3(0.015f, 0.015f, 0.015f));
            NewIDRS(RoR2Content.Items.SprintBonus, "thigh.r", new Vector3(0.00431f, 0.00433f, 0.00697f), new Vector3(65.31892f, 251.9509f, 346.6891f), new Vector3(0.02f, 0.02f, 0.02f));
            NewIDRS(RoR2Content.Items.SprintOutOfCombat, "thigh.l", new Vector3(-0.00145f, 0.00532f, 0.0052f), new Vector3(34.00539f, 96.34002f, 187.9686f), new Vector3(0.03f, 0.03f, 0.03f));
            NewIDRS(RoR2Content.Items.SprintWisp, "shoulder.r", new Vector3(-0.00374f, 0.0265f, 0.00261f), new Vector3(290.1356f, 338.0686f, 57.01007f), new Vector3(0.015f, 0.015f, 0.015f));
            NewIDRS(RoR2Content.Items.Squid, "thigh.r", new Vector3(-0.0061f, 0.0132f, -0.00144f), new Vector3(355.8511f, 354.1619f, 102.0867f), new Vector3(0.003f, 0.003f, 0.003f));
            NewIDRS(RoR2Content.Items.StickyBomb, "thigh.l", new Vector3(0.00159f, 0.0274f, 0.00874f), new Vector3(19.86759f, 338.4497f, 322.9691f), new Vector3(0.0229f, 0.0229f, 0.0229f));
            NewIDRS(RoR2Content.Items.StunChanceOnHit, "calf.l", new Vector3(0.00631f, 0.00609f, 0.00443f), new Vector3(48.45996f, 271.289f, 105.1621f), new Vector3(0.07f, 0.07f, 0.07f));
            NewIDRS(RoR2Content.Items.Syringe, "thigh.r", new Vector3(0.0024f, 0.0063f, 0.00395f), new Vector3(277.1626f, 210.3279f, 322.9631f), new Vector3(0.015f, 0.015f, 0.015f));
            NewIDRS(RoR2Content.Items.Thorns, "forearm.l", new Vector3(0.00142f, 0.00166f, -0.01201f), new Vector3(284.6899f, 294.0303f, 3.21992f), new Vector3(0.04f, 0.04f, 0.04f));
            NewIDRS(RoR2Content.Items.TitanGoldDuringTP, "stomach", new Vector3(-0.00418f, 0.01593f, 0.02998f), new Vector3(15.32294f, 20.22851f, 323.0329f), new Vector3(0.015f, 0.015f, 0.015f));
            NewIDRS(RoR2Content.Items.TPHealingNova, "stomach", new Vector3(0.00966f, 0.02076f, 0.02385f), new Vector3(352.7835f, 0.76609f, 3.97257f), new Vector3(0.04f, 0.04f, 0.04f));
            NewIDRS(RoR2Content.Items.TreasureCache, "pelvis", new Vector3(0.01469f, 0.00664f, -0.00222f), new Vector3(4.67354f, 27.11125f, 248.4802f), new Vector3(0.08333f, 0.08333f, 0.08333f));
            NewDualIDRS(RoR2Content.Items.UtilitySkillMagazine, "shoulder.r", new Vector3(-0.00258f, 0.01708f, -0.00211f), new Vector3(355.3105f, 100.3641f, 110.2057f), new Vector3(0.079f, 0.079f, 0.079f), "shoulder.l", new Vector3(-0.00258f, 0.01708f, -0.00211f), new Vector3(359.6733f, 80.4952f, 113.3998f), new Vector3(0.079f, 0.079f, 0.079f));
            NewIDRS(RoR2Content.Items.WarCryOnMultiKill, "shoulder.l", new Vector3(0.00736f, 0.02348f, 0.00126f), new Vector3(352.3607f, 108.8196f, 20.53674f), new Vector3(0.1f, 0.1f, 0.1f));
            NewIDRS(RoR2Content.Items.WardOnLevel, "chest", new Vector3(-0.00105f, -0.00679f, 0.00042f), new Vector3(324.1309f, 180.3912f, 89.24385f), new Vector3(0.02f, 0.02f, 0.02f));
            // DLC1 entries are built in the same way. Several void variants below reuse their base
            // item's numbers exactly; for example, BearVoid matches Bear. This is valid because
            // each key gets its own group.
            NewIDRS(DLC1Content.Items.AttackSpeedAndMoveSpeed, "thigh.l", new Vector3(-0.00293f, 0.0161f, 0.0057f), new Vector3(331.0166f, 349.1573f, 108.6159f), new Vector3(0.02f, 0.02f, 0.02f));
            NewIDRS(DLC1Content.Items.BearVoid, "chest", new Vector3(0.00018f, -0.00374f, -0.01657f), new Vector3(38.70078f, 179.4649f, 0.92441f), new Vector3(0.01f, 0.01f, 0.01f));
            NewIDRS(DLC1Content.Items.BleedOnHitVoid, "chest", new Vector3(-0.01035f, 0.01167f, -0.02009f), new Vector3(355.7668f, 29.07686f, 20.29488f), new Vector3(0.01745f, 0.01745f, 0.01745f));
            NewIDRS(DLC1Content.Items.ChainLightningVoid, "chest", new Vector3(0.00065f, -0.00494f, -0.01724f), new Vector3(33.42979f, 179.7613f, 19.76196f), new Vector3(0.03f, 0.03f, 0.03f));
            NewIDRS(DLC1Content.Items.CloverVoid, "head", new Vector3(0.00681f, 0.00587f, -0.00623f), new Vector3(357.7661f, 230.6738f, 81.13314f), new Vector3(0.04f, 0.04f, 0.04f));
            NewIDRS(DLC1Content.Items.CritDamage, "weapon.r", new Vector3(-0.00012f, 0.01091f, 0.00141f), new Vector3(4.38708f, 91.54406f, 272.7723f), new Vector3(0.006f, 0.006f, 0.006f));
            NewIDRS(DLC1Content.Items.CritGlassesVoid, "head", new Vector3(0.00009f, 0.02087f, -0.0032f), new Vector3(272.1959f, 191.8527f, 168.2882f), new Vector3(0.02006f, 0.02006f, 0.02006f));
            NewIDRS(DLC1Content.Items.ElementalRingVoid, "hand.r", new Vector3(0.00145f, 0.01615f, -0.00073f), new Vector3(88.04155f, 30.69973f, 31.66755f), new Vector3(0.02f, 0.02f, 0.02f));
            NewIDRS(DLC1Content.Items.EquipmentMagazineVoid, "chest", new Vector3(-0.00544f, -0.01403f, -0.00015f), new Vector3(9.13457f, 79.11183f, 39.16734f), new Vector3(0.025f, 0.025f, 0.025f));
            NewIDRS(DLC1Content.Items.ExplodeOnDeathVoid, "pelvis", new Vector3(0.02005f, 0.00176f, 0.00175f), new Vector3(3.46475f, 179.349f, 186.7914f), new Vector3(0.00332f, 0.00332f, 0.00332f));
            NewIDRS(DLC1Content.Items.ExtraLifeVoid, "chest", new Vector3(0.00018f, -0.00374f, -0.01657f), new Vector3(38.70078f, 179.4649f, 0.92441f), new Vector3(0.01f, 0.01f, 0.01f));
            NewIDRS(DLC1Content.Items.FragileDamageBonus, "hand.l", new Vector3(-0.00218f, -0.00327f, -0.00438f), new Vector3(60.85938f, 170.4832f, 261.0168f), new Vector3(0.05f, 0.05f, 0.05f));
            NewIDRS(DLC1Content.Items.FreeChest, "thigh.l", new Vector3(0.00376f, 0.00702f, 0.00512f), new Vector3(294.6552f, 54.98291f, 156.1763f), new Vector3(0.03f, 0.03f, 0.03f));
            NewIDRS(DLC1Content.Items.GoldOnHurt, "arm.l", new Vector3(0.00049f, 0.00633f, 0.0039f), new Vector3(3.69916f, 224.2579f, 1.45661f), new Vector3(0.03024f, 0.03024f, 0.03024f));
            NewIDRS(DLC1Content.Items.HalfAttackSpeedHalfCooldowns, "shoulder.r", new Vector3(-0.00336f, 0.02276f, 0.00263f), new Vector3(7.40392f, 126.4048f, 350.0123f), new Vector3(0.05f, 0.05f, 0.05f));
            NewIDRS(DLC1Content.Items.HalfSpeedDoubleHealth, "shoulder.l", new Vector3(0.00305f, 0.02369f, 0.00093f), new Vector3(11.46097f, 3.61664f, 288.2275f), new Vector3(0.07f, 0.07f, 0.07f));
            NewIDRS(DLC1Content.Items.HealingPotion, "pelvis", new Vector3(0.01699f, -0.001f, -0.00032f), new Vector3(3.77034f, 181.8419f, 220.8073f), new Vector3(0.005f, 0.005f, 0.005f));
            NewIDRS(DLC1Content.Items.ImmuneToDebuff, "pelvis", new Vector3(0.00054f, -0.0034f, -0.00324f), new Vector3(353.4615f, 1.44672f, 181.5762f), new Vector3(0.05926f, 0.05926f, 0.05926f));
            // The second entry with a limb mask, here LeftArm. As with Hoof, the flag applies only
            // to this single rule.
            NewIDRS(DLC1Content.Items.LunarSun, "head", new Vector3(-0.00025f, 0.01343f, -0.00331f), new Vector3(1f, 1f, 1f), new Vector3(0.1f, 0.1f, 0.1f), RoR2.LimbFlags.LeftArm);
            NewIDRS(DLC1Content.Items.MinorConstructOnKill, "slashHitbox", new Vector3(1.90095f, 4.26373f, -3.54334f), new Vector3(1f, 1f, 1f), new Vector3(1f, 1f, 1f));
            NewIDRS(DLC1Content.Items.MissileVoid, "chest", new Vector3(-0.01188f, 0.01208f, -0.03766f), new Vector3(291.9063f, 330.3075f, 38.71974f), new Vector3(0.007f, 0.007f, 0.007f));
            NewIDRS(DLC1Content.Items.MoreMissile, "chest", new Vector3(0.0006f, -0.00322f, -0.01511f), new Vector3(320.6274f, 349.4244f, 335.9712f), new Vector3(0.01f, 0.01f, 0.01f));
            NewIDRS(DLC1Content.Items.MoveSpeedOnKill, "pelvis", new Vector3(-0.00315f, -0.00261f, -0.0034f), new Vector3(313.5388f, 5.03938f, 196.3826f), new Vector3(0.01f, 0.01f, 0.01f));
            NewIDRS(DLC1Content.Items.MushroomVoid, "shoulder.r", new Vector3(-0.01003f, 0.02249f, -0.00151f), new Vector3(353.3766f, 349.2445f, 80.79232f), new Vector3(0.005f, 0.005f, 0.005f));
            NewIDRS(DLC1Content.Items.OutOfCombatArmor, "stomach", new Vector3(-0.00005f, 0.01811f, 0.02615f), new Vector3(1f, 1f, 1f), new Vector3(0.02f, 0.02f, 0.02f));
            NewIDRS(DLC1Content.Items.PermanentDebuffOnHit, "chest", new Vector3(-0.00047f, -0.01326f, 0.00259f), new Vector3(313.7202f, 359.3408f, 0.26869f), new Vector3(0.07f, 0.07f, 0.07f));
            NewIDRS(DLC1Content.Items.PrimarySkillShuriken, "hand.r", new Vector3(0.0016f, 0.01274f, -0.00394f), new Vector3(355.9524f, 175.1142f, 46.26748f), new Vector3(0.02f, 0.02f, 0.02f));
            NewIDRS(DLC1Content.Items.RandomEquipmentTrigger, "thigh.l", new Vector3(-0.00133f, 0.00946f, 0.00555f), new Vector3(355.902f, 1.52246f, 151.5704f), new Vector3(0.015f, 0.015f, 0.015f));
            NewIDRS(DLC1Content.Items.RandomlyLunar, "slashHitbox", new Vector3(1.23139f, 3.82895f, -0.73974f), new Vector3(90f, 0f, 0f), new Vector3(1f, 1f, 1f));
            NewIDRS(DLC1Content.Items.RegeneratingScrap, "chest", new Vector3(-0.00465f, -0.00165f, 0.01146f), new Vector3(316.1786f, 93.73121f, 283.9058f), new Vector3(0.01f, 0.01f, 0.01f));
            NewIDRS(DLC1Content.Items.SlowOnHitVoid, "thigh.r", new Vector3(0.00391f, 0.02232f, 0.01065f), new Vector3(8.99714f, 95.27232f, 159.1898f), new Vector3(0.015f, 0.015f, 0.015f));
            NewIDRS(DLC1Content.Items.StrengthenBurn, "stomach", new Vector3(-0.00013f, 0.00533f, 0.02006f), new Vector3(28.64187f, 6.69875f, 269.0704f), new Vector3(0.02f, 0.02f, 0.02f));
            NewIDRS(DLC1Content.Items.TreasureCacheVoid, "pelvis", new Vector3(0.01469f, 0.00664f, -0.00222f), new Vector3(4.67354f, 27.11125f, 248.4802f), new Vector3(0.08333f, 0.08333f, 0.08333f));
            NewIDRS(DLC1Content.Items.VoidMegaCrabItem, "pelvis", new Vector3(-0.00007f, 0.00393f, 0.00788f), new Vector3(1f, 1f, 1f), new Vector3(0.01f, 0.01f, 0.01f));
            // Equipment keys go through the same helpers. The EquipmentDef cast routes them to the
            // equipment branch of NewDualIDRS, and the two head rules differ in height and scale
            // (0.017 against 0.0115).
            NewDualIDRS(RoR2Content.Equipment.AffixBlue, "head", new Vector3(-0.00005f, 0.02066f, -0.00302f), new Vector3(306.9373f, 178.3361f, 182.3126f), new Vector3(0.017f, 0.017f, 0.017f), "head", new Vector3(-0.00005f, 0.01657f, -0.00571f), new Vector3(312.399f, 178.5171f, 182.0777f), new Vector3(0.0115f, 0.0115f, 0.0115f));
            // Vector3.one is used for position, angles and scale alike. That places the prefab one
            // unit off each axis of "chest", with a one-degree turn on each axis and no scaling.
            NewIDRS(RoR2Content.Equipment.AffixEcho, "chest", Vector3.one, Vector3.one, Vector3.one);
            NewIDRS(RoR2Content.Equipment.AffixHaunted, "head", new Vector3(9e-05f, 0.01176f, -0.00843f), new Vector3(8.97864f, 359.1842f, 177.5284f), new Vector3(0.0035f, 0.0035f, 0.0035f));
            NewIDRS(RoR2Content.Equipment.AffixLunar, "head", new Vector3(-0.00011f, 0.02861f, 0.00095f), new Vector3(270f, 0f, 0f), new Vector3(0.015f, 0.015f, 0.015f));
            NewIDRS(RoR2Content.Equipment.AffixPoison, "head", new Vector3(-0.00087f, 0.0092f, -0.00785f), new Vector3(353.6017f, 178.9939f, 181.0947f), new Vector3(0.0025f, 0.0025f, 0.0025f));
            // A mirrored pair: the second rule's X position flips sign (0.00423 against -0.00397)
            // and its X scale is -0.005, so the prefab is reflected onto the other side of the
            // head.
            NewDualIDRS(RoR2Content.Equipment.AffixRed, "head", new Vector3(0.00423f, 0.01052f, -0.00552f), new Vector3(334.1141f, 8.93058f, 346.8698f), new Vector3(0.005f, 0.005f, 0.005f), "head", new Vector3(-0.00397f, 0.01052f, -0.00552f), new Vector3(334.1141f, 8.93058f, 346.8698f), new Vector3(-0.005f, 0.005f, 0.005f));
            NewIDRS(RoR2Content.Equipment.AffixWhite, "head", new Vector3(0.00003f, 0.01053f, -0.01102f), new Vector3(3.55158f, 178.9983f, 180.9205f), new Vector3(0.002f, 0.002f, 0.002f));
            NewIDRS(RoR2Content.Equipment.BFG, "chest", new Vector3(0.00649f, -0.0023f, -0.00987f), new Vector3(280.0221f, 157.5f, 182.7466f), new Vector3(0.025f, 0.025f, 0.025f));
            NewIDRS(RoR2Content.Equipment.Blackhole, "slashHitbox", new Vector3(-1.65f, 3.87755f, -1.75587f), new Vector3(1f, 1f, 1f), new Vector3(1f, 1f, 1f));
            NewIDRS(RoR2Content.Equipment.BurnNearby, "thigh.l", new Vector3(-0.00282f, 0.00674f, 0.00472f), new Vector3(353.4293f, 2.32579f, 173.1752f), new Vector3(0.003f, 0.003f, 0.003f));
            NewIDRS(RoR2Content.Equipment.Cleanse, "chest", new Vector3(-0.00011f, -0.01013f, -0.00514f), new Vector3(45.30728f, 179.5623f, 359.4234f), new Vector3(0.01f, 0.01f, 0.01f));
            NewIDRS(RoR2Content.Equipment.CommandMissile, "chest", new Vector3(5e-05f, -0.00965f, -0.01311f), new Vector3(41.53813f, 359.1548f, 180.957f), new Vector3(0.04f, 0.04f, 0.04f));
            NewIDRS(RoR2Content.Equipment.CrippleWard, "head", new Vector3(-0.00041f, -0.00901f, 0.00304f), new Vector3(45.8871f, 181.9606f, 2.18009f), new Vector3(0.05f, 0.05f, 0.05f));
            NewIDRS(RoR2Content.Equipment.CritOnUse, "head", new Vector3(-0.00024f, 0.03448f, -0.00061f), new Vector3(270f, 0f, 0f), new Vector3(0.03f, 0.03f, 0.03f));
            NewIDRS(RoR2Content.Equipment.DeathProjectile, "pelvis", new Vector3(-0.00658f, 0.00332f, -0.01546f), new Vector3(1.41316f, 190.5627f, 188.2623f), new Vector3(0.008f, 0.008f, 0.008f));
            NewIDRS(RoR2Content.Equipment.DroneBackup, "pelvis", new Vector3(-0.00487f, -0.00197f, -0.0078f), new Vector3(1.12333f, 236.4642f, 198.0944f), new Vector3(0.03f, 0.03f, 0.03f));
            NewIDRS(RoR2Content.Equipment.FireBallDash, "thigh.l", new Vector3(-0.00319f, 0.00884f, 0.0061f), new Vector3(56.32127f, 285.8967f, 16.86607f), new Vector3(0.025f, 0.025f, 0.025f));
            NewIDRS(RoR2Content.Equipment.Fruit, "chest", new Vector3(-0.01089f, -0.00322f, -0.00237f), new Vector3(10.98994f, 90.9759f, 339.4302f), new Vector3(0.01f, 0.01f, 0.01f));
            NewIDRS(RoR2Content.Equipment.GainArmor, "calf.l", new Vector3(0.00118f, 0.03682f, 0.01235f), new Vector3(83.81081f, 119.5602f, 116.5474f), new Vector3(0.05f, 0.05f, 0.05f));
            NewIDRS(RoR2Content.Equipment.Gateway, "chest", new Vector3(-0.00032f, -0.01561f, -0.00207f), new Vector3(47.19811f, 350.9625f, 166.7898f), new Vector3(0.02f, 0.02f, 0.02f));
            NewIDRS(RoR2Content.Equipment.GoldGat, "shoulder.r", new Vector3(-0.01472f, 0.03422f, -0.01643f), new Vector3(306.2515f, 65.46219f, 348.8688f), new Vector3(0.01f, 0.01f, 0.01f));
            NewIDRS(RoR2Content.Equipment.Jetpack, "chest", new Vector3(-0.0024f, -0.00243f, -0.00788f), new Vector3(288.6445f, 3.12887f, 358.0176f), new Vector3(0.01f, 0.01f, 0.01f));
            NewIDRS(RoR2Content.Equipment.LifestealOnHit, "head", new Vector3(0.01598f, 0.00961f, -0.00261f), new Vector3(13.04247f, 295.339f, 156.7247f), new Vector3(0.005f, 0.005f, 0.005f));
            NewIDRS(RoR2Content.Equipment.Lightning, "shoulder.r", new Vector3(0.00205f, 0.00201f, -0.01836f), new Vector3(41.20106f, 162.4731f, 324.0436f), new Vector3(0.05f, 0.05f, 0.05f));
            NewIDRS(RoR2Content.Equipment.Meteor, "slashHitbox", new Vector3(-1.20123f, 4.10723f, -3.72299f), new Vector3(1f, 1f, 1f), new Vector3(1f, 1f, 1f));
            NewIDRS(RoR2Content.Equipment.QuestVolatileBattery, "chest", new Vector3(-0.00041f, -0.00772f, -0.01954f), new Vector3(35.17633f, 178.7768f, 180.2778f), new Vector3(0.02f, 0.02f, 0.02f));
            NewIDRS(RoR2Content.Equipment.Recycle, "chest", new Vector3(0.00021f, -0.01402f, -0.00858f), new Vector3(1.78785f, 90.42891f, 285.5176f), new Vector3(0.007f, 0.007f, 0.007f));
            NewIDRS(RoR2Content.Equipment.Scanner, "chest", new Vector3(-0.01211f, 0.00662f, -0.0044f), new Vector3(331.3072f, 206.4501f, 184.4551f), new Vector3(0.02f, 0.02f, 0.02f));
            NewIDRS(RoR2Content.Equipment.TeamWarCry, "thigh.r", new Vector3(0.01305f, 0.00816f, 0.00237f), new Vector3(349.4761f, 76.76767f, 176.9911f), new Vector3(0.005f, 0.005f, 0.005f));
            NewIDRS(RoR2Content.Equipment.Tonic, "thigh.l", new Vector3(-0.00112f, 0.00426f, 0.00565f), new Vector3(356.1888f, 355.3118f, 195.4919f), new Vector3(0.015f, 0.015f, 0.015f));

            // BossHunter and BossHunterConsumed are given identical placement, so switching
            // between these two keys does not move the display.
            NewIDRS(DLC1Content.Equipment.BossHunter, "head", new Vector3(0.00033f, 0.00922f, -0.00832f), new Vector3(298.2697f, 2.11142f, 359.1228f), new Vector3(0.1f, 0.1f, 0.1f));
            NewIDRS(DLC1Content.Equipment.BossHunterConsumed, "head", new Vector3(0.00033f, 0.00922f, -0.00832f), new Vector3(298.2697f, 2.11142f, 359.1228f), new Vector3(0.1f, 0.1f, 0.1f));
            NewIDRS(DLC1Content.Equipment.EliteVoidEquipment, "head", new Vector3(-0.00024f, 0.02382f, 0.00101f), new Vector3(329.4356f, 1.1612f, 0.39201f), new Vector3(0.01f, 0.01f, 0.01f));
            NewIDRS(DLC1Content.Equipment.GummyClone, "chest", new Vector3(-0.00636f, 0.02993f, -0.00828f), new Vector3(23.35853f, 44.57368f, 12.06437f), new Vector3(0.02f, 0.02f, 0.02f));
            NewIDRS(DLC1Content.Equipment.LunarPortalOnUse, "slashHitbox", new Vector3(1.29183f, 3.67344f, -3.30844f), new Vector3(1f, 1f, 1f), new Vector3(1f, 1f, 1f));
            NewIDRS(DLC1Content.Equipment.Molotov, "chest", new Vector3(-0.01926f, -0.01381f, 0.04771f), new Vector3(6.47708f, 94.06916f, 325.0504f), new Vector3(0.015f, 0.015f, 0.015f));
            NewIDRS(DLC1Content.Equipment.MultiShopCard, "pelvis", new Vector3(-0.01662f, -0.0004f, 0.00041f), new Vector3(309.1153f, 250.9525f, 195.7856f), new Vector3(0.05f, 0.05f, 0.05f));
            NewIDRS(DLC1Content.Equipment.VendingMachine, "thigh.r", new Vector3(0.00735f, 0.00198f, 0.0037f), new Vector3(6.91762f, 354.7469f, 230.0843f), new Vector3(0.01f, 0.01f, 0.01f));

            // Copies the list into the array the rule set holds. Groups added to the list after
            // this point would not reach the model unless the array is assigned again.
            itemDisplayRuleSet.keyAssetRuleGroups = itemDisplayRules.ToArray();
            // Runs after the array is assigned, so the rule set's runtime data is generated from
            // the complete set of groups built above.
            itemDisplayRuleSet.GenerateRuntimeValues();
        }



        /// <summary>
        /// Same as NewIDRS, but adds two rules under one key. Both rules get the same prefab and
        /// the same limb flags; only the child name, position, angles and scale differ between
        /// them.
        /// </summary>
        private static void NewDualIDRS(UnityEngine.Object obj, string childName, Vector3 localPos, Vector3 localAngles, Vector3 localScale, string childName2, Vector3 localPos2, Vector3 localAngles2, Vector3 localScale2, RoR2.LimbFlags flags = LimbFlags.None)
        {
            // The key's type picks the branch. Anything that is not an ItemDef, null included,
            // falls to the else branch, where the group's keyAsset becomes a null EquipmentDef.
            ItemDef itemDef = obj as ItemDef;
            EquipmentDef equipmentDef = obj as EquipmentDef;
            if (itemDef != null)
            {
                // Each call adds exactly one group to the shared list, so every key in SetIDRS
                // appears once, whether it has one rule or two.
                itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
                {
                    keyAsset = itemDef,
                    displayRuleGroup = new DisplayRuleGroup
                    {
                        rules = new ItemDisplayRule[]
                        {
                        newDisplayRule(childName, LoadDisplay(itemDef), localPos, localAngles, localScale, flags),
                        newDisplayRule(childName2, LoadDisplay(itemDef), localPos2, localAngles2, localScale2, flags)
                        }
                    }
                });
            }
            else
            {
                // The equipment branch builds the same structure, keyed by the EquipmentDef.
                // LoadDisplay is called with that definition so the lookup uses the equipment
                // entry in the cache.
                itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
                {
                    keyAsset = equipmentDef,
                    displayRuleGroup = new DisplayRuleGroup
                    {
                        rules = new ItemDisplayRule[]
                        {
                        newDisplayRule(childName, LoadDisplay(equipmentDef), localPos, localAngles, localScale, flags),
                        newDisplayRule(childName2, LoadDisplay(equipmentDef), localPos2, localAngles2, localScale2, flags)
                        }
                    }
                });
            }
        }


        /// <summary>
        /// Adds one group with a single rule for the given item or equipment definition to
        /// itemDisplayRules. The list must already exist, which SetIDRS ensures before its first
        /// call.
        /// </summary>
        private static void NewIDRS(UnityEngine.Object obj, string childName, Vector3 localPos, Vector3 localAngles, Vector3 localScale, RoR2.LimbFlags flags = LimbFlags.None)
        {
            ItemDef itemDef = obj as ItemDef;
            EquipmentDef equipmentDef = obj as EquipmentDef;
            // Branches on the cast result, as in NewDualIDRS. A null or unsupported key takes the
            // else branch and still adds a group.
            if (itemDef != null)
            {
                itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
                {
                    keyAsset = itemDef,
                    displayRuleGroup = new DisplayRuleGroup
                    {
                        rules = new ItemDisplayRule[]
                        {
                        newDisplayRule(childName, LoadDisplay(itemDef), localPos, localAngles, localScale, flags)
                        }
                    }
                });
            } else
            {
                // The else branch keys the group by equipmentDef. That value is null whenever obj
                // was not an EquipmentDef.
                itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
                {
                    keyAsset = equipmentDef,
                    displayRuleGroup = new DisplayRuleGroup
                    {
                        rules = new ItemDisplayRule[]
                        {
                        newDisplayRule(childName, LoadDisplay(equipmentDef), localPos, localAngles, localScale, flags)
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Every rule is built as ParentedPrefab, so the follower prefab is spawned under the named
        /// child of the model.
        /// </summary>
        internal static ItemDisplayRule newDisplayRule(string childName, GameObject followerPrefab, Vector3 localPos, Vector3 localAngles, Vector3 localScale, RoR2.LimbFlags flags)
        {
            var idr = new ItemDisplayRule();
            // Parented-prefab rules take their position, angles and scale from the fields set
            // below, relative to the child named by childName.
            idr.ruleType = ItemDisplayRuleType.ParentedPrefab;
            idr.followerPrefab = followerPrefab;
            idr.childName = childName;
            idr.localPos = localPos;
            idr.localAngles = localAngles;
            idr.localScale = localScale;
            // Callers usually pass LimbFlags.None through the helpers' default parameter. Only the
            // Hoof and LunarSun entries pass a different value.
            idr.limbMask = flags;
            return idr;
        }

        /// <summary>
        /// Returns the cached follower prefab for an item or equipment definition, or null. Null
        /// comes back when obj is null, is neither definition type, has no cache entry, or maps to
        /// a prefab that Unity now treats as destroyed.
        /// </summary>
        internal static GameObject LoadDisplay(UnityEngine.Object obj)
        {
            // Guards the casts and the dictionary lookups. A null key passed to ContainsKey would
            // throw, so a null obj returns null straight away.
            if (obj != null)
            {
                RoR2.ItemDef itemDef = obj as RoR2.ItemDef;
                RoR2.EquipmentDef equipmentDef = obj as RoR2.EquipmentDef;
                // Only one of the two casts can succeed, so at most one of the two lookup blocks
                // below runs.
                if (itemDef != null)
                {
                    if (itemDisplayPrefabs.ContainsKey(itemDef))
                    {
                        // Unity truthiness check on the cached prefab. A destroyed prefab is not
                        // returned even though its key is still in the cache.
                        if (itemDisplayPrefabs[itemDef])
                            return itemDisplayPrefabs[itemDef];
                    }
                }
                // Equipment lookup, which is reached with a non-null cast only when obj is an
                // EquipmentDef.
                if (equipmentDef != null)
                {
                    if (itemDisplayPrefabs.ContainsKey(equipmentDef))
                    {
                        if (itemDisplayPrefabs[equipmentDef])
                            return itemDisplayPrefabs[equipmentDef];
                    }
                }
                // This null becomes the rule's followerPrefab. The rule is still added, so the key
                // stays in the rule set even when it has no prefab.
                return null;
            }
            else
                return null;
        }
    }
}
