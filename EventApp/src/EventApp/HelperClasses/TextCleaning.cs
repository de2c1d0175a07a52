using System.Globalization;

namespace EventApp.HelperClasses
{
    /// <summary>
    /// Text as the server sends it, made fit to show.
    /// </summary>
    public static class TextCleaning
    {
        /// <summary>
        /// The character a hexadecimal code names, e.g. "f07b" gives the icon font's folder glyph
        /// "\uf07b"; text that is not a hexadecimal code comes back as it is.
        /// </summary>
        public static string ConvertHexStringToString(string hex)
        {
            if (int.TryParse(hex?.Trim(), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int code) && code >= 0 && code <= 0x10FFFF && (code < 0xD800 || code > 0xDFFF))
            {
                return char.ConvertFromUtf32(code);
            }
            return hex;
        }
    }
}
