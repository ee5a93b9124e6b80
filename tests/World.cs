/*
 * Sets up the game world for tests. The static constructor loads the plugins once per process, and
 * calling Load is enough to trigger it. Start rebuilds the world, runs an optional hook, then
 * returns the console output of one frame.
 */
using System;
using System.IO;
using BepInEx.Bootstrap;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The plugin loaded once by the chainloader, as at the game's start, and the example's world started afresh.
static class World
{
    public static readonly string BundlePath = Path.Combine(AppContext.BaseDirectory, "exploration");

    /// <summary>
    /// Runs the first time World is touched, which is why Load can have an empty body.
    /// </summary>
    static World() => Chainloader.Start(Host.PluginPath);

    public static void Load() { }

    public static string Start(Action beforeFirstFrame = null)
    {
        Host.BuildWorld();
        beforeFirstFrame?.Invoke();
        var log = new StringWriter();
        // Console output is captured only while the frame runs.
        Console.SetOut(log);
        Engine.RunFrame();
        Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
        return log.ToString();
    }

    public static GameObject Asturias => GameObject.Find("BOAT ASTURIAS (227)(Clone)");
    public static Transform AsturiasModel => Asturias.GetComponent<BoatRefs>().boatModel;

    /// <summary>
    /// A dot product whose absolute value is near 1 means the same rotation, since q and -q encode
    /// the same turn.
    /// </summary>
    public static void AssertTurned(Quaternion expected, Quaternion actual) =>
        Assert.InRange(Math.Abs(expected.x * actual.x + expected.y * actual.y + expected.z * actual.z + expected.w * actual.w), 0.99999f, 1.0001f);
}
