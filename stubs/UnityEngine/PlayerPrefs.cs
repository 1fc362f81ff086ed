// Stand-in for Unity's UnityEngine.PlayerPrefs (kept in "PlayerPrefs.txt" under persistentDataPath; written by Save).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine.StandIn;

namespace UnityEngine
{
	/// <summary>
	/// Holds only int values in a dictionary that is loaded lazily from a tab-separated text file.
	/// That dictionary is reloaded, dropping unsaved changes, whenever persistentDataPath changes,
	/// and is written back only by Save. Unity keeps prefs in platform storage and also writes them
	/// when the application quits.
	/// </summary>
	public static class PlayerPrefs
	{
		const string FileName = "PlayerPrefs.txt";

		static Dictionary<string, int> s_Values;
		static string s_LoadedFrom;

		public static int GetInt(string key, int defaultValue)
		{
			int value;
			return Values.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Values[key] = value;
		}

		// One line a key: type letter i, tab, escaped key, tab, value.
		public static void Save()
		{
			StringBuilder text = new StringBuilder();
			foreach (KeyValuePair<string, int> entry in Values)
			{
				text.Append("i\t").Append(Escape(entry.Key)).Append('\t').Append(entry.Value.ToString(CultureInfo.InvariantCulture)).Append('\n');
			}
			File.WriteAllText(Path.Combine(s_LoadedFrom, FileName), text.ToString(), new UTF8Encoding(false));
		}

		internal static void ClearCache()
		{
			s_Values = null;
			s_LoadedFrom = null;
		}

		// Loaded lazily from the current persistentDataPath (again when that path changes).
		static Dictionary<string, int> Values
		{
			get
			{
				string folder = Engine.PersistentDataPath;
				if (s_Values == null || s_LoadedFrom != folder)
				{
					s_Values = Load(Path.Combine(folder, FileName));
					s_LoadedFrom = folder;
				}
				return s_Values;
			}
		}

		static Dictionary<string, int> Load(string path)
		{
			Dictionary<string, int> values = new Dictionary<string, int>();
			if (!File.Exists(path))
			{
				return values;
			}
			foreach (string line in File.ReadAllText(path, Encoding.UTF8).Split('\n'))
			{
				string[] parts = line.Split('\t');
				if (parts.Length != 3)
				{
					continue;
				}
				int value;
				if (parts[0] == "i" && int.TryParse(parts[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
				{
					values[Unescape(parts[1])] = value;
				}
			}
			return values;
		}

		static string Escape(string text)
		{
			return text.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		static string Unescape(string text)
		{
			StringBuilder result = new StringBuilder(text.Length);
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				if (c == '\\' && i + 1 < text.Length)
				{
					char next = text[++i];
					result.Append(next == 't' ? '\t' : next == 'n' ? '\n' : next == 'r' ? '\r' : next);
				}
				else
				{
					result.Append(c);
				}
			}
			return result.ToString();
		}
	}
}
