// Stand-in for the game's body parts and model parts: what the mod sets on them is kept; motors,
// camera, interaction and ragdoll do nothing here.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace KinematicCharacterController
{
    public interface ICharacterController { }
    public enum RigidbodyInteractionType { None }
    public enum StepHandlingMethod { None }

    public class KinematicCharacterMotor : MonoBehaviour
    {
        public ICharacterController CharacterController;
        public CapsuleCollider Capsule;
        public Rigidbody Rigidbody;
        public bool DetectDiscreteCollisions;
        public float GroundDetectionExtraDistance;
        public float MaxStepHeight;
        public float MinRequiredStepDepth;
        public float MaxStableSlopeAngle;
        public float MaxStableDistanceFromLedge;
        public bool PreventSnappingOnLedges;
        public float MaxStableDenivelationAngle;
        public RigidbodyInteractionType RigidbodyInteractionType;
        public bool PreserveAttachedRigidbodyMomentum;
        public bool HasPlanarConstraint;
        public Vector3 PlanarConstraintAxis;
        public StepHandlingMethod StepHandling;
        public bool LedgeHandling;
        public bool InteractiveRigidbodyHandling;
        public bool SafeMovement;
    }
}

namespace RoR2
{
    public enum LimbFlags { None = 0, Head = 1, RightArm = 2, LeftArm = 4, RightLeg = 8, LeftLeg = 16 }

    public struct LayerIndex
    {
        public int intVal;
        public LayerMask mask { get { return 1 << this.intVal; } }
        /// <summary>
        /// These layers are fixed numbers here, whereas the game looks each layer up by its name.
        /// </summary>
        public static readonly LayerIndex world = new LayerIndex { intVal = 11 };
        public static readonly LayerIndex entityPrecise = new LayerIndex { intVal = 22 };
        public static readonly LayerIndex ragdoll = new LayerIndex { intVal = 14 };
        public static readonly LayerIndex projectile = new LayerIndex { intVal = 12 };
    }

    public class CharacterDirection : MonoBehaviour
    {
        public Vector3 moveVector;
        public Transform targetTransform;
        public Transform overrideAnimatorForwardTransform;
        public object rootMotionAccumulator;
        public Animator modelAnimator;
        public bool driveFromRootRotation;
        public float turnSpeed;
    }

    public class CharacterMotor : MonoBehaviour, KinematicCharacterController.ICharacterController
    {
        public float walkSpeedPenaltyCoefficient;
        public CharacterDirection characterDirection;
        public bool muteWalkMotion;
        public float mass;
        public float airControl;
        public bool disableAirControlUntilCollision;
        public bool generateParametersOnAwake;
    }

    public class InputBankTest : MonoBehaviour
    {
        public Vector3 moveVector;
        public Vector3 aimDirection = Vector3.forward;
    }

    public class CharacterCameraParams : ScriptableObject { }

    public class CameraTargetParams : MonoBehaviour
    {
        public CharacterCameraParams cameraParams;
        public Transform cameraPivotTransform;
        public Vector2 recoil;
        public bool dontRaycastToPivot;
    }

    public class ModelLocator : MonoBehaviour
    {
        public Transform modelTransform;
        public Transform modelBaseTransform;
        public bool dontReleaseModelOnDeath;
        public bool autoUpdateModelTransform;
        public bool dontDetatchFromParent;
        public bool noCorpse;
        public bool normalizeToFloor;
        public bool preserveModel;
    }

    public class ChildLocator : MonoBehaviour
    {
        [Serializable]
        public struct NameTransformPair
        {
            public string name;
            public Transform transform;
        }

        public NameTransformPair[] transformPairs = new NameTransformPair[0];

        public Transform FindChild(string childName)
        {
            return this.transformPairs.FirstOrDefault(p => p.name == childName).transform;
        }
    }

    public class TemporaryOverlay : MonoBehaviour { }

