/*
 * Visual Basic-style object tests: DBNull detection, null detection, and a date check that accepts
 * DateTime values or strings that Conversions.TryParseDate can parse.
 */
using System;
using System.Security;
using System.Security.Permissions;

namespace TSMS_API.Web._VB
{
    using System.Diagnostics.CodeAnalysis;

    public sealed class Information
    {
        // Methods
        public static bool IsDBNull(object Expression)
        {
            // Null is not DBNull, so only an actual DBNull value counts.
            if (Expression == null)
            {
                return false;
            }
            return (Expression is DBNull);
        }

        public static bool IsNothing(object Expression)
        {
            return (Expression == null);
        }

        public static bool IsDate(object Expression)
        {
            DateTime result;
            result = DateTime.MinValue;
            if (Expression == null)
            {
                return false;
            }
            // A boxed DateTime passes without parsing. Other non-string types, such as numbers,
            // give false, because the as-cast leaves text null.
            if (Expression is DateTime)
            {
                return true;
            }
            string text = Expression as string;
            return ((text != null) && Conversions.TryParseDate(text, ref result));
        }
    }

}
