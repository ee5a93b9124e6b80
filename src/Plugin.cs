/*
 * BepInEx entry point: when Unity calls Awake, it creates a Harmony instance keyed by the plugin
 * GUID and applies every patch class in this assembly.
 */
using System.Reflection;
using BepInEx;
using HarmonyLib;

namespace exploration
{
    public class Plugin : BaseUnityPlugin
    {
        public const string pluginGuid = "com.shipwright.ageofexploration";
        public const string pluginName = "Age of Exploration";
        public const string pluginVersion = "0.2.3";

        private void Awake()
        {
            new Harmony(pluginGuid).PatchAll(Assembly.GetExecutingAssembly());
        }
    }
}