    public class CharacterModel : MonoBehaviour
    {
        [Serializable]
        public struct RendererInfo
        {
            public Renderer renderer;
            public Material defaultMaterial;
            public UnityEngine.Rendering.ShadowCastingMode defaultShadowCastingMode;
            public bool ignoreOverlays;
        }

        public CharacterBody body;
        public RendererInfo[] baseRendererInfos = new RendererInfo[0];
        public bool autoPopulateLightInfos;
        public int invisibilityCount;
        public List<TemporaryOverlay> temporaryOverlays = new List<TemporaryOverlay>();
        public ItemDisplayRuleSet itemDisplayRuleSet;
        private SkinnedMeshRenderer mainSkinnedMeshRenderer;

        // Each renderer shows its info's material.
        internal void UpdateMaterials()
        {
            foreach (RendererInfo info in this.baseRendererInfos)
            {
                if (info.renderer)
                {
                    info.renderer.material = info.defaultMaterial;
                }
            }
        }
    }

    public class SkinDef : ScriptableObject
    {
        public struct MinionSkinReplacement { }
        public struct ProjectileGhostReplacement { }
        public struct GameObjectActivation { }
        public struct MeshReplacement { }

        public SkinDef[] baseSkins;
        public Sprite icon;
        public string nameToken;
        public UnlockableDef unlockableDef;
        public GameObject rootObject;
        public CharacterModel.RendererInfo[] rendererInfos;
        public MeshReplacement[] meshReplacements;
        public GameObjectActivation[] gameObjectActivations;
        public ProjectileGhostReplacement[] projectileGhostReplacements;
        public MinionSkinReplacement[] minionSkinReplacements;

        // Sets the model's renderer infos to this skin's; renderers are matched by their path
        // under the skin's root, so a copy of the model takes them too.
        public void Apply(GameObject modelObject)
        {
            CharacterModel model = modelObject.GetComponent<CharacterModel>();
            // Only the renderer infos are applied; mesh replacements and object activations are
            // left out, though the game's skins apply those too.
            model.baseRendererInfos = this.rendererInfos.Select(info =>
            {
                info.renderer = Find(modelObject.transform, PathOf(this.rootObject.transform, info.renderer.transform)).GetComponent<Renderer>();
                return info;
            }).ToArray();
            model.UpdateMaterials();
        }

        private static List<string> PathOf(Transform root, Transform t)
        {
            List<string> path = new List<string>();
            for (; t && t != root; t = t.parent)
            {
                path.Insert(0, t.gameObject.name);
            }
            return path;
        }

        private static Transform Find(Transform root, List<string> path)
        {
            return path.Aggregate(root, (t, n) => t.Find(n));
        }
    }

    public class ModelSkinController : MonoBehaviour
    {
        public SkinDef[] skins = new SkinDef[0];
        public int currentSkinIndex = -1;

        public void ApplySkin(int skinIndex)
        {
            this.currentSkinIndex = skinIndex;
            this.skins[skinIndex].Apply(this.gameObject);
        }
    }

    public class Interactor : MonoBehaviour { public float maxInteractionDistance; }
    public class InteractionDriver : MonoBehaviour { public bool highlightInteractor; }

    public class SfxLocator : MonoBehaviour
    {
        public string deathSound, barkSound, openSound, landingSound, fallDamageSound, aliveLoopStart, aliveLoopStop;
    }

    public class AimAnimator : MonoBehaviour
    {
        public InputBankTest inputBank;
        public CharacterDirection directionComponent;
        public float pitchRangeMax, pitchRangeMin, yawRangeMin, yawRangeMax, pitchGiveupRange, yawGiveupRange, giveupDuration;
    }

    public class FootstepHandler : MonoBehaviour
    {
        public string baseFootstepString;
        public string sprintFootstepOverrideString;
        public bool enableFootstepDust;
        public GameObject footstepDustPrefab;
    }

    public class RagdollController : MonoBehaviour
    {
        public Transform[] bones = new Transform[0];
    }

