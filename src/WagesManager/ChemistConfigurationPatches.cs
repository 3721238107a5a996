/*
 * A Harmony postfix forces ChemistConfiguration.ShouldSave to return true, so the game's save
 * check treats every chemist configuration as needing to be saved.
 */
using HarmonyLib;
using Il2CppScheduleOne.Dialogue;
using Il2CppScheduleOne.DevUtilities;
using Il2CppScheduleOne.Employees;
using Il2CppScheduleOne.GameTime;
using Il2CppScheduleOne.Management;
using UnityEngine;

namespace WagesManager;

[HarmonyPatch(typeof(ChemistConfiguration))]
public class ChemistConfigurationPatches {

    [HarmonyPatch(nameof(ChemistConfiguration.ShouldSave))]
    [HarmonyPostfix]
    private static void ChemistConfiguration_ShouldSave(ChemistConfiguration __instance, ref bool __result) {
        // This overwrites whatever the original returned.
        __result = true;
    }
}
