/*
 * Builds the visual and gameplay assets for the character in one pass and keeps them in static
 * fields for other code. CreatePrefabs reserves two modded damage types, then clones base-game
 * projectiles, effects and ghosts into new named prefabs. It strips or rescales their child
 * objects, swaps materials and attaches ghosts to projectiles, then registers the results with
 * ContentAddition or Utils.RegisterEffect. It also defines two buffs. Order matters inside the
 * method: the damage type is reserved before the projectiles carry it, and each ghost is built
 * before the projectile that points to it.
 */
using RoR2;
using UnityEngine;
using UnityEngine.Networking;
using R2API;
using UnityEngine.AddressableAssets;
using RoR2.Projectile;

using RoR2.EntityLogic;



namespace Rahkshi
{
    internal class Prefabs
    {
        /// <summary>
        /// These fields are null until CreatePrefabs has run, so any reader must come after that
        /// call.
        /// </summary>
        internal static GameObject specialProjectileScepter;
        internal static GameObject specialProjectile;
        internal static GameObject specialProjectileImpact;
        internal static GameObject specialProjectileGhost;
        internal static GameObject specialAltLaserEffect;

        internal static GameObject M2Effect;

        internal static GameObject M1LSwingEffect;
        internal static GameObject M1RSwingEffect;
        internal static GameObject healEffect;
        internal static GameObject M1ImpactEffect;

        internal static GameObject AltM2Projectile;
        internal static GameObject AltM2ProjectileGhost;




        internal static BuffDef utilityBuff;
        internal static BuffDef specDMGResist;

        /// <summary>
        /// Both special projectiles carry this value through a ModdedDamageTypeHolderComponent, so
        /// damage handlers can tell their hits apart from other damage.
        /// </summary>
        internal static DamageAPI.ModdedDamageType specDMG;
        internal static DamageAPI.ModdedDamageType specExplosionDMG;

