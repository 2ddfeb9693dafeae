/*
 * Formats a station value as whole thousands plus a remainder.
 */
using System;
using TSMS_API.Web._VB;

namespace TSMS_API.Web._Misc
{
    public class TSMS_Mod
    {
        public struct KeyValue
        {
            public int id;
            public string value;
        }

        public static string GetStaStr(float sta)
        {
            // Floor then split: 12345.678 gives 12 and 345.68 after rounding to two decimals, so
            // "12 + 345.68"; -250 gives "-1 + 750".
            int thousands = (int)Math.Round(Math.Floor(sta / 1000));
            float remainder = Conversions.ToSingle(
                Strings.FormatNumber(
                    sta - thousands * 1000, 2, TriState.UseDefault, TriState.UseDefault, TriState.UseDefault)
            );
            return thousands.ToString() + " + " + remainder.ToString();
        }
    }
}
