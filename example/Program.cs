// Plays the host's part, Sailwind with BepInEx, and no more: builds the little world that the mod looks for,
// loads the plugin through the chainloader, runs the world's first frame and so shows what the mod logged.
using System;
using System.IO;
using BepInEx.Bootstrap;
using UnityEngine;

public static class Host
{
    public static readonly string PluginPath = Path.Combine(AppContext.BaseDirectory, "exploration.dll");

    public static void BuildWorld()
    {
        Engine.NewScene();
        // Spawn.cs parents the ships' walk objects under an object of exactly this name.
        new GameObject("walk cols");
        foreach (string island in new[] { "island 21 M (Siren Song)", "island 19 M (Eastwind)" })
        {
            Transform dock = new GameObject(island).transform;
            foreach (string mooring in new[] { "dock_mooring M (2)", "dock_mooring M (3)", "dock_mooring M (5)" })
                new GameObject(mooring).transform.SetParent(dock);
        }
        // The mod spawns ships only from a FloatingOriginManager on an object of this name.
        new GameObject("_shifting world").AddComponent<FloatingOriginManager>();
    }

    public static void Main()
    {
        BuildWorld();
        // Patches must be in place before the first frame runs FloatingOriginManager.Start.
        Chainloader.Start(PluginPath);
        Engine.RunFrame();
    }
}
