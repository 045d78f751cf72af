// Stand-in for the game's bodies: stats, buffs, health, shield, regen, damage, death, damage over
// time and stun. Stats come from base and level values plus R2API's stat hook.
using System;
using System.Collections.Generic;
using System.Linq;
using EntityStates;
using UnityEngine;

namespace RoR2
{
    public enum TeamIndex { None = -1, Neutral, Player, Monster }
    public enum BuffIndex { None = -1 }
    public enum BodyIndex { None = -1 }
    public enum HullClassification { Human }
    public enum DamageColorIndex { Default }
    public enum ProcType { BoostHeal }

    [Flags]
    public enum DamageType : uint
    {
        Generic = 0,
        NonLethal = 1 << 0,
        BypassBlock = 1 << 1,
        BleedOnHit = 1 << 2,
        ClayGoo = 1 << 3,
        Stun1s = 1 << 4,
        BeetleJuice = 1 << 5,
        DoT = 1 << 6,
    }

    public struct ProcChainMask
    {
        private uint mask;
        public void AddProc(ProcType proc) { this.mask |= 1u << (int)proc; }
    }

    public class DamageInfo
    {
        public float damage;
        public bool crit;
        public GameObject attacker;
        public GameObject inflictor;
        public Vector3 position;
        public Vector3 force;
        public DamageType damageType;
        public DamageColorIndex damageColorIndex;
        public ProcChainMask procChainMask;
    }

    public class DamageReport
    {
        public DamageInfo damageInfo;
        public CharacterBody victimBody;
    }

    public static class GlobalEventManager
    {
        public static event Action<DamageReport> onCharacterDeathGlobal;

        internal static void CharacterDied(DamageReport report)
        {
            onCharacterDeathGlobal?.Invoke(report);
        }
    }

    public class EliteDef : ScriptableObject { }

    public class BuffDef : ScriptableObject
    {
        public BuffIndex buffIndex = BuffIndex.None;
        public Sprite iconSprite;
        public Color buffColor;
        public bool canStack;
        public bool isDebuff;
        public bool isHidden;
        public EliteDef eliteDef;
    }

    public class TeamComponent : MonoBehaviour
    {
        public TeamIndex teamIndex = TeamIndex.None;
        public bool hideAllyCardDisplay;

        // A body's team, or the team of the owner a projectile was fired by.
        public static TeamIndex GetObjectTeam(GameObject gameObject)
        {
            if (!gameObject)
            {
                return TeamIndex.None;
            }
            TeamComponent team = gameObject.GetComponent<TeamComponent>();
            if (team)
            {
                return team.teamIndex;
            }
            Projectile.ProjectileController controller = gameObject.GetComponent<Projectile.ProjectileController>();
            return controller ? controller.teamIndex : TeamIndex.None;
        }
    }

    public class CharacterBody : MonoBehaviour
    {
        [Flags]
        public enum BodyFlags { None = 0, ImmuneToExecutes = 1 }

        public string baseNameToken;
        public string subtitleNameToken;
        public BodyFlags bodyFlags;
        public BodyIndex bodyIndex = BodyIndex.None;
        public bool rootMotionInMainState;
        public float mainRootSpeed;
        public float baseMaxHealth, levelMaxHealth, baseRegen, levelRegen, baseMaxShield, levelMaxShield;
        public float baseMoveSpeed, levelMoveSpeed, baseAcceleration, baseJumpPower, levelJumpPower;
        public float baseDamage, levelDamage, baseAttackSpeed = 1f, levelAttackSpeed, baseCrit, levelCrit;
        public float baseArmor, levelArmor;
        public int baseJumpCount;
        public float sprintingSpeedMultiplier;
        public bool wasLucky;
        public GameObject _defaultCrosshairPrefab;
        public bool hideCrosshair;
        public Transform aimOriginTransform;
        public HullClassification hullClassification;
        public Texture portraitIcon;
        public bool isChampion;
        public GameObject currentVehicle;
        public GameObject preferredPodPrefab;
        public Color bodyColor;
        public float level = 1f;
        public CharacterMaster master;
        public bool isSprinting;

        public float maxHealth { get; private set; }
        public float maxShield { get; private set; }
        public float regen { get; private set; }
        public float armor { get; private set; }
        public float damage { get; private set; }
        public float attackSpeed { get; private set; }
        public float crit { get; private set; }
        public float moveSpeed { get; private set; }