        internal static void CreatePrefabs()
        {
            // Reserved before the projectiles below add specDMG to their holder components, which
            // copy whatever value the field has at that moment.
            specDMG = DamageAPI.ReserveDamageType();
            specExplosionDMG = DamageAPI.ReserveDamageType();
            // The final true asks PrefabAPI to register the clone as a network prefab.
            specialProjectileGhost = PrefabAPI.InstantiateClone(LegacyResourcesAPI.Load<GameObject>("prefabs/projectileghosts/captainairstrikealtghost"), "RahkshiSpecialProjectileGhost", true);
            specialProjectileGhost.AddComponent<NetworkIdentity>();
            // Removes the cloned event components so the copy does not run the source's scripted
            // timed events.
            Object.Destroy(specialProjectileGhost.GetComponent<EventFunctions>());
            Object.Destroy(specialProjectileGhost.GetComponent<StartEvent>());
            Object.Destroy(specialProjectileGhost.GetComponent<DelayedEvent>());
            // Strips the indicator and billboard children, leaving the falling-projectile visuals
            // as the ghost's look.
            Object.Destroy(specialProjectileGhost.transform.Find("Indicator").gameObject);
            Object.Destroy(specialProjectileGhost.transform.Find("AreaIndicatorCenter").gameObject);
            Object.Destroy(specialProjectileGhost.transform.Find("Expander").gameObject);
            Object.Destroy(specialProjectileGhost.transform.Find("FrontFacingBillboard").gameObject);
            // Without ObjectTransformCurve, the FallingProjectile child is no longer moved by the
            // curve and stays at its local position under the ghost.
            Object.Destroy(specialProjectileGhost.transform.Find("AirstrikeOrientation").Find("FallingProjectile").gameObject.GetComponent<ObjectTransformCurve>());
            Object.Destroy(specialProjectileGhost.transform.Find("AirstrikeOrientation").Find("FallingProjectile").Find("captain fletchette").gameObject);
            // Forced active so the core visuals appear as soon as the ghost spawns.
            specialProjectileGhost.transform.Find("AirstrikeOrientation").Find("FallingProjectile").gameObject.SetActive(true);
            // Shrinks the core parts, Rings and Soft Glow to 0.3 and both flashes to 0.5, to suit
            // a smaller projectile.
            specialProjectileGhost.transform.Find("AirstrikeOrientation").Find("FallingProjectile").Find("Core").Find("Rings").localScale = new Vector3(0.3f, 0.3f, 0.3f);
            specialProjectileGhost.transform.Find("AirstrikeOrientation").Find("FallingProjectile").Find("Core").Find("BrightFlash").localScale = new Vector3(0.5f, 0.5f, 0.5f);
            specialProjectileGhost.transform.Find("AirstrikeOrientation").Find("FallingProjectile").Find("Core").Find("BrightFlash (1)").localScale = new Vector3(0.5f, 0.5f, 0.5f);
            specialProjectileGhost.transform.Find("AirstrikeOrientation").Find("FallingProjectile").Find("Core").Find("Soft Glow").localScale = new Vector3(0.3f, 0.3f, 0.3f);


            specialProjectile = PrefabAPI.InstantiateClone(LegacyResourcesAPI.Load<GameObject>("prefabs/projectiles/fireball"), "RahkshiSpecialProjectile", true);
            specialProjectile.AddComponent<RakshiSpecialProjectileHit>();
            specialProjectile.AddComponent<DamageAPI.ModdedDamageTypeHolderComponent>().Add(specDMG);
            specialProjectile.GetComponent<ProjectileDamage>().damage = 1f;
            ProjectileController projectileController = specialProjectile.GetComponent<ProjectileController>();
            // Relies on specialProjectileGhost having been finished above.
            projectileController.ghostPrefab = specialProjectileGhost;
            ContentAddition.AddProjectile(specialProjectile);

            // A second, separate clone of the same fireball. It gets a different behaviour
            // component but the same damage type, base damage and ghost, so both versions look
            // alike.
            specialProjectileScepter = PrefabAPI.InstantiateClone(LegacyResourcesAPI.Load<GameObject>("prefabs/projectiles/fireball"), "RahkshiSpecialProjectileScepter", true);
            specialProjectileScepter.AddComponent<RakshiSpecialProjectileScepter>();
            specialProjectileScepter.AddComponent<DamageAPI.ModdedDamageTypeHolderComponent>().Add(specDMG);
            specialProjectileScepter.GetComponent<ProjectileDamage>().damage = 1f;
            specialProjectileScepter.GetComponent<ProjectileController>().ghostPrefab = specialProjectileGhost;
            ContentAddition.AddProjectile(specialProjectileScepter);




            specialProjectileImpact = PrefabAPI.InstantiateClone(LegacyResourcesAPI.Load<GameObject>("prefabs/effects/impacteffects/captainairstrikeimpact1"), "RahkshiSpecialProjectileImpact", true);
            specialProjectileImpact.AddComponent<NetworkIdentity>();
            // With applyScale off, scale passed in effect data is ignored and the fixed 35 local
            // scale set next is always used.
            specialProjectileImpact.GetComponent<EffectComponent>().applyScale = false;
            specialProjectileImpact.transform.localScale = new Vector3(35f, 35f, 35f);
            ContentAddition.AddEffect(specialProjectileImpact);

            utilityBuff = ScriptableObject.CreateInstance<BuffDef>();
            utilityBuff.name = "Reinvigorate";
            utilityBuff.iconSprite = Assets.MainAssetBundle.LoadAsset<Sprite>("Rahkshi_Reinvigorate_Icon");
            utilityBuff.buffColor = Color.white;
            // With canStack false, the buff is held at most once, however often it is applied.
            utilityBuff.canStack = false;
            utilityBuff.isDebuff = false;
            utilityBuff.eliteDef = null;
            ContentAddition.AddBuffDef(utilityBuff);

            specDMGResist = ScriptableObject.CreateInstance<BuffDef>();
            specDMGResist.name = "Resistance";
            specDMGResist.iconSprite = Assets.MainAssetBundle.LoadAsset<Sprite>("Rahkshi_Reinvigorate_Icon");
            specDMGResist.buffColor = Color.blue;
            specDMGResist.canStack = false;
            specDMGResist.isDebuff = false;
            specDMGResist.eliteDef = null;
            // Hidden, so it shows no icon on the HUD.
            specDMGResist.isHidden = true;
            ContentAddition.AddBuffDef(specDMGResist);

            // The Flare and ArcaneFlare children under Start are scaled down to 0.4.
            specialAltLaserEffect = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Titan/LaserTitan.prefab").WaitForCompletion(), "RahkshiSpecialLaserEffect", true);
            specialAltLaserEffect.AddComponent<NetworkIdentity>();
            specialAltLaserEffect.transform.Find("Start").Find("Flare").localScale = new Vector3(0.4f, 0.4f, 0.4f);
            specialAltLaserEffect.transform.Find("Start").Find("ArcaneFlare").localScale = new Vector3(0.4f, 0.4f, 0.4f);

            // The slash effects are loaded straight from the asset bundle, not cloned, and are
            // registered as they are.
            M1LSwingEffect = Assets.MainAssetBundle.LoadAsset<GameObject>("SlashFXL");
            Utils.RegisterEffect(M1LSwingEffect, 1f, true);


            M1RSwingEffect = Assets.MainAssetBundle.LoadAsset<GameObject>("SlashFXR");
            Utils.RegisterEffect(M1RSwingEffect, 1f, true);

            M2Effect = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Loader/LoaderFistLoop.prefab").WaitForCompletion(), "RahkshiM2Effect", true);
            M2Effect.AddComponent<NetworkIdentity>();
            // The destroy timer removes each spawned instance after 0.4 seconds.
            M2Effect.AddComponent<DestroyOnTimer>().duration = 0.4f;
            // Replaces the trail, sparks and ring materials with materials loaded from other
            // base-game assets.
            M2Effect.transform.Find("Spinner").Find("Trail").GetComponent<TrailRenderer>().material = Addressables.LoadAssetAsync<Material>("RoR2/Base/MagmaWorm/matMagmaWormFireballTrail.mat").WaitForCompletion();
            M2Effect.transform.Find("Sparks, Fast").GetComponent<ParticleSystemRenderer>().material = Addressables.LoadAssetAsync<Material>("RoR2/DLC1/Railgunner/matRailgunImpactSpikes.mat").WaitForCompletion();
            M2Effect.transform.Find("Ring Billboards").GetComponent<ParticleSystemRenderer>().material = Addressables.LoadAssetAsync<Material>("RoR2/Base/Common/VFX/matGenericSwingTrail.mat").WaitForCompletion();

            M2Effect.transform.Find("Ring Billboards").localScale = new Vector3(0.1f, 0.2f, 0.1f);

            // Removes the dust, lightning, swing trail and billboard children, leaving the
            // spinner, sparks and rings.
            Object.Destroy(M2Effect.transform.Find("Dust").gameObject);
            Object.Destroy(M2Effect.transform.Find("LoaderLightning").gameObject);
            Object.Destroy(M2Effect.transform.Find("SwingTrail").gameObject);
            Object.Destroy(M2Effect.transform.Find("OmniBillboard").gameObject);
            M2Effect.transform.Find("Spinner").localScale = Vector3.one * 0.1f;
            M2Effect.transform.Find("Spinner").Find("Trail").localScale = Vector3.one * 0.1f;


            healEffect = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Medkit/MedkitHealEffect.prefab").WaitForCompletion(), "RahkshiHealEffect", true);
            Object.Destroy(healEffect.GetComponent<AkGameObj>());
            // MainModule is a struct, but Unity applies its setters straight to the particle
            // system, so changes made through this local copy take effect.
            ParticleSystem.MainModule spinner = healEffect.transform.Find("Spinner").GetComponent<ParticleSystem>().main;
            // Raises the particle cap to 1000 and turns on looping for both the Spinner and
            // Crosses systems, then doubles their scale.
            spinner.maxParticles = 1000;
            spinner.loop = true;
            ParticleSystem.MainModule crosses = healEffect.transform.Find("Crosses").GetComponent<ParticleSystem>().main;
            crosses.maxParticles = 1000;
            crosses.loop = true;
            healEffect.transform.Find("Spinner").localScale = Vector3.one * 2;
            healEffect.transform.Find("Crosses").localScale = Vector3.one * 2;
            Utils.RegisterEffect(healEffect, 2.5f, true);



            M1ImpactEffect = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Common/VFX/OmniImpactVFXLarge.prefab").WaitForCompletion(), "RahkshiM1ImpactEffect", true);
            // Passes a sound event name and other settings to Utils.RegisterEffect. Unlike the
            // swing effects, the third argument is false here.
            Utils.RegisterEffect(M1ImpactEffect, 1.0f, false, "Play_merc_shift_slice", true, 1f, 1f, 1f, 1f, true);



            AltM2ProjectileGhost = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Saw/SawmerangGhost.prefab").WaitForCompletion(), "RahkshiAltM2ProjectileGhost", true);
            AltM2ProjectileGhost.AddComponent<NetworkIdentity>();
            Transform mesh = AltM2ProjectileGhost.transform.Find("Mesh");
            mesh.localScale = Vector3.one * 0.15f;

            // The saw mesh is hidden, and the bundle's "weapon" model is instantiated as a child
            // of Mesh, so it takes on that 0.15 scale and replaces the saw as the visual.
            mesh.GetComponent<MeshRenderer>().enabled = false;
            Object.Instantiate<GameObject>(Assets.MainAssetBundle.LoadAsset<GameObject>("weapon"), mesh);


            AltM2Projectile = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Saw/Sawmerang.prefab").WaitForCompletion(), "RahkshiAltM2Projectile", true);
            AltM2Projectile.AddComponent<RakshiSpecialProjectileHit>();
            AltM2Projectile.GetComponent<ProjectileController>().ghostPrefab = AltM2ProjectileGhost;
            // A damage coefficient of 0 makes the dot zone's repeated ticks deal no damage.
            AltM2Projectile.GetComponent<ProjectileDotZone>().damageCoefficient = 0;
            // Destroys the prefab's BoxCollider component.
            Object.Destroy(AltM2Projectile.GetComponent<BoxCollider>());
            ContentAddition.AddProjectile(AltM2Projectile);


        }
    }
}
