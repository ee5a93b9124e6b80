/*
 * Changes steering and shipyard behaviour for the spawned Asturias and its rudder parts. The
 * whipstaff prefix replaces the wheel-angle calculation for that boat and moves the whipstaff
 * along its track. The shipyard-installer patches hide the rudder graphics fix of the option being
 * replaced and show the new one. The static index remembers which part slot was last changed so a
 * later order reset can set visibility for every option in that slot. Steering input is zeroed on
 * every wheel of a ship admitted to a shipyard.
 */
using BepInEx;
using UnityEngine;
using HarmonyLib;
using System.Collections.Generic;

namespace exploration
{
    internal class RudderPatches
    {
		/// <summary>
		/// -1 means no slot pending; set by the ChangeOrderedOption prefix and cleared by the
		/// ResetOrder postfix.
		/// </summary>
		public static int index = -1;

		public static class GPButtonSteeringWheelPatches
		{
			[HarmonyPrefix]
			[HarmonyPatch("RudderToWheelAngle")]
			public static bool RudderToWheelAnglePatch(GPButtonSteeringWheel __instance, Rudder ___rudder, ref float __result)
			{
				// Any other wheel returns true, so the game's own method runs.
				if (__instance.name == "whipstaff" && __instance.attachedRudder.connectedBody.name == "BOAT ASTURIAS (227)(Clone)")
				{
					// The rudder magnitude is clamped to 30 and mapped piecewise in three
					// 10-degree bands, with the sign put back afterwards. Example: currentAngle
					// -15 falls in the second band with t = 0.5, giving attachAngle -30 and
					// attachPos 3.785.
					float rudderAngle = Mathf.Abs(___rudder.currentAngle);
					bool negative = ___rudder.currentAngle < 0f;
					if (rudderAngle > 30f)
						rudderAngle = 30f;
					float attachAngle = 0f;
					float attachPos = 0f;
					if (rudderAngle <= 10f)
					{
						attachAngle = Mathf.Lerp(0f, 20f, rudderAngle / 10f) * (negative ? -1 : 1);
						attachPos = Mathf.Lerp(4.03f, 4.01f, rudderAngle / 10f);
					}
					else if (rudderAngle <= 20f)
					{
						attachAngle = Mathf.Lerp(20f, 40f, (rudderAngle - 10f) / 10f) * (negative ? -1 : 1);
						attachPos = Mathf.Lerp(4.01f, 3.56f, (rudderAngle - 10f) / 10f);
					}
					else if (rudderAngle <= 30f)
					{						
						attachAngle = Mathf.Lerp(40f, 67.5f, (rudderAngle - 20f) / 10f) * (negative ? -1 : 1);
						attachPos = Mathf.Lerp(3.56f, 3f, (rudderAngle - 20f) / 10f);
					}
					// Only the z of the local position follows the rudder; returning false skips
					// the original method and uses __result as the wheel angle.
					__instance.transform.localPosition = new Vector3(-7.399f, 0f, attachPos);
					__result = attachAngle;
            		return false;
				}
				return true;
			}
		}

		public static class ShipyardPartsInstallerPatches
		{
			[HarmonyPrefix]
			[HarmonyPatch("ChangeOrderedOption")]
			public static void Prefix(int partIndex, BoatPartsOrder ___currentOrder, BoatCustomParts ___currentParts)
			{
				// The prefix runs before the option changes, so this is the old choice, whose
				// rudder fix is hidden; the postfix reads the new choice and shows its fix.
				int index = ___currentOrder.orderedOptions[partIndex];
				GameObject part = ___currentParts.availableParts[partIndex].partOptions[index].gameObject;
				GPButtonSteeringWheel whipstaff = part.GetComponentInChildren<GPButtonSteeringWheel>(true);
				if (whipstaff)
				{
					Transform graphicsfix = whipstaff.attachedRudder.gameObject.GetComponent<Rudder>().rudderGraphicsFix;
					if (graphicsfix)
					{
						Debug.Log("Disabing rudder connected to: " + whipstaff.gameObject.name);
						graphicsfix.gameObject.SetActive(false);
					}
				}
				RudderPatches.index = partIndex;
			}

			[HarmonyPostfix]
			[HarmonyPatch("ChangeOrderedOption")]
			public static void Postfix(int partIndex, BoatPartsOrder ___currentOrder, BoatCustomParts ___currentParts)
			{
				int index = ___currentOrder.orderedOptions[partIndex];
				GameObject part = ___currentParts.availableParts[partIndex].partOptions[index].gameObject;
				GPButtonSteeringWheel whipstaff = part.GetComponentInChildren<GPButtonSteeringWheel>(true);
				if (whipstaff)
				{
					Transform graphicsfix = whipstaff.attachedRudder.gameObject.GetComponent<Rudder>().rudderGraphicsFix;
					if (graphicsfix)
					{
						Debug.Log("Enabling rudder connected to: " + whipstaff.gameObject.name);
						graphicsfix.gameObject.SetActive(true);
					}
				}
			}

			[HarmonyPostfix]
			[HarmonyPatch("ResetOrder")]
			public static void ResetOrderPostfix(BoatPartsOrder ___currentOrder, BoatCustomParts ___currentParts)
			{
				// Only the slot from the most recent change is fixed up: the option the reset
				// order selects is shown and every other option in that slot is hidden.
				if (RudderPatches.index > -1)
				{
					int index = ___currentOrder.orderedOptions[RudderPatches.index];
					List<BoatPartOption> options = ___currentParts.availableParts[RudderPatches.index].partOptions;
					for (int i = 0; i < options.Count; i++)
					{
						GameObject part = options[i].gameObject;
						GPButtonSteeringWheel whipstaff = part.GetComponentInChildren<GPButtonSteeringWheel>(true);
						if (whipstaff)
						{
							Transform graphicsfix = whipstaff.attachedRudder.gameObject.GetComponent<Rudder>().rudderGraphicsFix;
							if (graphicsfix)
							{
								graphicsfix.gameObject.SetActive(i == index);
							}
						}
					}
					RudderPatches.index = -1;
				}
			}
		}

		public static class ShipyardPatches
		{
			[HarmonyPostfix]
			[HarmonyPatch("AdmitShip")]
			public static void Postfix(Shipyard __instance, GameObject ship)
			{
				// Includes inactive wheels.
				GPButtonSteeringWheel[] gPButtonSteeringWheels = ship.GetComponentsInChildren<GPButtonSteeringWheel>(true);
				foreach (GPButtonSteeringWheel steeringWheel in gPButtonSteeringWheels)
				{
					steeringWheel.currentInput = 0f;
				}
			}
		}
	}
}
