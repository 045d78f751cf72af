// Stand-in for the game's state machines, entity states and skills: a machine runs one state at
// a time; a skill puts its activation state on the machine it names, with stock and cooldown.
using System;
using System.Linq;
using RoR2;
using RoR2.Skills;
using UnityEngine;

namespace EntityStates
{
    public enum InterruptPriority { Any, Skill, PrioritySkill, Pain, Stun, Frozen, Vehicle, Death }

    public struct SerializableEntityStateType
    {
        public Type stateType;
        public SerializableEntityStateType(Type stateType) { this.stateType = stateType; }
    }

    public class EntityState
    {
        public EntityStateMachine outer;
        public float fixedAge;
        public float age;

        public GameObject gameObject { get { return this.outer.gameObject; } }
        public Transform transform { get { return this.outer.transform; } }
        public CharacterBody characterBody { get { return this.GetComponent<CharacterBody>(); } }
        public HealthComponent healthComponent { get { return this.GetComponent<HealthComponent>(); } }
        public CharacterMotor characterMotor { get { return this.GetComponent<CharacterMotor>(); } }
        public CharacterDirection characterDirection { get { return this.GetComponent<CharacterDirection>(); } }
        public InputBankTest inputBank { get { return this.GetComponent<InputBankTest>(); } }
        public SkillLocator skillLocator { get { return this.GetComponent<SkillLocator>(); } }
        public ModelLocator modelLocator { get { return this.GetComponent<ModelLocator>(); } }
        /// <summary>
        /// Always true in this stub, whereas the game's state is authoritative only on the side
        /// that has network authority over the body.
        /// </summary>
        public bool isAuthority { get { return true; } }

        public T GetComponent<T>() { return this.outer.GetComponent<T>(); }

        public virtual void OnEnter() { }
        public virtual void OnExit() { }
        public virtual void Update() { this.age += Time.deltaTime; }
        public virtual void FixedUpdate() { this.fixedAge += Time.fixedDeltaTime; }
        public virtual InterruptPriority GetMinimumInterruptPriority() { return InterruptPriority.Any; }

        public static void Destroy(UnityEngine.Object obj) { UnityEngine.Object.Destroy(obj); }

        public Transform GetModelTransform()
        {
            ModelLocator locator = this.modelLocator;
            return locator ? locator.modelTransform : null;
        }

        public Animator GetModelAnimator()
        {
            Transform model = this.GetModelTransform();
            return model ? model.GetComponent<Animator>() : null;
        }

        public ChildLocator GetModelChildLocator()
        {
            Transform model = this.GetModelTransform();
            return model ? model.GetComponent<ChildLocator>() : null;
        }

        // From the body's aim origin along where its input bank aims.
        public Ray GetAimRay()
        {
            CharacterBody body = this.characterBody;
            InputBankTest input = this.inputBank;
            Vector3 origin = body && body.aimOriginTransform ? body.aimOriginTransform.position : this.transform.position;
            return new Ray(origin, input ? input.aimDirection : this.transform.forward);
        }

        public void StartAimMode(Ray aimRay, float duration, bool snap)
        {
            CharacterDirection direction = this.characterDirection;
            if (direction)
            {
                direction.moveVector = aimRay.direction;
            }
        }

        public void PlayAnimation(string layerName, string animationStateName)
        {
            Animator animator = this.GetModelAnimator();
            if (animator)
            {
                animator.Play(animationStateName, animator.GetLayerIndex(layerName));
            }
        }

        /// <summary>
        /// In this stub the rate parameter is always set to 1 and the duration is ignored, whereas
        /// the game scales the playback rate so that the clip fills the given duration.
        /// </summary>
        public void PlayAnimation(string layerName, string animationStateName, string playbackRateParam, float duration)
        {
            Animator animator = this.GetModelAnimator();
            if (animator)
            {
                animator.SetFloat(playbackRateParam, 1f);
                animator.Play(animationStateName, animator.GetLayerIndex(layerName));
            }
        }

        public void PlayCrossfade(string layerName, string animationStateName, string playbackRateParam, float duration, float crossfadeDuration)
        {
            Animator animator = this.GetModelAnimator();
            if (animator)
            {
                animator.SetFloat(playbackRateParam, 1f);
                animator.CrossFadeInFixedTime(animationStateName, crossfadeDuration, animator.GetLayerIndex(layerName));
            }
        }
    }

