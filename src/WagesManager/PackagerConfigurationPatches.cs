/*
 * A Harmony postfix forces PackagerConfiguration.ShouldSave to return true, so the game's save
 * check treats every packager configuration as needing to be saved.
 */
using HarmonyLib;
using Il2CppScheduleOne.Dialogue;
using Il2CppScheduleOne.DevUtilities;
using Il2CppScheduleOne.Employees;
using Il2CppScheduleOne.GameTime;
using Il2CppScheduleOne.Management;
using UnityEngine;

namespace WagesManager;

[HarmonyPatch(typeof(PackagerConfiguration))]
public class PackagerConfigurationPatches {

    [HarmonyPatch(nameof(PackagerConfiguration.ShouldSave))]
    [HarmonyPostfix]
    private static void PackagerConfiguration_ShouldSave(PackagerConfiguration __instance, ref bool __result) {
        // This replaces the original's return value after the original has run.
        __result = true;
    }
}
