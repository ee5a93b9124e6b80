// Stand-in for BepInEx, which can't be had here: the plugin attributes, the plugin base class, and a chainloader
// that loads the plugin classes of the given assemblies onto one GameObject, as BepInEx does at the game's start.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace BepInEx
{
    /// <summary>
    /// Empty here, unlike BepInEx, whose base class gives each plugin Logger, Config and Info.
    /// </summary>
    public class BaseUnityPlugin : MonoBehaviour { }

    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            this.Version = Version;
        }

        public string GUID { get; }
        public string Name { get; }
        public string Version { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInIncompatibility : Attribute
    {
        public BepInIncompatibility(string IncompatibilityGUID) => this.IncompatibilityGUID = IncompatibilityGUID;
        public string IncompatibilityGUID { get; }
    }
}

namespace BepInEx.Bootstrap
{
    public static class Chainloader
    {
        public static readonly List<BaseUnityPlugin> Plugins = new List<BaseUnityPlugin>();

        // Only classes with a BepInPlugin attribute are plugins; one that is incompatible with another found is skipped.
        public static void Start(params string[] assemblyPaths)
        {
            var found = assemblyPaths.SelectMany(path => Assembly.LoadFrom(path).GetTypes())
                .Where(type => type.IsSubclassOf(typeof(BaseUnityPlugin)) && type.GetCustomAttribute<BepInPlugin>() != null).ToList();
            var guids = found.Select(type => type.GetCustomAttribute<BepInPlugin>().GUID).ToHashSet();
            var manager = new GameObject("BepInEx_Manager");
            foreach (Type type in found)
            {
                BepInPlugin info = type.GetCustomAttribute<BepInPlugin>();
                if (type.GetCustomAttributes<BepInIncompatibility>().Any(i => guids.Contains(i.IncompatibilityGUID)))
                {
                    Console.WriteLine($"[BepInEx] Could not load [{info.Name} {info.Version}]: it is incompatible with another plugin");
                    continue;
                }
                Console.WriteLine($"[BepInEx] Loading [{info.Name} {info.Version}]");
                Plugins.Add((BaseUnityPlugin)manager.AddComponent(type));
            }
        }
    }
}