    public class BaseState : EntityState
    {
        public float damageStat, attackSpeedStat = 1f, critStat, moveSpeedStat;

        public override void OnEnter()
        {
            base.OnEnter();
            CharacterBody body = this.characterBody;
            if (body)
            {
                this.damageStat = body.damage;
                this.attackSpeedStat = body.attackSpeed;
                this.critStat = body.crit;
                this.moveSpeedStat = body.moveSpeed;
            }
        }

        public bool RollCrit()
        {
            return Util.CheckRoll(this.critStat, this.characterBody ? this.characterBody.master : null);
        }
    }

    public class BaseSkillState : BaseState
    {
        public GenericSkill activatorSkillSlot;
    }

    public class GenericCharacterMain : BaseState { }
    public class Idle : EntityState { }
    public class HurtState : BaseState { }

    public class StunState : BaseState
    {
        public float stunDuration;

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (this.fixedAge >= this.stunDuration)
            {
                this.outer.SetNextStateToMain();
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority() { return InterruptPriority.Stun; }
    }
}

namespace EntityStates.Commando
{
    public class DeathState : GenericCharacterMain
    {
        public override InterruptPriority GetMinimumInterruptPriority() { return InterruptPriority.Death; }
    }
}

namespace EntityStates.TitanMonster
{
    // The titan's laser: each tick deals damageCoefficient times the titan's damage over
    // fireFrequency (stand-in numbers).
    public class FireMegaLaser : BaseState
    {
        public static float damageCoefficient = 1f;
        public static float fireFrequency = 8f;
    }
}

namespace RoR2
{
    using EntityStates;

    public class EntityStateMachine : MonoBehaviour
    {
        public string customName;
        public SerializableEntityStateType initialStateType;
        public SerializableEntityStateType mainStateType;
        public EntityState state;
        public EntityState nextState;

        // Starts in the initial state, or the main state where none is set.
        private void Start()
        {
            if (this.state == null)
            {
                this.SetState(EntityStateCatalog.InstantiateState(this.initialStateType.stateType != null ? this.initialStateType : this.mainStateType));
            }
        }

        /// <summary>
        /// This stub has no Update method, so a state's Update never runs and its age stays at
        /// zero, unlike the game, where the machine calls Update on its state every frame.
        /// </summary>
        private void FixedUpdate()
        {
            if (this.nextState != null)
            {
                this.SetState(this.nextState);
            }
            this.state?.FixedUpdate();
        }

        private void OnDestroy()
        {
            this.state?.OnExit();
            this.state = null;
        }

        public void SetState(EntityState newState)
        {
            this.nextState = null;
            EntityState old = this.state;
            this.state = null;
            old?.OnExit();
            if (newState == null)
            {
                return;
            }
            newState.outer = this;
            this.state = newState;
            newState.OnEnter();
        }

        public void SetNextState(EntityState newState)
        {
            this.nextState = newState;
        }

        public void SetNextStateToMain()
        {
            this.nextState = EntityStateCatalog.InstantiateState(this.mainStateType);
        }

        public bool CanInterruptState(InterruptPriority priority)
        {
            EntityState current = this.nextState ?? this.state;
            return current == null || current.GetMinimumInterruptPriority() <= priority;
        }

        public bool SetInterruptState(EntityState newState, InterruptPriority priority)
        {
            if (!this.CanInterruptState(priority))
            {
                return false;
            }
            this.SetNextState(newState);
            return true;
        }

        public static EntityStateMachine FindByCustomName(GameObject gameObject, string customName)
        {
            return gameObject.GetComponents<EntityStateMachine>().FirstOrDefault(m => m.customName == customName);
        }
    }

    public enum SkillSlot { None = -1, Primary, Secondary, Utility, Special }

    public class SkillLocator : MonoBehaviour
    {
        [Serializable]
        public struct PassiveSkill
        {
            public bool enabled;
            public string skillNameToken;
            public string skillDescriptionToken;
            public Sprite icon;
        }

        public GenericSkill primary, secondary, utility, special;
        public PassiveSkill passiveSkill;

        public GenericSkill GetSkill(SkillSlot slot)
        {
            switch (slot)
            {
                case SkillSlot.Primary: return this.primary;
                case SkillSlot.Secondary: return this.secondary;
                case SkillSlot.Utility: return this.utility;
                case SkillSlot.Special: return this.special;
            }
            return null;
        }
    }

