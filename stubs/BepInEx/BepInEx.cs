// Stand-in for the BepInEx loader: plugin attributes, the plugin base class, and the chainloader
// that loads the plugins it is given, dependencies first.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BepInEx
{
    public abstract class BaseUnityPlugin : MonoBehaviour
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public string GUID { get; }
        public string Name { get; }
        public string Version { get; }

        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            this.Version = Version;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        [Flags]
        public enum DependencyFlags { HardDependency = 1, SoftDependency = 2 }

        public string DependencyGUID { get; }
        public DependencyFlags Flags { get; }

        public BepInDependency(string DependencyGUID, DependencyFlags Flags = DependencyFlags.HardDependency)
        {
            this.DependencyGUID = DependencyGUID;
            this.Flags = Flags;
        }
    }

    public class PluginInfo
    {
        public BepInPlugin Metadata { get; internal set; }
        public BaseUnityPlugin Instance { get; internal set; }
    }
}

namespace BepInEx.Bootstrap
{
    public static class Chainloader
    {
        public static Dictionary<string, PluginInfo> PluginInfos { get; } = new Dictionary<string, PluginInfo>();

        // Loads each plugin after the present plugins it depends on; one whose hard dependency is
        // missing is skipped. Each is created on a scene object, so its Awake runs.
        public static void Load(IEnumerable<Type> pluginTypes)
        {
            Dictionary<string, Type> byGuid = pluginTypes.ToDictionary(t => Metadata(t).GUID);
            foreach (Type type in byGuid.Values)
            {
                LoadPlugin(type, byGuid, new HashSet<Type>());
            }
        }

        private static BepInPlugin Metadata(Type type)
        {
            return (BepInPlugin)Attribute.GetCustomAttribute(type, typeof(BepInPlugin));
        }

        private static bool LoadPlugin(Type type, Dictionary<string, Type> byGuid, HashSet<Type> visiting)
        {
            BepInPlugin metadata = Metadata(type);
            if (PluginInfos.ContainsKey(metadata.GUID))
            {
                return true;
            }
            if (!visiting.Add(type))
            {
                return false;
            }
            foreach (BepInDependency dependency in type.GetCustomAttributes(typeof(BepInDependency), true))
            {
                bool loaded = byGuid.TryGetValue(dependency.DependencyGUID, out Type dependencyType) && LoadPlugin(dependencyType, byGuid, visiting);
                if (!loaded && (dependency.Flags & BepInDependency.DependencyFlags.HardDependency) != 0)
                {
                    Debug.LogError(metadata.Name + " is skipped: it needs " + dependency.DependencyGUID);
                    return false;
                }
            }
            PluginInfo info = new PluginInfo { Metadata = metadata };
            PluginInfos[metadata.GUID] = info;
            info.Instance = (BaseUnityPlugin)new GameObject(metadata.Name).AddComponent(type);
            return true;
        }
    }
}
