// Stand-in for the game's attacks, projectiles, effects, rolls and the sound engine. Attacks find
// hurtboxes by position (no physics); sounds are recorded per game object, never played.
using System;
using System.Collections.Generic;
using System.Linq;
using RoR2.Projectile;
using UnityEngine;

namespace RoR2
{
    internal static class Hits
    {
        // Builds the damage for one target and deals it; modded damage types come along.
        internal static void Deal(object source, HurtBox target, GameObject attacker, GameObject inflictor, float damage, bool crit, Vector3 force, DamageType damageType, ProcChainMask procChainMask, GameObject hitEffectPrefab)
        {
            DamageInfo info = new DamageInfo
            {
                attacker = attacker,
                inflictor = inflictor,
                damage = damage,
                crit = crit,
                force = force,
                position = target.transform.position,
                damageType = damageType,
                procChainMask = procChainMask
            };
            R2API.DamageAPI.CarryOver(source, info);
            target.healthComponent.TakeDamage(info);
            if (hitEffectPrefab)
            {
                EffectManager.SimpleEffect(hitEffectPrefab, info.position, Quaternion.identity, true);
            }
        }

        internal static float DistanceToSegment(Vector3 p, Vector3 a, Vector3 b)
        {
            Vector3 ab = b - a;
            float t = ab.sqrMagnitude > 0 ? Math.Max(0f, Math.Min(1f, Vector3.Dot(p - a, ab) / ab.sqrMagnitude)) : 0f;
            return Vector3.Distance(p, a + ab * t);
        }
    }

    // Hits the hurtboxes inside its group's hitboxes, each target once per attack.
    public class OverlapAttack
    {
        public GameObject attacker;
        public GameObject inflictor;
        public TeamIndex teamIndex = TeamIndex.None;
        public float damage;
        public Vector3 forceVector;
        public bool isCrit;
        public DamageColorIndex damageColorIndex;
        public DamageType damageType;
        public ProcChainMask procChainMask;
        public float procCoefficient = 1f;
        public int maximumOverlapTargets = 100;
        public HitBoxGroup hitBoxGroup;
        public GameObject hitEffectPrefab;
        private readonly HashSet<HealthComponent> ignored = new HashSet<HealthComponent>();

        /// <summary>
        /// Targets are picked by measuring each hurtbox's distance to the hitboxes, not by a
        /// physics overlap as in the game. procCoefficient and damageColorIndex never reach the
        /// damage dealt.
        /// </summary>
        public bool Fire(List<HurtBox> hitResults = null)
        {
            if (!this.hitBoxGroup)
            {
                return false;
            }
            List<HurtBox> hits = HurtBox.Targets(this.teamIndex, this.attacker)
                .Where(h => !this.ignored.Contains(h.healthComponent) && this.hitBoxGroup.hitBoxes.Any(b => b && b.Contains(h.transform.position, h.radius)))
                .Take(this.maximumOverlapTargets).ToList();
            foreach (HurtBox h in hits)
            {
                this.ignored.Add(h.healthComponent);
                hitResults?.Add(h);
                Hits.Deal(this, h, this.attacker, this.inflictor, this.damage, this.isCrit, this.forceVector, this.damageType, this.procChainMask, this.hitEffectPrefab);
            }
            return hits.Count > 0;
        }
    }

    // Hits the hurtboxes within its radius of the ray, up to its range.
    public class BulletAttack
    {
        public enum FalloffModel { None, DefaultBullet }

        public FalloffModel falloffModel;
        public LayerMask stopperMask;
        public GameObject owner;
        public GameObject weapon;
        public Vector3 origin;
        public Vector3 aimVector;
        public float minSpread, maxSpread;
        public uint bulletCount = 1;
        public float damage;
        public float force;
        public GameObject tracerEffectPrefab;
        public string muzzleName;
        public GameObject hitEffectPrefab;
        public bool isCrit;
        public float radius;
        public bool smartCollision;
        public DamageType damageType;
        public float maxDistance = 200f;

