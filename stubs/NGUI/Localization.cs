// Stand-in for NGUI (UI plug-in): Localization. Reads `Localization/<language>.txt` next to the
// program (AppContext.BaseDirectory): UTF-8, one `key = value` per line, `//` comments, `\n` = newline.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public static class Localization
{
	static readonly object sync = new object();
	static Dictionary<string, string> table;
	static string current = "English";

	/// <summary>Current language; setting it loads that language's file.</summary>
	public static string language
	{
		get { return current; }
		set
		{
			lock (sync)
			{
				current = value;
				table = Load(value);
			}
		}
	}

	/// <summary>The text for key in the current language, or the key itself when the file lacks it.</summary>
	public static string Get(string key)
	{
		if (key == null)
		{
			return null;
		}
		Dictionary<string, string> t;
		lock (sync)
		{
			if (table == null)
			{
				table = Load(current);
			}
			t = table;
		}
		string value;
		return t.TryGetValue(key, out value) ? value : key;
	}

	static Dictionary<string, string> Load(string lang)
	{
		var result = new Dictionary<string, string>(StringComparer.Ordinal);
		string path = Path.Combine(AppContext.BaseDirectory, "Localization", lang + ".txt");
		if (!File.Exists(path))
		{
			Debug.LogWarning("Localization: no file for language '" + lang + "' at " + path);
			return result;
		}
		foreach (string raw in File.ReadAllLines(path, Encoding.UTF8))
		{
			string line = raw.Trim();
			if (line.Length == 0 || line.StartsWith("//", StringComparison.Ordinal))
			{
				continue;
			}
			int eq = line.IndexOf('=');
			if (eq < 0)
			{
				continue;
			}
			string key = line.Substring(0, eq).Trim();
			string value = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
			result[key] = value;
		}
		return result;
	}
}
