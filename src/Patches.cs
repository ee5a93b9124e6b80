/*
 * Loads two boat prefabs from an asset bundle named "exploration" that sits beside the plugin's
 * assembly, and spawns them under the floating origin manager when it starts. Each spawned boat
 * then has its embark walk object moved under the scene's "walk cols" object, its material shaders
 * rebound, its rotation set and its mooring ropes tied to existing dock points. The static fields
 * carry the loaded assets and the spawned instances between these steps. A separate postfix on
 * Mast rebinds shaders again whenever a sail is attached to either spawned boat.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using HarmonyLib;

namespace exploration
{
    internal class Patches
    {
		/// <summary>
		/// Santa Maria prefab, its spawned instance and its walk object; StartPatch fills the
		/// instance and walk fields.
		/// </summary>
		public static GameObject santa;
		public static GameObject santaAsset;
		public static GameObject embarkSanta;

		public static GameObject asturias;
		public static GameObject asturiasAsset;
		public static GameObject embarkAsturias;

		/// <summary>
		/// True after the bundle file was found and loaded, false when it was missing.
		/// </summary>
		public static bool aoeInstalled;

		/// <summary>
		/// If the bundle file is missing, it only logs an error and leaves both asset fields as
		/// they were (null on a first run), so StartPatch skips both boats.
		/// </summary>
		private static void LoadAssets()
		{
			string aoeLocation = Assembly.GetExecutingAssembly().Location;
			string aoeDirectory = Path.GetDirectoryName(aoeLocation);
			if (!File.Exists(Path.Combine(aoeDirectory, "exploration")))
			{
				Debug.LogError("Age of Exploration not installed correctly");
				aoeInstalled = false;
			}
			else
			{
				AssetBundle assetBundle = AssetBundle.LoadFromFile(Path.Combine(aoeDirectory, "exploration"));
				santaAsset = assetBundle.LoadAsset("Assets/Exploration/BOAT SANTA MARIA (222).prefab") as GameObject;
				asturiasAsset = assetBundle.LoadAsset("Assets/Exploration/BOAT ASTURIAS (227).prefab") as GameObject;
				// Passing false frees the bundle but keeps the objects already loaded from it, so
				// both prefab fields stay usable for Instantiate.
				assetBundle.Unload(false);
				aoeInstalled = true;
			}
		}

		/// <summary>
		/// Takes inactive children too. Each material's shader is replaced by whatever Shader.Find
		/// returns for the same shader name.
		/// </summary>
		private static void UpdateShaders(Transform root)
		{
			//go through every renderer in the prefab and make sure all materials have their proper shaders
			Renderer[] renderers = root.GetComponentsInChildren<Renderer>(true);
			foreach (Renderer renderer in renderers)
			{
				foreach (Material material in renderer.materials)
				{
					if (material != null && material.shader != null)
					{
						// Unity appends " (Instance)" to materials read through
						// renderer.materials, so this skips the material named glass.
						if (material.name != "glass (Instance)")
						{
							material.shader = Shader.Find(material.shader.name);
						}
					}
				}
			}
		}

		public static class FloatingOriginManagerPatches
		{
			[HarmonyPrefix]
			[HarmonyPatch("Start")]
			public static void StartPatch(FloatingOriginManager __instance)
			{
				// Only the manager on the object named "_shifting world" spawns boats, and
				// LoadAssets runs each time this happens.
				if (__instance.name == "_shifting world")
				{
					Patches.LoadAssets();

					if (santaAsset)
					{
						// Each boat has its own try block, so an exception while setting up one is
						// logged and the other is still spawned.
						try
						{
							santa = UnityEngine.Object.Instantiate(santaAsset, __instance.transform);
							// The walk object is looked up by name across the whole scene and
							// placed 100 units along x from the Asturias one (-450 vs -550).
							embarkSanta = GameObject.Find("WALK boat santa maria");
							Transform walkCols = GameObject.Find("walk cols").transform;
							embarkSanta.transform.SetParent(walkCols);
							embarkSanta.transform.localPosition = new Vector3(-450f, 0f, -200f);
                            UpdateShaders(santa.transform);
                            santa.transform.localRotation = Quaternion.Euler(0f, -104f, 0f);
							// GameObject.Find with a slash-separated path matches by hierarchy
							// path.
							Transform mooringFront = GameObject.Find("island 21 M (Siren Song)/dock_mooring M (3)").transform;
							Transform mooringBack = GameObject.Find("island 21 M (Siren Song)/dock_mooring M (2)").transform;
							santa.GetComponent<BoatMooringRopes>().mooringFront = mooringFront;
							santa.GetComponent<BoatMooringRopes>().mooringBack = mooringBack;
							Debug.LogWarning("[Age of Exploration] Santa Maria loaded");
						}
						catch (Exception arg)
						{
							Debug.LogError(string.Format("[Age of Exploration] Could not load Santa Maria due to exception:\n{0}", arg));
						}
					}

					if (asturiasAsset)
					{
						try
						{
							asturias = UnityEngine.Object.Instantiate(asturiasAsset, __instance.transform);
							embarkAsturias = asturias.transform.Find("WALK boat asturias").gameObject;
							Transform walkCols = GameObject.Find("walk cols").transform;
							embarkAsturias.transform.SetParent(walkCols);
							embarkAsturias.transform.localPosition = new Vector3(-550f, 0f, -200f);
							UpdateShaders(asturias.transform);
							asturias.transform.localRotation = Quaternion.Euler(0f, 85f, 0f);
							Transform boatModel = asturias.GetComponent<BoatRefs>().boatModel;
							BoatEmbarkCollider embarkCol = boatModel.transform.Find("embark (player)").gameObject.GetComponent<BoatEmbarkCollider>();
							// Two gunports open to 135 and two doors to 120; each door gets its
							// angle, boat model and embark collider before Setup is called.
							GPButtonCustomDoor doorLGP = asturias.transform.Find("boat asturias/structure_container/TRIM/gunport (1)").gameObject.AddComponent<GPButtonCustomDoor>();
							doorLGP.angle = 135;
							doorLGP.importedActualBoat = boatModel;
							doorLGP.embarkCol = embarkCol;
							doorLGP.Setup();
							GPButtonCustomDoor doorRGP = asturias.transform.Find("boat asturias/structure_container/TRIM/gunport (2)").gameObject.AddComponent<GPButtonCustomDoor>();
							doorRGP.angle = 135;
							doorRGP.importedActualBoat = boatModel;
							doorRGP.embarkCol = embarkCol;
							doorRGP.Setup();
							GPButtonCustomDoor doorRL = asturias.transform.Find("boat asturias/structure_container/TRIM/door (1)").gameObject.AddComponent<GPButtonCustomDoor>();
							doorRL.angle = 120;
							doorRL.importedActualBoat = boatModel;
							doorRL.embarkCol = embarkCol;
							doorRL.Setup();
							GPButtonCustomDoor doorRR = asturias.transform.Find("boat asturias/structure_container/TRIM/door (2)").gameObject.AddComponent<GPButtonCustomDoor>();
							doorRR.angle = 120;
							doorRR.importedActualBoat = boatModel;
							doorRR.embarkCol = embarkCol;
							doorRR.Setup();
							Transform mooringFront = GameObject.Find("island 19 M (Eastwind)/dock_mooring M (1)").transform;
							Transform mooringBack = GameObject.Find("island 19 M (Eastwind)/dock_mooring M").transform;
							asturias.GetComponent<BoatMooringRopes>().mooringFront = mooringFront;
							asturias.GetComponent<BoatMooringRopes>().mooringBack = mooringBack;
							Debug.LogWarning("[Age of Exploration] Asturias loaded");
						}
						catch (Exception arg)
						{
							Debug.LogError(string.Format("[Age of Exploration] Could not load Asturias due to exception:\n{0}", arg));
						}
					}
				}
			}
		}

		[HarmonyPatch(typeof(Mast))]
		public static class MastPatches
		{
			[HarmonyPostfix]
			[HarmonyPatch("AttachSailToMast")]
			public static void AttachSailToMastPatch(Mast __instance)
			{
				// Instantiate appends "(Clone)" to the prefab name, so this matches only the two
				// boats spawned above.
				if (__instance.shipRigidbody.name == "BOAT SANTA MARIA (222)(Clone)" || __instance.shipRigidbody.name == "BOAT ASTURIAS (227)(Clone)")
				{
					UpdateShaders(__instance.transform);
				}
			}
        }
	}
}
