/*
 * Helpers for VB-style numeric text: IsHexOrOctValue spots an "&H" or "&O" prefix after leading
 * spaces and parses the rest as a 64-bit value. Before parsing, ToHalfwidthNumbers turns
 * full-width digits into half-width ones for a few cultures.
 */
using System;
using System.Globalization;
using System.Threading;

namespace TSMS_API.Web._VB
{
	public class Utils
	{
		// Methods
		internal static CultureInfo GetCultureInfo()
		{
			return Thread.CurrentThread.CurrentCulture;
		}

		internal static string ToHalfwidthNumbers(string s, CultureInfo culture)
		{
			// Masking with 0x3ff keeps the primary language ID; only IDs 4, 0x11 and 0x12 are
			// mapped, and every other culture returns s unchanged.
			int localeID = culture.LCID & 0x3ff;
			if (!((localeID == 4) || ((localeID == 0x11) || (localeID == 0x12))))
			{
				return s;
			}
			// 0x400000: LCMAP_HALFWIDTH
			return Strings.vbLCMapString(culture, 0x400000, s);
		}
		
		internal static bool IsHexOrOctValue(string Value, ref long i64Value)
		{
			int index = 0;
			int length = Value.Length;
			// Example: "  &H1F" skips two spaces, sees 'h' and parses "1F" to 31. "&H" alone and
			// "x1" both return false, while "&Q1" throws FormatException, as do bad digits in
			// Convert.
			while ((index < length))
			{
				char ch = Value[index];
				if (((ch == '&') && ((index + 2) < length)))
				{
					ch = char.ToLower(Value[(index + 1)], CultureInfo.InvariantCulture);
					string str = ToHalfwidthNumbers(Value.Substring((index + 2)), GetCultureInfo());
					switch (ch)
					{
						case 'h':
						{
							i64Value = Convert.ToInt64(str, 0x10);
							return true;
						}
						case 'o':
						{
							i64Value = Convert.ToInt64(str, 8);
							return true;
						}
					}
					throw new FormatException();
				}
				if (((ch != ' ') && (ch != '　')))
				{
					return false;
				}
				index++;
			}
			return false;
		}

		/// <summary>
		/// Same scan as the long overload, but the digits are read as unsigned.
		/// </summary>
		internal static bool IsHexOrOctValue(string Value, ref ulong ui64Value)
		{
			int index = 0;
			int length = Value.Length;
			while ((index < length))
			{
				char ch = Value[index];
				if (((ch == '&') && ((index + 2) < length)))
				{
					ch = char.ToLower(Value[(index + 1)], CultureInfo.InvariantCulture);
					string str = ToHalfwidthNumbers(Value.Substring((index + 2)), GetCultureInfo());
					switch (ch)
					{
						case 'h':
						{
							ui64Value = Convert.ToUInt64(str, 0x10);
							return true;
						}
						
						case 'o':
						{
							ui64Value = Convert.ToUInt64(str, 8);
							return true;
						}
						default:
							throw new FormatException();
					}
				}
				if (((ch != ' ') && (ch != '　')))
				{
					return false;
				}
				index++;
			}
			return false;
		}
	}

}
