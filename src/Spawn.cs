/*
 * Adds two ship prefabs from an asset bundle to the world when the floating-origin manager named
 * "_shifting world" starts. LoadAssets fills the static asset fields, then StartPatch instantiates
 * each ship under that manager, moves its walk collider object under "walk cols", re-resolves
 * shaders, sets rotation and mooring points, and for the second ship fits four GPButtonCustomDoor
 * components. Each ship has its own try/catch, so an exception while placing one is logged and
 * does not stop the other.
 */
using System;
using System.Reflection;
using System.IO;
using UnityEngine;
using HarmonyLib;


namespace exploration
{
    class Main
    {
        public static GameObject santa;
        public static GameObject santaAsset;
        public static GameObject embarkSanta;
        [HarmonyPatch(typeof(FloatingOriginManager))]
        public static class FloatingOriginManagerPatches
        {
            [HarmonyPrefix]
            [HarmonyPatch("Start")]
            public static void StartPatch(FloatingOriginManager __instance)
            {
                // Start may run on several FloatingOriginManager objects; the name check limits
                // spawning to one of them.
                if (__instance.name != "_shifting world") return;
                LoadAssets();
                // A missing Unity object tests false here, so when the bundle file is absent
                // neither ship is spawned.
                if (santaAsset)
                {
                    try
                    {
                        santa = GameObject.Instantiate(santaAsset, __instance.transform);
                        // This ship's walk collider is looked up by name across the whole scene,
                        // while the second ship's is found beneath its own instance.
                        embarkSanta = GameObject.Find("WALK boat santa maria");
                        Transform walkColsReferenceSanta = GameObject.Find("walk cols").transform;
                        // Parented first, then localPosition is set, so the offset is measured
                        // from the walk cols object.
                        embarkSanta.transform.SetParent(walkColsReferenceSanta);
                        embarkSanta.transform.localPosition = new Vector3(-450f, 0f, -200f);
                        UpdateShaders(santa.transform);
                        santa.transform.localRotation = Quaternion.Euler(0f, -104f, 0f);
                        Transform mooringFrontSanta = GameObject.Find("island 21 M (Siren Song)/dock_mooring M (3)").transform;
                        Transform mooringBackSanta = GameObject.Find("island 21 M (Siren Song)/dock_mooring M (2)").transform;
                        santa.GetComponent<BoatMooringRopes>().mooringFront = mooringFrontSanta;
                        santa.GetComponent<BoatMooringRopes>().mooringBack = mooringBackSanta;
                        Debug.LogWarning("[Age of Exploration] Santa Maria loaded");
                    }
                    catch (Exception ex)
                    {
                        Debug.LogError($"[Age of Exploration] Could not load Santa Maria due to exception:\n{ex}");
                    }
                }
                if (asturiasAsset)
                {
                    try
                    {
                        asturias = GameObject.Instantiate(asturiasAsset, __instance.transform);
                        embarkAsturias = asturias.transform.Find("WALK boat asturias").gameObject;
                        Transform walkColsReferenceAsturias = GameObject.Find("walk cols").transform;
                        embarkAsturias.transform.SetParent(walkColsReferenceAsturias);
                        embarkAsturias.transform.localPosition = new Vector3(-550f, 0f, -200f);
                        UpdateShaders(asturias.transform);
                        asturias.transform.localRotation = Quaternion.Euler(0f, 85f, 0f);

                        // All four doors share this boat model and embark collider; each gets its
                        // fields before Setup, which reads importedActualBoat and
                        // embarkCol.walkCollider.
                        Transform importedActualBoat = asturias.GetComponent<BoatRefs>().boatModel;

                        BoatEmbarkCollider embarkCol = importedActualBoat.Find("embark (player)").gameObject.GetComponent<BoatEmbarkCollider>();

                        GPButtonCustomDoor gunport1 = asturias.transform.Find("boat asturias/structure_container/TRIM/gunport (1)").gameObject.AddComponent<GPButtonCustomDoor>();
                        // Gunports swing 135 degrees and doors 120; slideDistance stays 0, so they
                        // rotate rather than slide.
                        gunport1.angle = 135f;
                        gunport1.importedActualBoat = importedActualBoat;
                        gunport1.embarkCol = embarkCol;
                        gunport1.Setup();

                        GPButtonCustomDoor gunport2 = asturias.transform.Find("boat asturias/structure_container/TRIM/gunport (2)").gameObject.AddComponent<GPButtonCustomDoor>();
                        gunport2.angle = 135f;
                        gunport2.importedActualBoat = importedActualBoat;
                        gunport2.embarkCol = embarkCol;
                        gunport2.Setup();

                        GPButtonCustomDoor door1 = asturias.transform.Find("boat asturias/structure_container/TRIM/door (1)").gameObject.AddComponent<GPButtonCustomDoor>();
                        door1.angle = 120f;
                        door1.importedActualBoat = importedActualBoat;
                        door1.embarkCol = embarkCol;
                        door1.Setup();

                        GPButtonCustomDoor door2 = asturias.transform.Find("boat asturias/structure_container/TRIM/door (2)").gameObject.AddComponent<GPButtonCustomDoor>();
                        door2.angle = 120f;
                        door2.importedActualBoat = importedActualBoat;
                        door2.embarkCol = embarkCol;
                        door2.Setup();

                        Transform mooringFrontAsturias = GameObject.Find("island 19 M (Eastwind)/dock_mooring M (5)").transform;
                        Transform mooringBackAsturias = GameObject.Find("island 19 M (Eastwind)/dock_mooring M (3)").transform;
                        asturias.GetComponent<BoatMooringRopes>().mooringFront = mooringFrontAsturias;
                        asturias.GetComponent<BoatMooringRopes>().mooringBack = mooringBackAsturias;

                        Debug.LogWarning("[Age of Exploration] Asturias loaded");
                    }
                    catch (Exception ex)
                    {
                        Debug.LogError($"[Age of Exploration] Could not load Asturias due to exception:\n{ex}");
                    }
                }
            }
        }
        public static GameObject asturias;
        public static GameObject asturiasAsset;
        public static GameObject embarkAsturias;
        public static GameObject huelva;
        public static GameObject huelvaAsset;

