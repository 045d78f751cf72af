/*
 * Component on the skill projectiles that finds its owner and carries out effects based on that
 * owner. On each physics tick until they are found, it takes the owner body from the
 * ProjectileController and then that body's RahkshiBehaviour. In scepter mode it then sets off a
 * 12-unit blast every half second on the server. When the projectile is disabled, the object's
 * name picks the action. A name containing M2 sets the owner's returned flag, which ends the throw
 * state. A name containing Special runs the big blast, with visuals on every copy and damage only
 * on the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using R2API;
using UnityEngine;
using UnityEngine.Networking;

namespace Rahkshi
{
    class RakshiSpecialProjectileHit : MonoBehaviour
    {
        /// <summary>
        /// Owner body; while it stays null, neither the timed blasts nor the actions on disable
        /// run.
        /// </summary>
        RoR2.CharacterBody body;
        /// <summary>
        /// Taken from the object's name on enable and matched by substring in OnDisable.
        /// </summary>
        public string projectileName = null;

        /// <summary>
        /// Base size of the special's blast box, before the radius bonus from RahkshiBehaviour.
        /// </summary>
        private float hitboxScale = 50;
        private RahkshiBehaviour rahkshi;

        /// <summary>
        /// Loaded synchronously for each component instance.
        /// </summary>
        private GameObject explosionEffect = UnityEngine.AddressableAssets.Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Golem/ExplosionGolem.prefab").WaitForCompletion();

        public bool scepter = false;
        private float stopwatch = 0;
        private void OnEnable()
        {
            projectileName = gameObject.name;
        }
        private void FixedUpdate()
        {
 
            if (body && scepter)
            {
                // The timer advances only once the owner is known, so the first blast comes 0.5
                // seconds after that.
                stopwatch += Time.fixedDeltaTime;
                if (stopwatch >= 0.5f && NetworkServer.active)
                {
                    stopwatch = 0;
                    RoR2.BlastAttack blastAttack = new RoR2.BlastAttack();
                blastAttack.attacker = gameObject;
                blastAttack.inflictor = gameObject;
                blastAttack.teamIndex = RoR2.TeamComponent.GetObjectTeam(gameObject);
                // For example, owner damage 12 gives 30 per blast.
                blastAttack.baseDamage = body.damage * 2.5f;
                blastAttack.baseForce = 90f;
                blastAttack.position = transform.position;
                blastAttack.radius = 12f;
                    blastAttack.Fire();
                    RoR2.EffectData effectData = new RoR2.EffectData { origin = transform.position, scale = 2.5f };
                    RoR2.EffectManager.SpawnEffect(explosionEffect, effectData, true);
                    RoR2.Util.PlaySound("item_use_meteor_impact_04", base.gameObject);
                }
                
            }
           
            if (!body)
            {
                RoR2.Projectile.ProjectileController controller = this.gameObject.GetComponent<RoR2.Projectile.ProjectileController>();
                if (controller)
                {
                    if (controller.Networkowner)
                    {
                        RoR2.CharacterBody ownerBody = controller.Networkowner.GetComponent<RoR2.CharacterBody>();
                        if(ownerBody)
                        {
                            body = ownerBody;
                        }
                    }
                }

                // rahkshi stays null if the owner has no RahkshiBehaviour, and later steps check
                // for that.
                if (body && !rahkshi)
                {
                    rahkshi = body.gameObject.GetComponent<RahkshiBehaviour>();
                }

            }
        }
        private void OnDisable()
        {
            if (body)
            {
                // returned is read and cleared by RahkshiSecondaryThrow, which ends the throw when
                // it sees the flag.
                if (projectileName.Contains("M2") && rahkshi)
                {

                    rahkshi.returned = true;
                }
                if (projectileName.Contains("Special"))
                {
                    float damage = body.damage * 15;
                    float radius = hitboxScale;
                    if(rahkshi)
                    {
                        // For example, specDmgMult 0.1 gives 16.5 times body damage; without a
                        // RahkshiBehaviour the damage stays at 15 times and the radius at 50.
                        damage = body.damage * (15 * (1+rahkshi.specDmgMult));
                        radius = hitboxScale + rahkshi.specBlastRadius;
                    }
                    RoR2.EffectManager.SimpleEffect(Prefabs.specialProjectileImpact, base.gameObject.transform.position, Quaternion.identity, false);
                    AkSoundEngine.PostEvent(Sounds.Play_Rahkshi_Sunder_Fire_2, base.gameObject);
                    // The blast is the server's; clients only show the effect and play the sound.
                    if (!NetworkServer.active)
                    {
                        return;
                    }
                    // A temporary hitbox object, scaled to the radius, placed at the projectile,
                    // spawned to clients and destroyed after one second.
                    GameObject hitBox = new GameObject("Sphere1Hitbox");
                    hitBox.AddComponent<RoR2.DestroyOnTimer>().duration = 1;
                    hitBox.transform.localPosition = base.gameObject.transform.position;
                    hitBox.transform.localRotation = Quaternion.identity;
                    hitBox.transform.localScale = new Vector3(radius, radius, radius);
                    RoR2.HitBoxGroup hgroup = hitBox.AddComponent<RoR2.HitBoxGroup>();
                    RoR2.HitBox box = hitBox.AddComponent<RoR2.HitBox>();
                    hitBox.layer = RoR2.LayerIndex.projectile.intVal;
                    hgroup.hitBoxes = new RoR2.HitBox[]
                    {
                        box
                    };
                    hgroup.groupName = "Sphere1";
                    hitBox.AddComponent<NetworkIdentity>();
                    NetworkServer.Spawn(hitBox);
                    List<RoR2.HurtBox> list = new List<RoR2.HurtBox>();
                    RoR2.OverlapAttack attack = new RoR2.OverlapAttack();

                    attack.procChainMask = default;
                    // A proc coefficient of 0 keeps the blast from setting off proc effects.
                    attack.procCoefficient = 0f;
                    attack.attacker = body.gameObject;
                    attack.inflictor = body.gameObject;
                    attack.teamIndex = body.teamComponent.teamIndex;
                    attack.damage = damage;
                    attack.forceVector = new Vector3(200, 200, 200) * body.attackSpeed;
                    attack.isCrit = body.RollCrit();
                    attack.damageColorIndex = RoR2.DamageColorIndex.Default;
                    attack.damageType = RoR2.DamageType.BypassBlock;
                    // Effectively no cap on how many targets one blast can hit.
                    attack.maximumOverlapTargets = 9999999;
                    attack.hitBoxGroup = hgroup;

                    // Tags the damage with the mod's specExplosionDMG type through DamageAPI.
                    R2API.DamageAPI.AddModdedDamageType(attack, Prefabs.specExplosionDMG);
                    // Fire fills list with the struck hurt boxes and returns whether any were hit.
                    if (attack.Fire(list))
                    {
                        foreach (RoR2.HurtBox hurtBox in list)
                        {
                            if (hurtBox.healthComponent)
                            {
                                if (hurtBox.healthComponent.body && NetworkServer.active)
                                {
                                    // Bosses and elites take an extra hit of 5% of their full
                                    // health, for example 100 for a boss with 2000 health; this
                                    // hit sets no crit or proc values of its own.
                                    if (hurtBox.healthComponent.body.isBoss || hurtBox.healthComponent.body.eliteBuffCount > 0 || hurtBox.healthComponent.body.isElite)
                                    {
                                        hurtBox.healthComponent.TakeDamage(new RoR2.DamageInfo
                                        {
                                            damage = hurtBox.healthComponent.fullHealth * 0.05f,
                                            damageColorIndex = (RoR2.DamageColorIndex)11,
                                            inflictor = gameObject,
                                            attacker = body.gameObject,
                                            force = Vector3.back * 500,
                                            position = hurtBox.healthComponent.body.corePosition
                                        });
                                    }
                                    
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
