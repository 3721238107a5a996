/*
 * Holds the mod's shared static state: MelonPreferences entries that map a string key to a bool
 * flag, plus the current game seed and the open app object.
 */
using MelonLoader;
using System.Collections.Generic;
using UnityEngine;

namespace WagesManager;

public static class Config {
    //melonpreferences
    public static MelonPreferences_Category mod_config;
    public static MelonPreferences_Entry<Dictionary<string, bool>> autopay_locations;
    public static MelonPreferences_Entry<Dictionary<string, bool>> autopay_employees;
    public static MelonPreferences_Entry<Dictionary<string, bool>> disabled_beds;
    public static MelonPreferences_Entry<Dictionary<string, bool>> overtime_enabled;

    //helpers
    public static string game_seed = "default";
    /// <summary>
    /// Patch_InputBlock only blocks exit input while this is set and active.
    /// </summary>
    public static GameObject current_app = null;
}