        // What R2API's stat hook added in the last pass.
        internal R2API.RecalculateStatsAPI.StatHookEventArgs statAdditions = new R2API.RecalculateStatsAPI.StatHookEventArgs();
        private List<(BuffIndex buff, float time)> timedBuffs = new List<(BuffIndex, float)>();
        private float aimTimer;
        private Vector3 lastPosition;

        public HealthComponent healthComponent { get { return this.GetComponent<HealthComponent>(); } }
        public TeamComponent teamComponent { get { return this.GetComponent<TeamComponent>(); } }
        public Rigidbody rigidbody { get { return this.GetComponent<Rigidbody>(); } }
        public InputBankTest inputBank { get { return this.GetComponent<InputBankTest>(); } }
        public SkillLocator skillLocator { get { return this.GetComponent<SkillLocator>(); } }
        public ModelLocator modelLocator { get { return this.GetComponent<ModelLocator>(); } }
        public CharacterMotor characterMotor { get { return this.GetComponent<CharacterMotor>(); } }
        public Vector3 corePosition { get { return this.transform.position; } }
        public bool isBoss { get { return this.master && this.master.isBoss; } }
        public int eliteBuffCount { get { return this.timedBuffs.Select(b => b.buff).Distinct().Count(b => BuffCatalog.GetBuffDef(b) && BuffCatalog.GetBuffDef(b).eliteDef); } }
        public bool isElite { get { return this.eliteBuffCount > 0; } }

        private void Awake()
        {
            HealthComponent hc = this.healthComponent;
            if (hc)
            {
                hc.body = this;
            }
            this.RecalculateStats();
            this.lastPosition = this.transform.position;
        }

        // A new body starts full.
        private void Start()
        {
            this.RecalculateStats();
            HealthComponent hc = this.healthComponent;
            if (hc)
            {
                hc.health = this.maxHealth;
                hc.shield = this.maxShield;
            }
        }

        private void FixedUpdate()
        {
            this.aimTimer -= Time.fixedDeltaTime;
            for (int i = this.timedBuffs.Count - 1; i >= 0; i--)
            {
                float left = this.timedBuffs[i].time - Time.fixedDeltaTime;
                this.timedBuffs[i] = (this.timedBuffs[i].buff, left);
                if (left <= 0)
                {
                    this.timedBuffs.RemoveAt(i);
                }
            }
            this.RecalculateStats();
            this.lastPosition = this.transform.position;
        }

        // One pass: the stat hook first, so it reads the previous pass's values.
        public void RecalculateStats()
        {
            // Of the stat hook's additions, only health, shield, regen and armor are applied.
            // Damage, attack speed, crit and move speed come from base and level values alone. In
            // the game with R2API, the hook's additions and multipliers change those too, and
            // items and buffs add their own.
            this.statAdditions = R2API.RecalculateStatsAPI.Run(this);
            float levels = this.level - 1f;
            this.maxHealth = this.baseMaxHealth + this.levelMaxHealth * levels + this.statAdditions.baseHealthAdd;
            this.maxShield = this.baseMaxShield + this.levelMaxShield * levels + this.statAdditions.baseShieldAdd;
            this.regen = this.baseRegen + this.levelRegen * levels + this.statAdditions.baseRegenAdd;
            this.armor = this.baseArmor + this.levelArmor * levels + this.statAdditions.armorAdd;
            this.damage = this.baseDamage + this.levelDamage * levels;
            this.attackSpeed = this.baseAttackSpeed + this.levelAttackSpeed * levels;
            this.crit = this.baseCrit + this.levelCrit * levels;
            this.moveSpeed = this.baseMoveSpeed + this.levelMoveSpeed * levels;
            HealthComponent hc = this.healthComponent;
            if (hc)
            {
                hc.health = Math.Min(hc.health, this.maxHealth);
                hc.shield = Math.Min(hc.shield, this.maxShield);
            }
        }

        public bool HasBuff(BuffDef buffDef)
        {
            return buffDef && this.HasBuff(buffDef.buffIndex);
        }

        public bool HasBuff(BuffIndex buffIndex)
        {
            return this.timedBuffs.Any(b => b.buff == buffIndex && buffIndex != BuffIndex.None);
        }

        // The time left on a buff, 0 if it is not held.
        public float GetBuffTime(BuffDef buffDef)
        {
            return this.timedBuffs.Where(b => b.buff == buffDef.buffIndex).Select(b => b.time).DefaultIfEmpty(0).Max();
        }