        /// <summary>
        /// bulletCount, minSpread, maxSpread, falloffModel, stopperMask and tracerEffectPrefab are
        /// ignored. One straight line hits every target along it at full damage. In the game,
        /// bulletCount bullets are spread between the two spreads, DefaultBullet falloff lowers
        /// damage with distance, and each bullet stops at its first blocking hit.
        /// </summary>
        public void Fire()
        {
            Vector3 end = this.origin + this.aimVector.normalized * this.maxDistance;
            foreach (HurtBox h in HurtBox.Targets(TeamComponent.GetObjectTeam(this.owner), this.owner)
                .Where(h => Hits.DistanceToSegment(h.transform.position, this.origin, end) <= this.radius + h.radius))
            {
                Hits.Deal(this, h, this.owner, this.weapon, this.damage, this.isCrit, this.aimVector.normalized * this.force, this.damageType, default(ProcChainMask), this.hitEffectPrefab);
            }
        }
    }

    // Hits the hurtboxes within its radius of a point.
    public class BlastAttack
    {
        public GameObject attacker;
        public GameObject inflictor;
        public TeamIndex teamIndex = TeamIndex.None;
        public float baseDamage;
        public float baseForce;
        public Vector3 position;
        public float radius;
        public bool crit;
        public DamageType damageType;

        public void Fire()
        {
            foreach (HurtBox h in HurtBox.Targets(this.teamIndex, this.attacker).Where(h => Vector3.Distance(h.transform.position, this.position) <= this.radius + h.radius))
            {
                Hits.Deal(this, h, this.attacker, this.inflictor, this.baseDamage, this.crit, (h.transform.position - this.position).normalized * this.baseForce, this.damageType, default(ProcChainMask), null);
            }
        }
    }

    public class EffectData
    {
        public Vector3 origin;
        public Quaternion rotation = Quaternion.identity;
        public float scale = 1f;
    }

    public enum EffectIndex { Invalid = -1 }

    // Plays its sound when it starts.
    public class EffectComponent : MonoBehaviour
    {
        public EffectIndex effectIndex = EffectIndex.Invalid;
        public bool applyScale;
        public bool parentToReferencedTransform;
        public bool positionAtReferencedTransform;
        public string soundName;

        private void Start()
        {
            if (!string.IsNullOrEmpty(this.soundName))
            {
                Util.PlaySound(this.soundName, this.gameObject);
            }
        }
    }

    public static class EffectManager
    {
        // Spawns the effect on the named child of the object's model, following it.
        public static void SimpleMuzzleFlash(GameObject effectPrefab, GameObject obj, string muzzleName, bool transmit)
        {
            ModelLocator locator = obj ? obj.GetComponent<ModelLocator>() : null;
            ChildLocator children = locator && locator.modelTransform ? locator.modelTransform.GetComponent<ChildLocator>() : null;
            Transform muzzle = children ? children.FindChild(muzzleName) : null;
            if (effectPrefab && muzzle)
            {
                UnityEngine.Object.Instantiate(effectPrefab, muzzle);
            }
        }

        public static void SimpleEffect(GameObject effectPrefab, Vector3 position, Quaternion rotation, bool transmit)
        {
            SpawnEffect(effectPrefab, new EffectData { origin = position, rotation = rotation }, transmit);
        }

        /// <summary>
        /// The transmit flag and effectData.scale are ignored, unlike the game, which sends the
        /// effect to clients when transmit is set and applies the scale to effects that use it.
        /// </summary>
        public static void SpawnEffect(GameObject effectPrefab, EffectData effectData, bool transmit)
        {
            if (effectPrefab)
            {
                UnityEngine.Object.Instantiate(effectPrefab, effectData.origin, effectData.rotation);
            }
        }
    }

    public static class Util
    {
        // The one random source of rolls; seeded by the play entry point.
        public static System.Random rng = new System.Random(0);

        public static uint PlaySound(string soundString, GameObject gameObject)
        {
            return AkSoundEngine.PostEvent(soundString, gameObject);
        }

        /// <summary>
        /// attackSpeedStat is ignored. The game sets the sound engine's attack speed parameter from
        /// it before posting the event.
        /// </summary>
        public static uint PlayAttackSpeedSound(string soundString, GameObject gameObject, float attackSpeedStat)
        {
            return PlaySound(soundString, gameObject);
        }

