/*
 * Harmony patches linking steering wheels, rudder graphics and the shipyard. One prefix replaces
 * the wheel-angle mapping for a single whipstaff and also slides that whipstaff along its local z
 * axis. The shipyard patches hide a wheel's rudderGraphicsFix before ChangeOrderedOption and show
 * the ordered one after it, recording the changed part in the static index so a later ResetOrder
 * can set visibility for every option of that part. Admitting a ship to the shipyard zeroes the
 * input of all its wheels.
 */
using HarmonyLib;
using UnityEngine;
using System.Collections.Generic;

namespace exploration
{
    class RudderPatch
    {
        /// <summary>
        /// Part index of the last ChangeOrderedOption call, or -1 when no ResetOrder clean-up is
        /// pending; only the most recent index is kept.
        /// </summary>
        public static int index = -1;
        [HarmonyPatch(typeof(GPButtonSteeringWheel))]
        public static class GPButtonSteeringWheelPatches
        {
            [HarmonyPrefix]
            [HarmonyPatch("RudderToWheelAngle")]
            public static bool RudderToWheelAnglePatch(GPButtonSteeringWheel __instance, Rudder ___rudder, ref float __result)
            {
                // Any other wheel returns true, so the original method computes its angle.
                if (__instance.name == "whipstaff" && __instance.attachedRudder.connectedBody.name == "BOAT ASTURIAS (227)(Clone)")
                {
                    float rudderAngle = Mathf.Abs(___rudder.currentAngle);
                    bool negativeAngle = ___rudder.currentAngle < 0;
                    if (rudderAngle > 30) rudderAngle = 30;
                    float wheelAngle = 0;
                    float whipZ = 0;
                    // Piecewise linear map of the clamped rudder angle: currentAngle -15 falls in
                    // the second band with t = 0.5, giving wheelAngle -30 and whipZ about 3.785.
                    if (rudderAngle <= 10)
                    {
                        wheelAngle = Mathf.Lerp(0, 20, rudderAngle / 10) * (negativeAngle ? -1 : 1);
                        whipZ = Mathf.Lerp(4.03f, 4.01f, rudderAngle / 10);
                    }
                    else if (rudderAngle <= 20)
                    {
                        wheelAngle = Mathf.Lerp(20, 40, (rudderAngle - 10) / 10) * (negativeAngle ? -1 : 1);
                        whipZ = Mathf.Lerp(4.01f, 3.56f, (rudderAngle - 10) / 10);
                    }
                    else if (rudderAngle <= 30)
                    {
                        wheelAngle = Mathf.Lerp(40, 67.5f, (rudderAngle - 20) / 10) * (negativeAngle ? -1 : 1);
                        whipZ = Mathf.Lerp(3.56f, 3f, (rudderAngle - 20) / 10);
                    }
                    __instance.transform.localPosition = new Vector3(-7.399f, 0, whipZ);
                    __result = wheelAngle;
                    // False skips the original RudderToWheelAngle, so __result stands as set here.
                    return false;
                }
                else return true;
            }
        }
        [HarmonyPatch(typeof(ShipyardPartsInstaller))]
        public static class ShipyardPartsInstallerPatches
        {
            [HarmonyPrefix]
            [HarmonyPatch("ChangeOrderedOption")]
            public static void Prefix(int partIndex, BoatPartsOrder ___currentOrder, BoatCustomParts ___currentParts)
            {
                // Read before the original runs, so this hides the fix belonging to the option
                // being replaced.
                int orderedOption = ___currentOrder.orderedOptions[partIndex];
                GameObject go = ___currentParts.availableParts[partIndex].partOptions[orderedOption].gameObject;
                GPButtonSteeringWheel wheel = go.GetComponentInChildren<GPButtonSteeringWheel>(true);
                if (wheel)
                {
                    Transform graphicsFix = wheel.attachedRudder.gameObject.GetComponent<Rudder>().rudderGraphicsFix;
                    if (graphicsFix)
                    {
                        Debug.Log("Disabing rudder connected to: " + wheel.gameObject.name);
                        graphicsFix.gameObject.SetActive(false);
                    }
                }
                RudderPatch.index = partIndex;
            }

            [HarmonyPostfix]
            [HarmonyPatch("ChangeOrderedOption")]
            public static void Postfix(int partIndex, BoatPartsOrder ___currentOrder, BoatCustomParts ___currentParts)
            {
                // Read again after the original has run, so the fix enabled here belongs to
                // whichever option is ordered now.
                int orderedOption = ___currentOrder.orderedOptions[partIndex];
                GameObject go = ___currentParts.availableParts[partIndex].partOptions[orderedOption].gameObject;
                GPButtonSteeringWheel wheel = go.GetComponentInChildren<GPButtonSteeringWheel>(true);
                if (wheel)
                {
                    Transform graphicsFix = wheel.attachedRudder.gameObject.GetComponent<Rudder>().rudderGraphicsFix;
                    if (graphicsFix)
                    {
                        Debug.Log("Enabling rudder connected to: " + wheel.gameObject.name);
                        graphicsFix.gameObject.SetActive(true);
                    }
                }
            }

            [HarmonyPostfix]
            [HarmonyPatch("ResetOrder")]
            public static void ResetOrderPostfix(BoatPartsOrder ___currentOrder, BoatCustomParts ___currentParts)
            {
                if (RudderPatch.index > -1)
                {
                    int orderedOption = ___currentOrder.orderedOptions[RudderPatch.index];
                    List<BoatPartOption> boatPartOptions = ___currentParts.availableParts[RudderPatch.index].partOptions;
                    // Every option of the part is visited so only the ordered one ends with its
                    // fix active, whatever had been shown before.
                    for (int i = 0; i < boatPartOptions.Count; i++)
                    {
                        GameObject go = boatPartOptions[i].gameObject;
                        GPButtonSteeringWheel wheel = go.GetComponentInChildren<GPButtonSteeringWheel>(true);
                        if (wheel)
                        {
                            Transform graphicsFix = wheel.attachedRudder.gameObject.GetComponent<Rudder>().rudderGraphicsFix;
                            if (graphicsFix)
                            {
                                graphicsFix.gameObject.SetActive(i == orderedOption);
                            }
                        }
                    }
                    RudderPatch.index = -1;
                }
            }
        }

        [HarmonyPatch(typeof(Shipyard))]
        public static class ShipyardPatches
        {
            [HarmonyPostfix]
            [HarmonyPatch("AdmitShip")]
            public static void Postfix(Shipyard __instance, GameObject ship)
            {
                // The true argument includes wheels on inactive objects.
                GPButtonSteeringWheel[] wheels = ship.GetComponentsInChildren<GPButtonSteeringWheel>(true);
                foreach (GPButtonSteeringWheel wheel in wheels)
                {
                    wheel.currentInput = 0;
                }
            }
        }

    }
}
