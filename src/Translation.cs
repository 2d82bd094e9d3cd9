/*
 * Parses "key=text" lines into a dictionary and looks keys up in it. A missing key comes back as
 * itself, so untranslated keys stay visible on screen.
 */
using System.Collections.Generic;
using System.IO;

public class Translation
{

    private string _translationText;
    private readonly Dictionary<string, string> _mapping = new Dictionary<string, string>();

	public string GetTranslation(string ids)
	{
		string value;
		if (_mapping.TryGetValue(ids, out value))
		{
			// A literal backslash followed by n in the text becomes a real line break.
			return value.Replace("\\n", "\n");
		}

		return ids;
	}

	public void Parse(string translation)
	{
		_mapping.Clear();
		using (var stringReader = new StringReader(translation))
		{
			string line = stringReader.ReadLine();
			while (line != null)
			{
				// Lines starting with '#' are comment lines, and lines without '=' are skipped.
				if (line.StartsWith("#"))
				{
					line = stringReader.ReadLine();
					continue;
				}
				// The split happens at the first '=', so "A=b=c" maps key "A" to "b=c". Keys are
				// not trimmed.
				int index = line.IndexOf("=", System.StringComparison.InvariantCulture);
				if (index < 0)
				{
					line = stringReader.ReadLine();
                    continue;
                }
				string ids = line.Substring(0, index);
				string text = line.Substring(index + 1);
                // When a key appears more than once, the first occurrence wins.
                if (!_mapping.ContainsKey(ids))
                {
                    _mapping.Add(ids, text);
                }
				line = stringReader.ReadLine();
			}
		}
	}

}
