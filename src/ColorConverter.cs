using System.Globalization;
using UnityEngine;

/// <summary>
/// Colours as "#RRGGBBAA" strings, and the text colours that read on a note's background.
/// </summary>
public class ColorConverter : MonoBehaviour
{
    public string ColorToString(Color color)
    {
        Color32 c = color;
        return $"#{c.r:X2}{c.g:X2}{c.b:X2}{c.a:X2}";
    }

    /// <summary>
    /// Reads "#RRGGBB" or "#RRGGBBAA"; anything else gives white.
    /// </summary>
    public Color StringToColor(string color)
    {
        var hex = (color ?? "").TrimStart('#');
        if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.HexNumber, null, out uint value)) return Color.white;
        if (hex.Length == 6) value = value << 8 | 0xFF;
        return new Color32((byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value);
    }

    /// <summary>
    /// Black on a light background, white on a dark one.
    /// </summary>
    public Color ChangeTextColor(Color background)
    {
        return Luminance(background) > 0.5f ? Color.black : Color.white;
    }

    /// <summary>
    /// A softer grey than the text, on the same rule.
    /// </summary>
    public Color ChangeNameColor(Color background)
    {
        return Luminance(background) > 0.5f ? new Color(0.25f, 0.25f, 0.25f) : new Color(0.85f, 0.85f, 0.85f);
    }

    static float Luminance(Color c) => 0.299f * c.r + 0.587f * c.g + 0.114f * c.b;
}
