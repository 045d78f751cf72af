// Stand-in for the Unity engine's built-in components: renderers, animator, physics parts and
// particles. They keep what is set on them; nothing is drawn or simulated.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
}

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
        /// <summary>
        /// Both names reach the same field; in Unity, reading material gives this renderer its own
        /// copy of the shared material, while sharedMaterial gives the asset itself.
        /// </summary>
        public Material sharedMaterial { get { return this.material; } set { this.material = value; } }
    }

    public class SkinnedMeshRenderer : Renderer { }
    public class MeshRenderer : Renderer { }
    public class TrailRenderer : Renderer { }
    public class LineRenderer : Renderer
    {
        private Vector3[] positions = new Vector3[2];
        public void SetPosition(int index, Vector3 position) { this.positions[index] = position; }
    }
    public class ParticleSystemRenderer : Renderer { }

    public class ParticleSystem : Component
    {
        private int maxParticleCount = 50;
        private bool looping;

        public MainModule main { get { return new MainModule(this); } }

        // A view on the particle system: setting its values sets them on the system.
        public struct MainModule
        {
            private readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public int maxParticles { get { return this.system.maxParticleCount; } set { this.system.maxParticleCount = value; } }
            public bool loop { get { return this.system.looping; } set { this.system.looping = value; } }
        }
    }

    // Keeps the bools, triggers and floats set on it, and the state last played on each layer.
    public class Animator : Behaviour
    {
        private Dictionary<string, bool> bools = new Dictionary<string, bool>();
        private Dictionary<string, float> floats = new Dictionary<string, float>();
        private Dictionary<string, int> triggers = new Dictionary<string, int>();
        private Dictionary<int, string> playing = new Dictionary<int, string>();
        private List<string> layers = new List<string>();
        public float speed = 1f;

        public void SetBool(string n, bool value) { this.bools[n] = value; }
        public bool GetBool(string n) { return this.bools.TryGetValue(n, out bool b) && b; }
        public void SetFloat(string n, float value) { this.floats[n] = value; }
        public float GetFloat(string n) { return this.floats.TryGetValue(n, out float f) ? f : 0f; }
        public void SetTrigger(string n) { this.triggers[n] = this.TriggerCount(n) + 1; }
        public int TriggerCount(string n) { return this.triggers.TryGetValue(n, out int c) ? c : 0; }
        public void Play(string stateName, int layer) { this.playing[layer] = stateName; }
        /// <summary>
        /// An unknown layer name is added and given the next index, unlike Unity, which returns -1.
        /// </summary>
        public int GetLayerIndex(string layerName) { return this.LayerIndex(layerName); }
        /// <summary>
        /// The state switches at once; the fade duration is ignored.
        /// </summary>
        public void CrossFadeInFixedTime(string stateName, float duration, int layer) { this.Play(stateName, layer); }

        // The state last played on a layer, or null.
        public string PlayingOn(string layerName)
        {
            return this.playing.TryGetValue(this.LayerIndex(layerName), out string s) ? s : null;
        }

        private int LayerIndex(string layerName)
        {
            if (!this.layers.Contains(layerName))
            {
                this.layers.Add(layerName);
            }
            return this.layers.IndexOf(layerName);
        }
    }

    public enum RigidbodyInterpolation { None }
    public enum CollisionDetectionMode { Discrete }
    public enum RigidbodyConstraints { None }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public float drag;
        public float angularDrag;
        public bool useGravity = true;
        public bool isKinematic;
        public RigidbodyInterpolation interpolation;
        public CollisionDetectionMode collisionDetectionMode;
        public RigidbodyConstraints constraints;
    }

    public class PhysicMaterial : Object { }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public PhysicMaterial material;
        public PhysicMaterial sharedMaterial;
    }

    public class CapsuleCollider : Collider
    {
        public float radius = 0.5f;
        public float height = 2f;
        public int direction = 1;
    }

    public class BoxCollider : Collider { }
}
