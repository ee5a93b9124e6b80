/*
 * After Mast.AttachInitialSail runs, each sail in that mast's sails list has its material shaders
 * re-resolved through Main.UpdateShaders.
 */
using HarmonyLib;
using UnityEngine;

namespace exploration
{
    [HarmonyPatch(typeof(Mast))]
    public class OpaqueSailPatch
    {
        [HarmonyPostfix]
        [HarmonyPatch("AttachInitialSail")]
        public static void Postfix(Mast __instance)
        {
            foreach (GameObject sail in __instance.sails) 
            {
                Main.UpdateShaders(sail.transform);
            }
        }
    }
}
