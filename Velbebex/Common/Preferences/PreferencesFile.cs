/*
 * Keeps preference values as text, by section and key. They are loaded when the object is
 * constructed from an XML file of section and value elements, and Save writes them all back in one
 * document. One lock guards reads, writes and saving.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Velbebex.Common.Preferences
{
	/// <summary>
	/// Values by section and key, kept as text in an XML file: read when the file is opened,
	/// written by Save.
	/// </summary>
	public class PreferencesFile
	{
		/// <summary>
		/// Maps section name to key to text; a missing file leaves it empty.
		/// </summary>
		private readonly Dictionary<string, Dictionary<string, string>> _sections = new Dictionary<string, Dictionary<string, string>>();
		private readonly object _lock = new object();

		public PreferencesFile(string path)
		{
			Path = path;
			if (!File.Exists(path))
				return;
			// A repeated section name keeps the last one read, while a repeated key inside one
			// section makes ToDictionary throw.
			foreach (var section in XDocument.Load(path).Root.Elements("section"))
				_sections[(string)section.Attribute("name")] = section.Elements("value").ToDictionary(v => (string)v.Attribute("key"), v => v.Value);
		}

		public string Path { get; }

		public bool GetBool(string section, string key, bool defaultValue)
		{
			lock (_lock)
			{
				// A missing section, a missing key, or text that bool.TryParse rejects all give
				// the default.
				if (_sections.TryGetValue(section, out var values) && values.TryGetValue(key, out var text) && bool.TryParse(text, out var value))
					return value;
				return defaultValue;
			}
		}

		public void SetValue(string section, string key, object value)
		{
			lock (_lock)
			{
				if (!_sections.TryGetValue(section, out var values))
					_sections[section] = values = new Dictionary<string, string>();
				// The invariant culture writes numbers in the same form on every locale; true is
				// stored as True, which GetBool reads back.
				values[key] = Convert.ToString(value, CultureInfo.InvariantCulture);
			}
		}

		public void Save()
		{
			lock (_lock)
			{
				// Creates the folder first, so the first save to a new location can write the
				// file.
				Directory.CreateDirectory(System.IO.Path.GetDirectoryName(Path));
				new XDocument(new XElement("preferences",
					_sections.Select(s => new XElement("section", new XAttribute("name", s.Key),
						s.Value.Select(v => new XElement("value", new XAttribute("key", v.Key), v.Value))))))
					.Save(Path);
			}
		}
	}
}
