// Stand-in for the generated On.* hooks: each event keeps a chain of hooks around a game method.
// The hook added last runs first, and each one's orig is the next hook down, then the method.
using System;
using System.Collections.Generic;
using System.Linq;

namespace MonoMod.RuntimeDetour
{
    // The hooks on one method, copied on write so a chain can run while another thread edits it.
    public class HookList<THook> where THook : Delegate
    {
        private THook[] hooks = new THook[0];

        public void Add(THook hook)
        {
            lock (this)
            {
                this.hooks = this.hooks.Concat(new[] { hook }).ToArray();
            }
        }

        public void Remove(THook hook)
        {
            lock (this)
            {
                List<THook> list = this.hooks.ToList();
                list.Remove(hook);
                this.hooks = list.ToArray();
            }
        }

        // Wraps the method in every hook, first added innermost.
        public TOrig Chain<TOrig>(TOrig original, Func<THook, TOrig, TOrig> wrap)
        {
            TOrig current = original;
            foreach (THook hook in this.hooks)
            {
                current = wrap(hook, current);
            }
            return current;
        }
    }
}

namespace On.RoR2
{
    using MonoMod.RuntimeDetour;
    using Self = global::RoR2.HealthComponent;

    public static class HealthComponent
    {
        public delegate void orig_TakeDamage(Self self, global::RoR2.DamageInfo damageInfo);
        public delegate void hook_TakeDamage(orig_TakeDamage orig, Self self, global::RoR2.DamageInfo damageInfo);
        public delegate float orig_Heal(Self self, float amount, global::RoR2.ProcChainMask procChainMask, bool nonRegen);
        public delegate float hook_Heal(orig_Heal orig, Self self, float amount, global::RoR2.ProcChainMask procChainMask, bool nonRegen);
        public delegate void orig_SendHeal(UnityEngine.GameObject target, float amount, bool isCrit);

        private static readonly HookList<hook_TakeDamage> takeDamage = new HookList<hook_TakeDamage>();
        private static readonly HookList<hook_Heal> heal = new HookList<hook_Heal>();

        public static event hook_TakeDamage TakeDamage { add { takeDamage.Add(value); } remove { takeDamage.Remove(value); } }
        public static event hook_Heal Heal { add { heal.Add(value); } remove { heal.Remove(value); } }

        internal static void RunTakeDamage(Self self, global::RoR2.DamageInfo damageInfo, orig_TakeDamage original)
        {
            takeDamage.Chain(original, (hook, orig) => (s, d) => hook(orig, s, d))(self, damageInfo);
        }

        internal static float RunHeal(Self self, float amount, global::RoR2.ProcChainMask procChainMask, bool nonRegen, orig_Heal original)
        {
            return heal.Chain(original, (hook, orig) => (s, a, p, n) => hook(orig, s, a, p, n))(self, amount, procChainMask, nonRegen);
        }
    }
}

namespace On.RoR2.Projectile
{
    using MonoMod.RuntimeDetour;
    using Self = global::RoR2.Projectile.BoomerangProjectile;

    public static class BoomerangProjectile
    {
        public delegate void orig_FixedUpdate(Self self);
        public delegate void hook_FixedUpdate(orig_FixedUpdate orig, Self self);

        private static readonly HookList<hook_FixedUpdate> fixedUpdate = new HookList<hook_FixedUpdate>();

        public static event hook_FixedUpdate FixedUpdate { add { fixedUpdate.Add(value); } remove { fixedUpdate.Remove(value); } }

        internal static void RunFixedUpdate(Self self, orig_FixedUpdate original)
        {
            fixedUpdate.Chain(original, (hook, orig) => s => hook(orig, s))(self);
        }
    }
}