        public BuffDef[] activeBuffs { get { return this.timedBuffs.Select(b => BuffCatalog.GetBuffDef(b.buff)).Distinct().ToArray(); } }

        // A buff that cannot stack is refreshed to the longer time instead.
        public void AddTimedBuffAuthority(BuffIndex buffIndex, float duration)
        {
            BuffDef def = BuffCatalog.GetBuffDef(buffIndex);
            int held = this.timedBuffs.FindIndex(b => b.buff == buffIndex);
            if (held >= 0 && def && !def.canStack)
            {
                this.timedBuffs[held] = (buffIndex, Math.Max(duration, this.timedBuffs[held].time));
                return;
            }
            this.timedBuffs.Add((buffIndex, duration));
            this.RecalculateStats();
        }

        public void SetAimTimer(float duration)
        {
            this.aimTimer = duration;
        }

        public bool GetNotMoving()
        {
            return (this.transform.position - this.lastPosition).sqrMagnitude < 1e-6f;
        }

        public bool RollCrit()
        {
            return Util.CheckRoll(this.crit, this.master);
        }
    }

    public class HealthComponent : MonoBehaviour
    {
        public float health;
        public float shield;
        public float barrier;
        public float magnetiCharge;
        public CharacterBody body;
        public bool dontShowHealthbar;
        public float globalDeathEventChanceCoefficient = 1f;
        public const float shieldRechargeDelay = 7f;

        private float timeSinceLastHit = float.PositiveInfinity;
        private volatile bool shieldRegenForced;

        public float fullHealth { get { return this.body ? this.body.maxHealth : 0f; } }
        public float fullShield { get { return this.body ? this.body.maxShield : 0f; } }
        public bool alive { get { return this.health > 0; } }

        private void FixedUpdate()
        {
            if (!this.alive || !this.body)
            {
                return;
            }
            this.timeSinceLastHit += Time.fixedDeltaTime;
            this.Heal(this.body.regen * Time.fixedDeltaTime, default(ProcChainMask), false);
            // Shield comes back over two seconds, once no hit has landed for the delay or regen is
            // forced.
            if (this.shield < this.fullShield && (this.shieldRegenForced || this.timeSinceLastHit >= shieldRechargeDelay))
            {
                this.RechargeShield(this.fullShield * 0.5f * Time.fixedDeltaTime);
            }
            if (this.shield >= this.fullShield)
            {
                this.shieldRegenForced = false;
            }
        }

        public void ForceShieldRegen()
        {
            this.shieldRegenForced = true;
        }

        public void RechargeShield(float value)
        {
            this.shield = Math.Min(this.fullShield, this.shield + value);
        }

        public void TakeDamage(DamageInfo damageInfo)
        {
            On.RoR2.HealthComponent.RunTakeDamage(this, damageInfo, TakeDamageOrig);
        }

        public float Heal(float amount, ProcChainMask procChainMask, bool nonRegen = true)
        {
            return On.RoR2.HealthComponent.RunHeal(this, amount, procChainMask, nonRegen, HealOrig);
        }

        private static float HealOrig(HealthComponent self, float amount, ProcChainMask procChainMask, bool nonRegen)
        {
            if (!self.alive)
            {
                return 0f;
            }
            float before = self.health;
            self.health = Math.Min(self.fullHealth, self.health + amount);
            return self.health - before;
        }

        // Works on its own copy of the amount: crits double it, armor reduces it, shield takes it
        // before health.
        private static void TakeDamageOrig(HealthComponent self, DamageInfo damageInfo)
        {
            if (!self.alive)
            {
                return;
            }
            float amount = damageInfo.damage;
            // A crit always doubles the damage here. The game multiplies by the attacker's crit
            // multiplier, which items can raise above 2.
            if (damageInfo.crit)
            {
                amount *= 2f;
            }
            float armor = self.body ? self.body.armor : 0f;
            amount *= armor >= 0 ? 100f / (100f + armor) : 2f - 100f / (100f - armor);
            self.timeSinceLastHit = 0f;
            self.shieldRegenForced = false;
            float toShield = Math.Min(self.shield, amount);
            self.shield -= toShield;
            self.health -= amount - toShield;
            if ((damageInfo.damageType & DamageType.NonLethal) != 0 && self.health < 1f)
            {
                self.health = 1f;
            }
            if (self.health <= 0f)
            {
                self.health = 0f;
                self.Die(damageInfo);
            }
        }