        /// <summary>
        /// effectOriginMaster is ignored, so luck never changes a roll. The game rerolls for a
        /// master's luck, keeping the best result when luck is positive and the worst when it is
        /// negative.
        /// </summary>
        public static bool CheckRoll(float percentChance, CharacterMaster effectOriginMaster = null)
        {
            return percentChance > 0 && rng.NextDouble() * 100.0 < percentChance;
        }

        /// <summary>
        /// A zero vector is passed straight to LookRotation here. The game checks for it and
        /// returns the identity rotation instead.
        /// </summary>
        public static Quaternion QuaternionSafeLookRotation(Vector3 forward)
        {
            return Quaternion.LookRotation(forward);
        }
    }
}

// The sound engine: events are recorded on the object they are posted on.
public static class AkSoundEngine
{
    private static uint lastPlayingId;
    private static readonly Dictionary<GameObject, List<string>> posted = new Dictionary<GameObject, List<string>>();

    /// <summary>
    /// Nothing is played. The returned id only counts posts, so it is not 0 the way Wwise reports
    /// an event that failed to post.
    /// </summary>
    public static uint PostEvent(string eventName, GameObject gameObject)
    {
        lock (posted)
        {
            if (!posted.TryGetValue(gameObject, out List<string> list))
            {
                posted[gameObject] = list = new List<string>();
            }
            list.Add(eventName);
            return ++lastPlayingId;
        }
    }

    public static uint PostEvent(uint eventId, GameObject gameObject)
    {
        return PostEvent(eventId.ToString(), gameObject);
    }

    /// <summary>
    /// Does nothing, unlike Wwise, where this stops the sound playing under that id.
    /// </summary>
    public static void StopPlayingID(uint playingId)
    {
    }

    // The events posted on an object, by name, or by id for those posted by id.
    public static List<string> Posted(GameObject gameObject)
    {
        lock (posted)
        {
            return posted.TryGetValue(gameObject, out List<string> list) ? list.ToList() : new List<string>();
        }
    }
}

public class AkGameObj : MonoBehaviour { }

namespace RoR2.Projectile
{
    public struct FireProjectileInfo
    {
        public GameObject projectilePrefab;
        public Vector3 position;
        public Quaternion rotation;
        public GameObject owner;
        public GameObject target;
        public bool useSpeedOverride;
        public bool useFuseOverride;
        public float damage;
        public float force;
        public bool crit;
        public DamageColorIndex damageColorIndex;
        public DamageType? damageTypeOverride;
        public ProcChainMask procChainMask;
    }

    public class ProjectileManager
    {
        public static readonly ProjectileManager instance = new ProjectileManager();

        /// <summary>
        /// target, useSpeedOverride and useFuseOverride are ignored. The game hands them on to the
        /// projectile's components.
        /// </summary>
        public void FireProjectile(FireProjectileInfo info)
        {
            GameObject projectile = UnityEngine.Object.Instantiate(info.projectilePrefab, info.position, info.rotation);
            ProjectileController controller = projectile.GetComponent<ProjectileController>();
            controller.owner = info.owner;
            controller.teamIndex = TeamComponent.GetObjectTeam(info.owner);
            controller.procChainMask = info.procChainMask;
            ProjectileDamage damage = projectile.GetComponent<ProjectileDamage>();
            if (damage)
            {
                damage.damage = info.damage;
                damage.force = info.force;
                damage.crit = info.crit;
                damage.damageColorIndex = info.damageColorIndex;
                if (info.damageTypeOverride.HasValue)
                {
                    damage.damageType = info.damageTypeOverride.Value;
                }
            }
        }
    }

    public class ProjectileDamage : MonoBehaviour
    {
        public float damage;
        public float force;
        public bool crit;
        public DamageColorIndex damageColorIndex;
        public DamageType damageType;
    }

    // Tests the whole segment moved in a step against hurtboxes; the first enemy hit takes the
    // projectile's damage, and the projectile is destroyed unless it passes through.
    public class ProjectileController : MonoBehaviour
    {
        public GameObject ghostPrefab;
        public GameObject owner;
        public ProcChainMask procChainMask;
        public float radius = 1f;
        public bool passThrough;
        internal TeamIndex teamIndex = TeamIndex.None;
        private Vector3 lastPosition;
        private readonly HashSet<HealthComponent> hit = new HashSet<HealthComponent>();
        public GameObject ghost;

