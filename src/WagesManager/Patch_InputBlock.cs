/*
 * A Harmony prefix on GameInput.Exit: while Config.current_app is active, exit input triggers the
 * ExitEvents callbacks instead.
 */
using HarmonyLib;
using Il2CppScheduleOne;
using Il2CppScheduleOne.DevUtilities;
using UnityEngine;

namespace WagesManager;

[HarmonyPatch(typeof(GameInput), "Exit")]
class Patch_InputBlock {
    static bool Prefix(ExitType type) {
        if (Config.current_app == null || !Config.current_app.active)
            return true;

        ExitEvents.Trigger();
        // Returning false skips the game's own exit handling.
        return false;
    }
}