        private void Die(DamageInfo damageInfo)
        {
            GlobalEventManager.CharacterDied(new DamageReport
            {
                damageInfo = damageInfo,
                victimBody = this.body
            });
            CharacterDeathBehavior death = this.GetComponent<CharacterDeathBehavior>();
            if (death && death.deathStateMachine)
            {
                death.deathStateMachine.SetState(EntityStateCatalog.InstantiateState(death.deathState));
            }
            Destroy(this.gameObject);
        }

        // Moves the body by the force over its mass.
        public void TakeDamageForce(DamageInfo damageInfo, bool alwaysApply = false, bool disableAirControlUntilCollision = false)
        {
            Rigidbody rb = this.GetComponent<Rigidbody>();
            float mass = rb ? Math.Max(rb.mass, 1f) : 1f;
            this.transform.position += damageInfo.force / mass;
        }
    }

    // The damage over time on one body; each stack ticks at its interval until its time is up.
    public class DotController : MonoBehaviour
    {
        public enum DotIndex { Bleed, Fracture }

        public class DotDef
        {
            public float interval;
            public float damageCoefficient;
        }

        // Stand-in numbers: bleed ticks 20% of the attacker's damage every 0.25 s; collapse ticks
        // 400% once every 3 s.
        private static readonly DotDef[] dotDefs =
        {
            new DotDef { interval = 0.25f, damageCoefficient = 0.2f },
            new DotDef { interval = 3f, damageCoefficient = 4f },
        };

        public static DotDef GetDotDef(DotIndex dotIndex)
        {
            return dotDefs[(int)dotIndex];
        }

        public static void InflictDot(GameObject victimObject, GameObject attackerObject, DotIndex dotIndex, float duration, float damageMultiplier)
        {
            if (!victimObject || !attackerObject)
            {
                return;
            }
            DotController dots = victimObject.GetComponent<DotController>() ?? victimObject.AddComponent<DotController>();
            CharacterBody attacker = attackerObject.GetComponent<CharacterBody>();
            dots.stacks.Add(new Stack
            {
                dotIndex = dotIndex,
                attacker = attackerObject,
                duration = duration,
                timeLeft = duration,
                damagePerTick = (attacker ? attacker.damage : 0f) * GetDotDef(dotIndex).damageCoefficient * damageMultiplier
            });
        }

        public class Stack
        {
            public DotController.DotIndex dotIndex;
            public GameObject attacker;
            public float duration;
            public float timeLeft;
            public float damagePerTick;
            public float sinceTick;
            public int ticks;
        }

        public readonly List<Stack> stacks = new List<Stack>();

        private void FixedUpdate()
        {
            HealthComponent hc = this.GetComponent<HealthComponent>();
            foreach (Stack s in this.stacks.ToList())
            {
                s.sinceTick += Time.fixedDeltaTime;
                s.timeLeft -= Time.fixedDeltaTime;
                if (s.sinceTick >= DotController.GetDotDef(s.dotIndex).interval - 1e-4f)
                {
                    s.sinceTick -= DotController.GetDotDef(s.dotIndex).interval;
                    s.ticks++;
                    hc.TakeDamage(new DamageInfo { damage = s.damagePerTick, attacker = s.attacker, position = this.transform.position, damageType = DamageType.DoT });
                }
                if (s.timeLeft <= 1e-4f)
                {
                    this.stacks.Remove(s);
                }
            }
        }
    }

    public class SetStateOnHurt : MonoBehaviour
    {
        public EntityStateMachine targetStateMachine;
        public EntityStateMachine[] idleStateMachine = new EntityStateMachine[0];
        public SerializableEntityStateType hurtState;
        public bool canBeStunned = true;

        public static void SetStunOnObject(GameObject target, float duration)
        {
            SetStateOnHurt component = target.GetComponent<SetStateOnHurt>();
            if (component)
            {
                component.SetStun(duration);
            }
        }

        // Puts the target machine in a stun for the duration and the idle machines in Idle.
        public void SetStun(float duration)
        {
            if (!this.canBeStunned || !this.targetStateMachine)
            {
                return;
            }
            this.targetStateMachine.SetInterruptState(new StunState { stunDuration = duration }, InterruptPriority.Stun);
            foreach (EntityStateMachine machine in this.idleStateMachine)
            {
                if (machine)
                {
                    machine.SetNextState(new Idle());
                }
            }
        }
    }
}