    public class HurtBoxGroup : MonoBehaviour
    {
        public HurtBox[] hurtBoxes = new HurtBox[0];
        public HurtBox mainHurtBox;
        public int bullseyeCount;
    }

    // A place on a body that attacks can hit; its reach is its collider's radius.
    public class HurtBox : MonoBehaviour
    {
        public enum DamageModifier { Normal }

        public HealthComponent healthComponent;
        public bool isBullseye;
        public DamageModifier damageModifier;
        public HurtBoxGroup hurtBoxGroup;
        public short indexInGroup;

        internal static readonly List<HurtBox> live = new List<HurtBox>();

        internal float radius
        {
            get
            {
                CapsuleCollider capsule = this.GetComponent<CapsuleCollider>();
                return capsule ? capsule.radius : 0.5f;
            }
        }

        private void OnEnable() { lock (live) { live.Add(this); } }
        private void OnDisable() { lock (live) { live.Remove(this); } }

        // The live hurtboxes that may be hit by a team, each body once.
        internal static List<HurtBox> Targets(TeamIndex attackerTeam, GameObject attacker)
        {
            HurtBox[] all;
            lock (live)
            {
                all = live.ToArray();
            }
            return all.Where(h => h && h.healthComponent && h.healthComponent.alive && h.healthComponent.gameObject != attacker
                && (attackerTeam == TeamIndex.None || TeamComponent.GetObjectTeam(h.healthComponent.gameObject) != attackerTeam))
                .GroupBy(h => h.healthComponent).Select(g => g.First()).ToList();
        }
    }

    // A box the size of its transform's scale, centred on it.
    public class HitBox : MonoBehaviour
    {
        internal bool Contains(Vector3 point, float margin)
        {
            Vector3 local = Quaternion.Inverse(this.transform.rotation) * (point - this.transform.position);
            Vector3 half = this.transform.lossyScale * 0.5f;
            return Math.Abs(local.x) <= Math.Abs(half.x) + margin && Math.Abs(local.y) <= Math.Abs(half.y) + margin && Math.Abs(local.z) <= Math.Abs(half.z) + margin;
        }
    }

    public class HitBoxGroup : MonoBehaviour
    {
        public HitBox[] hitBoxes = new HitBox[0];
        public string groupName;
    }

    public class CharacterDeathBehavior : MonoBehaviour
    {
        public EntityStateMachine deathStateMachine;
        public EntityStates.SerializableEntityStateType deathState;
    }

    public class NetworkStateMachine : MonoBehaviour
    {
        public EntityStateMachine[] stateMachines = new EntityStateMachine[0];
    }

    public class VFXAttributes : MonoBehaviour
    {
        public enum VFXPriority { Always }
        public VFXPriority vfxPriority;
    }

    public class OmniEffect : MonoBehaviour { }
    public class EventFunctions : MonoBehaviour { }
    public class ObjectTransformCurve : MonoBehaviour { }

    public class DestroyOnTimer : MonoBehaviour
    {
        public float duration;
        private float age;

        private void FixedUpdate()
        {
            this.age += Time.fixedDeltaTime;
            if (this.age >= this.duration)
            {
                Destroy(this.gameObject);
            }
        }
    }

    public class CharacterMaster : MonoBehaviour
    {
        public GameObject bodyPrefab;
        public TeamIndex teamIndex = TeamIndex.Monster;
        public bool isBoss;
        public CharacterBody body;

        // Spawns the master's body on its team, with the default loadout.
        public CharacterBody SpawnBody(Vector3 position, Quaternion rotation)
        {
            // The rotation argument is not passed on here, whereas the game spawns the body facing
            // that rotation.
            this.body = Play.Spawn(this.bodyPrefab.name, position, this.teamIndex, null, this);
            return this.body;
        }
    }
}

namespace RoR2.EntityLogic
{
    public class StartEvent : MonoBehaviour { }
    public class DelayedEvent : MonoBehaviour { }
}
