using System;
using System.Globalization;
using VB = Microsoft.VisualBasic.CompilerServices;

namespace TSMS_API.Web._VB
{
    /// <summary>
    /// Visual Basic's conversions, handed on to Microsoft.VisualBasic; TryParseDate is internal
    /// there, so it is written here the way ToDate parses.
    /// </summary>
    public sealed class Conversions
    {
        public static float ToSingle(string Value) => VB.Conversions.ToSingle(Value);
        public static float ToSingle(object Value) => VB.Conversions.ToSingle(Value);
        public static int ToInteger(string Value) => VB.Conversions.ToInteger(Value);
        public static int ToInteger(object Value) => VB.Conversions.ToInteger(Value);
        public static string ToString(object Value) => VB.Conversions.ToString(Value);
        public static string ToString(double Value) => VB.Conversions.ToString(Value);
        public static string ToString(DateTime Value) => VB.Conversions.ToString(Value);

        public static DateTime ToDate(string Value) => VB.Conversions.ToDate(Value);

        /// <summary>
        /// Parses in the current culture after mapping full-width digits; a date literal's
        /// enclosing '#' marks are allowed.
        /// </summary>
        internal static bool TryParseDate(string Value, ref DateTime Result)
        {
            if (Value == null) return false;
            string text = Value.Trim();
            if (text.Length > 1 && text[0] == '#' && text[text.Length - 1] == '#')
                text = text.Substring(1, text.Length - 2);
            CultureInfo culture = Utils.GetCultureInfo();
            return DateTime.TryParse(Utils.ToHalfwidthNumbers(text, culture), culture,
                DateTimeStyles.AllowWhiteSpaces | DateTimeStyles.NoCurrentDateDefault, out Result);
        }
    }
}
