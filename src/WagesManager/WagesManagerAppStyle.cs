/*
 * The colour palette for the mod's app UI, held as static Color fields.
 */
using UnityEngine;

namespace WagesManager;

public static class WagesManagerAppStyle {
    /// <summary>
    /// Converts 0–255 channel values to Unity's 0–1 floats, with alpha defaulting to opaque. For
    /// example, (7, 83, 136) becomes about (0.027, 0.325, 0.533).
    /// </summary>
    public static Color RGBA2P(float r, float g, float b, float a = 255f) { return new Color(r / 255f, g / 255f, b / 255f, a / 255f); }
    public static Color BACKGROUND_COLOR = new Color(0.11f, 0.11f, 0.11f, 1f);
    public static Color TEXT_COLOR = new Color(0.9f, 0.9f, 0.9f, 1f);
    public static Color BUTTON_COLOR = RGBA2P(7f, 83f, 136f, 255f);
    public static Color BUTTON_TEXT_COLOR = new Color(0.1f, 0.1f, 0.1f, 1f);
    public static Color ACCENT_COLOR = new Color(0.49f, 0.251f, 0.098f, 1f);
    public static Color ROW_BACKGROUND_COLOR = new Color(0.16f, 0.16f, 0.16f, 1f);
    public static Color BUTTON_COLOR_GREEN = new Color(0.094f, 0.592f, 0.059f, 1f);
    public static Color BUTTON_COLOR_RED = new Color(0.604f, 0.122f, 0.122f, 1f);
}
