/*
 * Loads a table of localized strings for the system language, falling back to English, and serves
 * lookups by key through the static Instance. The first Localization to wake survives scene loads,
 * and any later one destroys itself. Until one exists, Instance returns every key unchanged, and a
 * missing key also comes back as itself. LocalizedString holds a key and resolves it when
 * converted to string, optionally formatting it with arguments.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

[System.Serializable]
public class LocalizedString
{
	public string m_value;

	[System.NonSerialized, HideInInspector] public object[] m_arguments;
	[System.NonSerialized, HideInInspector] public bool m_autoFormat;

	public LocalizedString(string label) { m_value = label; }

	public override string ToString()
	{
		if (m_autoFormat)
		{
			try
			{
				// If the arguments don't fit the placeholders in the translated text, the
				// unformatted text is returned instead.
				return string.Format(Localization.Instance[m_value], m_arguments);
			}
			catch (System.FormatException)
			{
				return Localization.Instance[m_value];
			}
		}
		return Localization.Instance[m_value];
	}

	public static implicit operator string(LocalizedString ls) { return ls.ToString(); }
}

public class Localization : MonoBehaviour, ILocalization
{
	public TextAsset m_localization;
	Dictionary<string, string> m_strings = new Dictionary<string, string>();

	static Localization s_instance = null;
	public static ILocalization Instance { get { return s_instance ? s_instance : Dummy.s_instance; } }

	void Awake()
	{
		if (s_instance)
		{
			Destroy(gameObject);
			return;
		}

		s_instance = this;

		m_localization = Resources.Load<TextAsset>("Localization/" + Application.systemLanguage);

		if(m_localization == null){
			m_localization = Resources.Load<TextAsset>("Localization/English");
		}
		m_strings = Read(m_localization.text);
		
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// A line starting with * names a key, and the lines up to the next key form its value, with
	/// trailing whitespace trimmed. Example: "*hello" followed by "Hi" gives hello → Hi. Lines
	/// before the first key are dropped, and a repeated key keeps its last value.
	/// </summary>
	public static Dictionary<string, string> Read(string text)
	{
		StringReader reader = new StringReader(text);
		StringWriter sw = new StringWriter();
		Dictionary<string, string> strings = new Dictionary<string,string>();

		string s = string.Empty;
		string line = reader.ReadLine();
		while (line != null)
		{
			string l = line.Trim();
			if (l.StartsWith("*"))
			{
				if (!string.IsNullOrEmpty(s))
				{
					strings[s.Substring(1)] = sw.ToString().TrimEnd();
				}
				s = l;
				sw.Close();
				sw = new StringWriter();
			}
			else
			{
				sw.WriteLine(line);
			}

			line = reader.ReadLine();
		}

		// Stores the final entry, which no later key line closes.
		if(!string.IsNullOrEmpty(s))
		{
			strings[s.Substring(1)] = sw.ToString().TrimEnd();
		}

		return strings;
	}

	/// <summary>
	/// Writes the format Read parses, with a blank line after each value that Read trims off again.
	/// </summary>
	public static string Write(Dictionary<string, string> strings)
	{
		StringWriter sw = new StringWriter();
		foreach(KeyValuePair<string, string> kvp in strings)
		{
			sw.WriteLine(string.Format("*{0}", kvp.Key));
			sw.WriteLine(kvp.Value);
			sw.WriteLine();
		}
		return sw.ToString();
	}

	public string this[string name]
	{
		get
		{
			string value;
			if (m_strings.TryGetValue(name, out value))
				return value;
			return name;
		}
	}

	public bool HasString(string name)
	{
		return m_strings.ContainsKey(name);
	}

	class Dummy : ILocalization
	{
		public static readonly Dummy s_instance = new Dummy();

		public string this[string value] { get { return value; } }
		public bool HasString(string name) { return false; }
	}
}