        public GameObject Networkowner { get { return this.owner; } }

        private void Start()
        {
            this.lastPosition = this.transform.position;
            if (this.ghostPrefab)
            {
                this.ghost = UnityEngine.Object.Instantiate(this.ghostPrefab, this.transform);
            }
        }

        private void FixedUpdate()
        {
            Vector3 now = this.transform.position;
            HurtBox target = HurtBox.Targets(this.teamIndex, this.owner)
                .Where(h => !this.hit.Contains(h.healthComponent) && Hits.DistanceToSegment(h.transform.position, this.lastPosition, now) <= this.radius + h.radius)
                .OrderBy(h => Vector3.Distance(h.transform.position, this.lastPosition)).FirstOrDefault();
            this.lastPosition = now;
            if (!target)
            {
                return;
            }
            this.hit.Add(target.healthComponent);
            ProjectileDamage damage = this.GetComponent<ProjectileDamage>();
            Hits.Deal(this.gameObject, target, this.owner, this.gameObject, damage ? damage.damage : 0f, damage && damage.crit, this.transform.forward * (damage ? damage.force : 0f), damage ? damage.damageType : DamageType.Generic, this.procChainMask, null);
            if (!this.passThrough)
            {
                this.transform.position = target.transform.position;
                Destroy(this.gameObject);
            }
        }
    }

    // Flies forward at its speed until its lifetime is over.
    public class ProjectileSimple : MonoBehaviour
    {
        public float desiredForwardSpeed = 40f;
        public float lifetime = 5f;
        private float age;

        private void FixedUpdate()
        {
            this.transform.position += this.transform.forward * this.desiredForwardSpeed * Time.fixedDeltaTime;
            this.age += Time.fixedDeltaTime;
            if (this.age >= this.lifetime)
            {
                Destroy(this.gameObject);
            }
        }
    }

    // Flies out for charge times distanceMultiplier seconds, turns over transitionDuration, then
    // flies back to its owner and is destroyed there.
    public class BoomerangProjectile : MonoBehaviour
    {
        public enum BoomerangState { FlyOut, Transition, FlyBack }

        public float travelSpeed = 40f;
        public float transitionDuration = 1f;
        public float charge = 1f;
        public float distanceMultiplier = 0.5f;
        public BoomerangState boomerangState;
        private float stopwatch;

        private void FixedUpdate()
        {
            On.RoR2.Projectile.BoomerangProjectile.RunFixedUpdate(this, Move);
        }

        private static void Move(BoomerangProjectile self)
        {
            self.stopwatch += Time.fixedDeltaTime;
            Transform t = self.transform;
            GameObject owner = self.GetComponent<ProjectileController>().owner;
            switch (self.boomerangState)
            {
                case BoomerangState.FlyOut:
                    t.position += t.forward * self.travelSpeed * Time.fixedDeltaTime;
                    if (self.stopwatch >= self.charge * self.distanceMultiplier)
                    {
                        self.boomerangState = BoomerangState.Transition;
                        self.stopwatch = 0f;
                    }
                    break;
                case BoomerangState.Transition:
                    // Slows from full speed out to full speed back.
                    float f = 1f - 2f * Math.Min(1f, self.stopwatch / Math.Max(self.transitionDuration, 1e-3f));
                    t.position += t.forward * self.travelSpeed * f * Time.fixedDeltaTime;
                    if (self.stopwatch >= self.transitionDuration)
                    {
                        self.boomerangState = BoomerangState.FlyBack;
                    }
                    break;
                case BoomerangState.FlyBack:
                    if (!owner)
                    {
                        Destroy(self.gameObject);
                        return;
                    }
                    Vector3 home = owner.transform.position;
                    t.position = Vector3.MoveTowards(t.position, home, self.travelSpeed * Time.fixedDeltaTime);
                    if (Vector3.Distance(t.position, home) < 1e-3f)
                    {
                        Destroy(self.gameObject);
                    }
                    break;
            }
        }
    }

    public class ProjectileDotZone : MonoBehaviour
    {
        public float damageCoefficient = 1f;
    }
}