    public class GenericSkill : MonoBehaviour
    {
        private SkillFamily _skillFamily;
        private SkillDef chosenDef;
        private SkillDef overrideDef;
        public int stock;
        public float rechargeStopwatch;
        private EntityState lastState;

        public SkillFamily skillFamily { get { return this._skillFamily; } }
        public SkillDef skillDef { get { return this.overrideDef ?? this.chosenDef; } }
        public SkillDef baseSkill { get { return this.chosenDef; } }
        public string skillName { get { return this.skillDef ? this.skillDef.skillName : null; } }

        private void Awake()
        {
            if (this._skillFamily && this._skillFamily.variants.Length > 0)
            {
                this.SetBaseSkill(this._skillFamily.variants[0].skillDef);
            }
        }

        public void SetBaseSkill(SkillDef def)
        {
            this.chosenDef = def;
            this.stock = def ? def.baseMaxStock : 0;
        }

        /// <summary>
        /// In this stub the source is ignored and each call replaces the single override, unlike
        /// the game, which keeps a separate override for each source.
        /// </summary>
        public void SetSkillOverride(object source, SkillDef def)
        {
            this.overrideDef = def;
        }

        private EntityStateMachine machine
        {
            get { return this.skillDef ? EntityStateMachine.FindByCustomName(this.gameObject, this.skillDef.activationStateMachineName) : null; }
        }

        // A skill whose cooldown waits for its state to end recharges once that state is over.
        private void FixedUpdate()
        {
            SkillDef def = this.skillDef;
            if (!def || this.stock >= def.baseMaxStock)
            {
                return;
            }
            EntityStateMachine m = this.machine;
            if (def.beginSkillCooldownOnSkillEnd && m && this.lastState != null && (m.state == this.lastState || m.nextState == this.lastState))
            {
                return;
            }
            this.rechargeStopwatch += Time.fixedDeltaTime;
            if (this.rechargeStopwatch >= def.baseRechargeInterval)
            {
                this.rechargeStopwatch = 0f;
                this.stock = Math.Min(def.baseMaxStock, this.stock + def.rechargeStock);
            }
        }

        public bool ExecuteIfReady()
        {
            SkillDef def = this.skillDef;
            EntityStateMachine m = this.machine;
            if (!def || !m || this.stock < def.requiredStock || m.nextState != null || !m.CanInterruptState(def.interruptPriority))
            {
                return false;
            }
            EntityState newState = EntityStateCatalog.InstantiateState(def.activationState);
            if (newState is BaseSkillState skillState)
            {
                skillState.activatorSkillSlot = this;
            }
            m.SetInterruptState(newState, def.interruptPriority);
            this.lastState = newState;
            this.stock -= def.stockToConsume;
            return true;
        }
    }
}

namespace RoR2.Skills
{
    using EntityStates;

    public class SkillDef : ScriptableObject
    {
        public SerializableEntityStateType activationState;
        public string activationStateMachineName;
        public int baseMaxStock = 1;
        public float baseRechargeInterval;
        public bool beginSkillCooldownOnSkillEnd;
        public bool canceledFromSprinting;
        public bool fullRestockOnAssign;
        public InterruptPriority interruptPriority;
        public bool isCombatSkill;
        public bool mustKeyPress;
        public bool cancelSprintingOnActivation;
        public int rechargeStock = 1;
        public int requiredStock = 1;
        public int stockToConsume = 1;
        public Sprite icon;
        public string skillDescriptionToken;
        public string skillName;
        public string skillNameToken;

        public override string name { get { return this.skillName; } set { this.skillName = value; } }
    }

    public class SkillFamily : ScriptableObject
    {
        [Serializable]
        public struct Variant
        {
            public SkillDef skillDef;
            public UnlockableDef unlockableDef;
            public ViewablesCatalog.Node viewableNode;
        }

        public Variant[] variants = new Variant[0];
    }
}

namespace RoR2
{
    public static class ViewablesCatalog
    {
        public class Node
        {
            public string name;
            public bool isFolder;
            public Node parent;

            public Node(string name, bool isFolder, Node parent = null)
            {
                this.name = name;
                this.isFolder = isFolder;
                this.parent = parent;
            }
        }
    }
}
