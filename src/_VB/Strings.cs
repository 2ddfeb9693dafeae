/*
 * Visual Basic runtime helpers: type classification by TypeCode, kernel32 locale-mapping imports,
 * and the Strings class. FormatNumber casts each TriState to the Microsoft.VisualBasic enum by its
 * numeric value, so the two enums must keep matching underlying values. vbLCMapString works on a
 * copy of the characters in managed code and does not call the native imports.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;

namespace TSMS_API.Web._VB
{
    using System.Diagnostics.CodeAnalysis;

    internal class Symbols
    {
        // Methods
        internal static TypeCode GetTypeCode(Type Type)
        {
            // Type.GetTypeCode reports an enum by its underlying type, so an int-based enum counts
            // as numeric. A null Type gives TypeCode.Empty, which is not numeric.
            return Type.GetTypeCode(Type);
        }

        internal static bool IsNumericType(Type Type)
        {
            return IsNumericType(GetTypeCode(Type));
        }

        internal static bool IsNumericType(TypeCode TypeCode)
        {
            switch (TypeCode)
            {
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return true;
            }
            // Boolean, Char, DateTime, String, Object, DBNull and Empty fall through to false;
            // Char is not treated as numeric.
            return false;
        }
    }

    [ComVisible(false), SuppressUnmanagedCodeSecurity]
    internal sealed class UnsafeNativeMethods
    {
        // Methods
        [DllImport("kernel32", CharSet=CharSet.Ansi, SetLastError=true, ExactSpelling=true, EntryPoint="LCMapStringA")]
        [SecurityCritical]
        internal static extern int LCMapStringA(int Locale, int dwMapFlags, [MarshalAs(UnmanagedType.LPArray)] byte[] lpSrcStr, int cchSrc, [MarshalAs(UnmanagedType.LPArray)] byte[] lpDestStr, int cchDest);
        /// <summary>
        /// VBByRefStr passes the strings by reference, so the native call can write its result back
        /// into lpDestStr.
        /// </summary>
        [DllImport("kernel32", CharSet=CharSet.Auto, SetLastError=true, EntryPoint="LCMapString")]
        [SecurityCritical]
        internal static extern int LCMapString(int Locale, int dwMapFlags, [MarshalAs(UnmanagedType.VBByRefStr)] ref string lpSrcStr, int cchSrc, [MarshalAs(UnmanagedType.VBByRefStr)] ref string lpDestStr, int cchDest);
    }
}

namespace TSMS_API.Web._VB
{
    /// <summary>
    /// Visual Basic's string functions, handed on to Microsoft.VisualBasic; vbLCMapString is
    /// internal there, so its half-width mapping is written here.
    /// </summary>
    public sealed class Strings
    {
        public static string FormatNumber(object Expression, int NumDigitsAfterDecimal = -1,
            TriState IncludeLeadingDigit = TriState.UseDefault, TriState UseParensForNegativeNumbers = TriState.UseDefault,
            TriState GroupDigits = TriState.UseDefault)
        {
            // The default of -1 digits and the UseDefault values keep Visual Basic's meaning of
            // taking these settings from the current regional format.
            return Microsoft.VisualBasic.Strings.FormatNumber(Expression, NumDigitsAfterDecimal,
                (Microsoft.VisualBasic.TriState)IncludeLeadingDigit, (Microsoft.VisualBasic.TriState)UseParensForNegativeNumbers,
                (Microsoft.VisualBasic.TriState)GroupDigits);
        }

        /// <summary>
        /// Only LCMAP_HALFWIDTH (0x400000) is mapped: full-width ASCII forms and the ideographic
        /// space become their half-width characters.
        /// </summary>
        internal static string vbLCMapString(System.Globalization.CultureInfo loc, int dwMapFlags, string sSrc)
        {
            // Without the 0x400000 bit, or with null input, the source is returned unchanged. When
            // the bit is set, any other bits are ignored.
            if ((dwMapFlags & 0x400000) == 0 || sSrc == null) return sSrc;
            char[] chars = sSrc.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                // U+FF01 to U+FF5E lie exactly 0xFEE0 above ASCII '!' to '~'. For example,
                // full-width A (U+FF21) minus 0xFEE0 gives U+0041 'A'. The ideographic space has
                // no such offset, so it is mapped on its own, and all other characters are left as
                // they are.
                if (chars[i] >= '\uFF01' && chars[i] <= '\uFF5E') chars[i] = (char)(chars[i] - 0xFEE0);
                else if (chars[i] == '\u3000') chars[i] = ' ';
            }
            return new string(chars);
        }
    }
}
