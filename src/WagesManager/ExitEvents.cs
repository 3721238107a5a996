/*
 * Keeps a list of callbacks that run when exit input is intercepted. They run in list order, and
 * one that throws is logged without stopping the rest.
 */
using MelonLoader;
using System;
using System.Collections.Generic;

namespace WagesManager;

public static class ExitEvents {
    public static List<Action> callbacks = new List<Action>();

    public static void Register(Action callback) => callbacks.Add(callback);

    public static void Unregister(Action callback) => callbacks.Remove(callback);

    public static void Trigger() {
        for (int i = 0; i < callbacks.Count; i++) {
            try { callbacks[i](); } catch (Exception e) { MelonLogger.Error($"Error in exit event: {e}"); }
        }
    }
}
