using System.Reflection;
using HarmonyLib;
using BepInEx;
using UnityEngine;

namespace exploration
{
    [BepInPlugin(pluginGuid, pluginName, pluginVersion)]
    [BepInIncompatibility("com.winter.leopard")]
    public class ExplorationPatcher : BaseUnityPlugin
    {
        /// <summary>
        /// This is the main initialization routine for a BepInEx plugin.
        /// </summary>
		void Awake()
		{
			// Harmony is keyed by the plugin GUID and applies every patch class in this assembly.
			new Harmony(pluginGuid).PatchAll(Assembly.GetExecutingAssembly());
		}

		public const string pluginGuid = "com.winter.ageofexploration";
		public const string pluginName = "Age of Exploration";
		public const string pluginVersion = "0.2.0";
	}
}