        public static GameObject huelvaShelf;
        public static GameObject huelvaShelfAsset;
        /// <summary>
        /// Set true only after the bundle has loaded and both prefab lookups have run; false when
        /// the bundle file is absent.
        /// </summary>
        public static bool aoeInstalled = false;
        private static void LoadAssets()
        {
            string path = Assembly.GetExecutingAssembly().Location;
            string directory = Path.GetDirectoryName(path);
            // The extra assembly is loaded only if it sits beside this one; its absence is not an
            // error.
            if (File.Exists(Path.Combine(directory, "explorationbridge.dll")))
            {
                Assembly.LoadFrom(Path.Combine(directory, "explorationbridge.dll"));
            }
            if (!File.Exists(Path.Combine(directory, "exploration")))
            {
                Debug.LogError("Age of Exploration not installed correctly");
                aoeInstalled = false;
                return;
            }
            AssetBundle ship_assets = AssetBundle.LoadFromFile(Path.Combine(directory, "exploration"));
            santaAsset = ship_assets.LoadAsset("Assets/Exploration/BOAT SANTA MARIA (222).prefab") as GameObject;
            asturiasAsset = ship_assets.LoadAsset("Assets/Exploration/BOAT ASTURIAS (227).prefab") as GameObject;
            // Unload(false) frees the bundle but keeps the prefabs already loaded from it, which
            // the later Instantiate calls need.
            ship_assets.Unload(false);
            aoeInstalled = true;
        }

        public static void UpdateShaders(Transform root)
        {
            // Includes renderers on inactive children.
            Renderer[] rends = root.GetComponentsInChildren<Renderer>(true);
            foreach (Renderer rend in rends)
            {
                // Reading rend.materials gives the renderer its own material instances, which is
                // why the glass check matches the " (Instance)" suffix.
                foreach (Material mat in rend.materials)
                {
                    if (mat != null)
                    {
                        if (mat.shader != null)
                        {
                            if (mat.name != "glass (Instance)")
                            {
                                // Shader.Find looks the shader up by name among those the running
                                // game has, replacing the material's current shader object with
                                // that one.
                                mat.shader = Shader.Find(mat.shader.name);
                            }
                        }
                    }
                }
            }
        }
    }
}
