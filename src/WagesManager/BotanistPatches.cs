/*
 * A Harmony postfix on Botanist.IsEntityAccessible that makes it report every entity as
 * accessible.
 */
using HarmonyLib;
using Il2CppScheduleOne.Dialogue;
using Il2CppScheduleOne.DevUtilities;
using Il2CppScheduleOne.Employees;
using Il2CppScheduleOne.GameTime;
using UnityEngine;

namespace WagesManager;

[HarmonyPatch(typeof(Botanist))]
public class BotanistPatches {
    [HarmonyPatch(nameof(Botanist.IsEntityAccessible))]
    [HarmonyPostfix]
    private static void Botanist_IsEntityAccessible(Botanist __instance, ref bool __result) {
        // The original method still runs first, and only its return value is replaced.
        __result = true;
    }
}
