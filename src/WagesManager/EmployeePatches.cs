/*
 * Takes over the game's employee work checks for saves whose seed has beds disabled or overtime
 * enabled in Config; for any other save, the game's own results stand. In that mode, CanWork
 * requires being paid for today and, unless overtime is on, that it is not yet end of day.
 * GetWorkIssue replaces the original entirely: it reports unpaid status first, then the first
 * listed work issue.
 */
using HarmonyLib;
using Il2CppScheduleOne.Dialogue;
using Il2CppScheduleOne.DevUtilities;
using Il2CppScheduleOne.Employees;
using Il2CppScheduleOne.GameTime;
using UnityEngine;

namespace WagesManager;

[HarmonyPatch(typeof(Employee))]
public class EmployeePatches {
    [HarmonyPatch(nameof(Employee.CanWork))]
    [HarmonyPostfix]
    private static void Employee_CanWork(Employee __instance, ref bool __result) {
        bool beds_disabled = Config.disabled_beds.Value.GetValueOrDefault(Config.game_seed, false);
        bool overtime_enabled = Config.overtime_enabled.Value.GetValueOrDefault(Config.game_seed, false);
        if (beds_disabled || overtime_enabled) {
            // Example: paid at end of day with overtime off gives false, and with overtime on
            // gives true. Unpaid always gives false.
            __result = __instance.PaidForToday && (overtime_enabled || !NetworkSingleton<TimeManager>.Instance.IsEndOfDay);
        }
    }

    [HarmonyPatch(nameof(Employee.GetWorkIssue))]
    [HarmonyPrefix]
    private static bool Employee_GetWorkIssue(Employee __instance, ref bool __result, ref DialogueContainer notWorkingReason) {
        bool beds_disabled = Config.disabled_beds.Value.GetValueOrDefault(Config.game_seed, false);
        bool overtime_enabled = Config.overtime_enabled.Value.GetValueOrDefault(Config.game_seed, false);
        // Returning true lets the original GetWorkIssue run unchanged.
        if (!beds_disabled && !overtime_enabled) return true;

        if (!__instance.PaidForToday) {
            notWorkingReason = __instance.NotPaidDialogue;
            __result = true;
            return false;
        } else if (__instance.TimeSinceLastWorked >= 5 && __instance.WorkIssues.Count > 0) {
            // The template is copied so that editing its nodes leaves the shared template
            // untouched.
            notWorkingReason = GameObject.Instantiate(__instance.WorkIssueDialogueTemplate);
            notWorkingReason.GetDialogueNodeByLabel("ENTRY").DialogueText = __instance.WorkIssues[0].Reason;
            if (!string.IsNullOrEmpty(__instance.WorkIssues[0].Fix)) {
                notWorkingReason.GetDialogueNodeByLabel("FIX").DialogueText = __instance.WorkIssues[0].Fix;
            } else {
                // With no fix text, the entry node gets an empty choice array, so no follow-up
                // option is offered.
                notWorkingReason.GetDialogueNodeByLabel("ENTRY").choices = new Il2CppInterop.Runtime.InteropTypes.Arrays.Il2CppReferenceArray<DialogueChoiceData>(0L);
            }
            __result = true;
            return false;
        } else {
            notWorkingReason = null;
            __result = false;
            return false;
        }
    }
}
