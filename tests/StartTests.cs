/*
 * Checks the plugin's start: loading through the chainloader patches each game method once under
 * one owner, and World.Start spawns the Santa Maria and Asturias clones under the shifting world
 * with walk objects, moorings and materials set. Three cases check what is spawned and logged when
 * the manager has another name, when the bundle file is gone and when one ship's island is
 * renamed.
 */
using System.IO;
using System.Linq;
using BepInEx.Bootstrap;
using HarmonyLib;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void PluginLoadPatchesEachTargetOnce()
    {
        World.Load();
        // Exactly one plugin loads, ExplorationPatcher.
        Assert.Equal(new[] { "ExplorationPatcher" }, Chainloader.Plugins.Select(p => p.GetType().Name));
        // Each target with the number of prefixes and postfixes it must carry.
        foreach (var (type, method, prefixes, postfixes) in new[] {
            (typeof(FloatingOriginManager), "Start", 1, 0), (typeof(GPButtonSteeringWheel), "RudderToWheelAngle", 1, 0),
            (typeof(ShipyardPartsInstaller), "ChangeOrderedOption", 1, 1), (typeof(ShipyardPartsInstaller), "ResetOrder", 0, 1),
            (typeof(Shipyard), "AdmitShip", 0, 1), (typeof(Mast), "AttachInitialSail", 0, 1), (typeof(Mast), "AttachSailToMast", 0, 1) })
        {
            var info = Harmony.GetPatchInfo(AccessTools.Method(type, method));
            Assert.Equal((prefixes, postfixes), (info.Prefixes.Count, info.Postfixes.Count));
            Assert.All(info.Owners, owner => Assert.Equal("com.winter.ageofexploration", owner));
        }
    }

    [Fact]
    public void WorldStartSpawnsBothShips()
    {
        World.Start(); // a world started before in the same session, as before a return to the menu
        // Both ships must be logged as loaded on the second start too.
        string log = World.Start();
        Assert.Contains("[Age of Exploration] Santa Maria loaded", log);
        Assert.Contains("[Age of Exploration] Asturias loaded", log);
        Transform world = GameObject.Find("_shifting world").transform;
        Assert.Equal(2, world.GetComponentsInChildren<BoatMooringRopes>(true).Length);

        void Spawned(string ship, string walk, float walkX, float turn, string front, string back)
        {
            GameObject boat = GameObject.Find(ship);
            Assert.Same(world, boat.transform.parent);
            Transform walkObject = GameObject.Find(walk).transform;
            Assert.Same(GameObject.Find("walk cols").transform, walkObject.parent);
            Assert.Equal((walkX, 0f, -200f), (walkObject.localPosition.x, walkObject.localPosition.y, walkObject.localPosition.z));
            World.AssertTurned(Quaternion.Euler(0f, turn, 0f), boat.transform.localRotation);
            Assert.Same(GameObject.Find(front).transform, boat.GetComponent<BoatMooringRopes>().mooringFront);
            Assert.Same(GameObject.Find(back).transform, boat.GetComponent<BoatMooringRopes>().mooringBack);
            // Renderers in depth-first order, inactive ones included; the first must be wood on
            // the shared Standard shader and the second glass left on another shader.
            var materials = boat.GetComponentsInChildren<Renderer>(true).Select(r => r.materials[0]);
            Assert.Equal(new[] { ("wood (Instance)", true), ("glass (Instance)", false) }, materials.Select(m => (m.name, m.shader == Shader.Find("Standard"))));
        }
        Spawned("BOAT SANTA MARIA (222)(Clone)", "WALK boat santa maria", -450f, -104f,
            "island 21 M (Siren Song)/dock_mooring M (3)", "island 21 M (Siren Song)/dock_mooring M (2)");
        Spawned("BOAT ASTURIAS (227)(Clone)", "WALK boat asturias", -550f, 85f,
            "island 19 M (Eastwind)/dock_mooring M (5)", "island 19 M (Eastwind)/dock_mooring M (3)");
    }

    [Fact]
    public void AnotherManagerSpawnsNothing()
    {
        // With the manager's object renamed, no ship spawns and the log stays empty.
        string log = World.Start(() => GameObject.Find("_shifting world").name = "_other world");
        Assert.Null(GameObject.Find("BOAT SANTA MARIA (222)(Clone)"));
        Assert.Null(GameObject.Find("BOAT ASTURIAS (227)(Clone)"));
        Assert.Equal("", log);
    }

    [Fact]
    public void MissingBundleSpawnsNothing()
    {
        // A game started afresh: the mod has loaded no ships yet.
        var main = Chainloader.Plugins[0].GetType().Assembly.GetType("exploration.Main");
        main.GetField("santaAsset").SetValue(null, null);
        main.GetField("asturiasAsset").SetValue(null, null);
        // The bundle is moved aside, not deleted, and the finally block moves it back so later
        // tests still find it, even when an assert fails.
        File.Move(World.BundlePath, World.BundlePath + ".away");
        try
        {
            string log = World.Start();
            Assert.Contains("Age of Exploration not installed correctly", log);
            Assert.Null(GameObject.Find("BOAT SANTA MARIA (222)(Clone)"));
            Assert.Null(GameObject.Find("BOAT ASTURIAS (227)(Clone)"));
        }
        finally
        {
            File.Move(World.BundlePath + ".away", World.BundlePath);
        }
    }

    [Fact]
    public void FailedShipIsLoggedAndTheOtherStillLoads()
    {
        // Renaming the island the Santa Maria moors at makes its spawn fail with a logged
        // exception, while the Asturias, moored at Eastwind, still loads.
        string log = World.Start(() => GameObject.Find("island 21 M (Siren Song)").name = "island gone");
        Assert.Contains("[Age of Exploration] Could not load Santa Maria due to exception", log);
        Assert.Contains("[Age of Exploration] Asturias loaded", log);
    }
}
