// Stand-in for the game's portal/server: reads the client's query strings and form bodies in the order sent, and
// checks their "sig" (md5 of "k1=v1&k2=v2..." unescaped, in the order sent, followed by the feed's secret).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

public class FormData
{
	public readonly List<KeyValuePair<string, string>> Pairs = new List<KeyValuePair<string, string>>();

	public static FormData Parse(string text)
	{
		FormData data = new FormData();
		if (string.IsNullOrEmpty(text))
		{
			return data;
		}
		if (text.StartsWith("?"))
		{
			text = text.Substring(1);
		}
		foreach (string part in text.Split('&'))
		{
			if (part.Length == 0)
			{
				continue;
			}
			int equals = part.IndexOf('=');
			string key = equals < 0 ? part : part.Substring(0, equals);
			string value = equals < 0 ? string.Empty : part.Substring(equals + 1);
			data.Pairs.Add(new KeyValuePair<string, string>(Unescape(key), Unescape(value)));
		}
		return data;
	}

	public static FormData FromQuery(HttpRequest request)
	{
		return Parse(request.QueryString.Value);
	}

	public static async Task<string> ReadBodyAsync(HttpRequest request)
	{
		using (StreamReader reader = new StreamReader(request.Body, Encoding.UTF8))
		{
			return await reader.ReadToEndAsync();
		}
	}

	public static async Task<FormData> FromBodyAsync(HttpRequest request)
	{
		return Parse(await ReadBodyAsync(request));
	}

	public string this[string key]
	{
		get
		{
			foreach (KeyValuePair<string, string> pair in Pairs)
			{
				if (pair.Key == key)
				{
					return pair.Value;
				}
			}
			return null;
		}
	}

	public string Get(string key, string fallback = "")
	{
		return this[key] ?? fallback;
	}

	public int GetInt(string key, int fallback = 0)
	{
		int value;
		return int.TryParse(this[key], out value) ? value : fallback;
	}

	/// <summary>True when a "sig" is present and matches the other pairs and the secret.</summary>
	public bool HasValidSignature(string secret)
	{
		string sig = this["sig"];
		if (string.IsNullOrEmpty(sig))
		{
			return false;
		}
		StringBuilder signed = new StringBuilder();
		foreach (KeyValuePair<string, string> pair in Pairs)
		{
			if (pair.Key == "sig")
			{
				continue;
			}
			if (signed.Length > 0)
			{
				signed.Append('&');
			}
			signed.Append(pair.Key).Append('=').Append(pair.Value);
		}
		return string.Equals(AccountStore.Md5(signed.ToString() + secret), sig, StringComparison.OrdinalIgnoreCase);
	}

	private static string Unescape(string text)
	{
		return Uri.UnescapeDataString(text.Replace('+', ' '));
	}
}
