/*
 * Helpers that group thousands with spaces, turn meters into waves of 1000, and test for screens
 * at least twice as tall as wide.
 */
using System.Globalization;
using UnityEngine;

public static class PlanetTools
{
    static readonly NumberFormatInfo s_spacedThousands = new NumberFormatInfo { NumberGroupSeparator = " " };

    public static string GetReadableInt(int value)
    {
        // For example, 1234567 becomes "1 234 567".
        return value.ToString("#,0", s_spacedThousands);
    }

    public static int WaveFromMeter(int meter)
    {
        // Integer division, so 2500 m gives wave 2.
        return meter / 1000;
    }

    public static bool IsIphoneX()
    {
        return Screen.height >= 2 * Screen.width;
    }
}
