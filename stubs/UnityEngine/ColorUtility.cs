// Stand-in for Unity's UnityEngine.ColorUtility (engine stand-in; HTML colour strings).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	/// <summary>
	/// Accepts a '#' followed by 3, 4, 6 or 8 hex digits, or a known name matched
	/// case-insensitively; short forms double each digit, so "#F80" becomes "FF8800", and a missing
	/// alpha becomes 255.
	/// </summary>
	public static class ColorUtility
	{
		// The colour names Unity's parser knows, as #RRGGBB.
		private static readonly Dictionary<string, string> Names = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
		{
			{ "red", "FF0000" }, { "cyan", "00FFFF" }, { "blue", "0000FF" }, { "darkblue", "0000A0" },
			{ "lightblue", "ADD8E6" }, { "purple", "800080" }, { "yellow", "FFFF00" }, { "lime", "00FF00" },
			{ "fuchsia", "FF00FF" }, { "white", "FFFFFF" }, { "silver", "C0C0C0" }, { "grey", "808080" },
			{ "black", "000000" }, { "orange", "FFA500" }, { "brown", "A52A2A" }, { "maroon", "800000" },
			{ "green", "008000" }, { "olive", "808000" }, { "navy", "000080" }, { "teal", "008080" },
			{ "aqua", "00FFFF" }, { "magenta", "FF00FF" },
		};

		/// <summary>Parses #RGB, #RGBA, #RRGGBB, #RRGGBBAA or a colour name; on failure color is (0, 0, 0, 0).</summary>
		public static bool TryParseHtmlString(string htmlString, out Color color)
		{
			Color32 c;
			bool ok = TryParse(htmlString, out c);
			color = ok ? (Color)c : new Color(0f, 0f, 0f, 0f);
			return ok;
		}

		private static bool TryParse(string s, out Color32 c)
		{
			c = new Color32(0, 0, 0, 0);
			if (string.IsNullOrEmpty(s))
			{
				return false;
			}
			string hex;
			if (s[0] == '#')
			{
				hex = s.Substring(1);
			}
			else if (!Names.TryGetValue(s, out hex))
			{
				return false;
			}
			for (int i = 0; i < hex.Length; i++)
			{
				if (!Uri.IsHexDigit(hex[i]))
				{
					return false;
				}
			}
			if (hex.Length == 3 || hex.Length == 4)
			{
				string wide = "";
				foreach (char ch in hex)
				{
					wide += new string(ch, 2);
				}
				hex = wide;
			}
			if (hex.Length != 6 && hex.Length != 8)
			{
				return false;
			}
			byte a = hex.Length == 8 ? Hex(hex, 6) : (byte)255;
			c = new Color32(Hex(hex, 0), Hex(hex, 2), Hex(hex, 4), a);
			return true;
		}

		private static byte Hex(string s, int at)
		{
			return byte.Parse(s.Substring(at, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
		}
	}
}
