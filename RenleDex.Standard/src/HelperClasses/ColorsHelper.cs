/*
 * Parses hex colour strings to RGB and classifies a colour as dark or light by its weighted
 * brightness.
 */
using System;
using System.Drawing;
using System.Globalization;

namespace RenleDex.Standard.HelperClasses
{
    public class ColorsHelper
    {
        public static bool IsColorDark(string hexCode)
        {
            Color color = GetRGBFromHex(hexCode);

            // Brightness weights green most and blue least. White gives darkness 0 and is light.
            // #808080 gives 1 − 128/255 ≈ 0.498 and is dark. Only colours with darkness at or
            // below 0.2 count as light.
            double darkness = 1 - (0.299 * color.R + 0.587 * color.G + 0.114 * color.B) / 255;
            if (darkness <= 0.2)
            {
                return false;
            }

            return true;
        }

        public static Color GetRGBFromHex(string hexString)
        {
            // Accepts "#RGB", "RGB", "#RRGGBB" and "RRGGBB"; "#f0a" expands to "ff00aa". Null or
            // blank input gives black. Only the first six digits are read, and fewer than six
            // after expansion make Substring throw.
            if (!string.IsNullOrWhiteSpace(hexString) && hexString.IndexOf('#') != -1)
            {
                hexString = hexString.Replace("#", "");
            }

            if (!string.IsNullOrWhiteSpace(hexString) && hexString.Length == 3)
            {
                hexString = string.Concat(hexString[0], hexString[0], hexString[1], hexString[1], hexString[2], hexString[2]);
            }

            int red = 0;
            int green = 0;
            int blue = 0;

            if (!string.IsNullOrWhiteSpace(hexString))
            {
                red = int.Parse(hexString.Substring(0, 2), NumberStyles.AllowHexSpecifier);
                green = int.Parse(hexString.Substring(2, 2), NumberStyles.AllowHexSpecifier);
                blue = int.Parse(hexString.Substring(4, 2), NumberStyles.AllowHexSpecifier);
            }

            return Color.FromArgb(red, green, blue);
        }
    }
}
