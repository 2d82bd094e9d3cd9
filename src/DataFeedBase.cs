using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Builds feed URLs and POST bodies from sorted parameters. With a secret set (GetSecret), the
/// parameters are signed: sig = md5 of "k1=v1&amp;k2=v2..." (sorted, unescaped) followed by the secret.
/// </summary>
public class DataFeedBase
{
	public const string SIGNATURE_PARAM = "sig";

	protected string _xmlHost;

	public DataFeedBase(string xmlHost)
	{
		_xmlHost = xmlHost;
	}

	protected virtual string GetBaseURL()
	{
		Uri uri = new Uri(_xmlHost);
		return uri.AbsoluteUri + "?";
	}

	protected virtual string GetSecret()
	{
		return string.Empty;
	}

	protected List<string> GetSingleURLElement(string value)
	{
		return new List<string> { value };
	}

	/// <summary>
	/// Base URL plus the escaped query, signed when a secret is set. useHttps turns an http base
	/// into https; otherwise the base's own scheme stays.
	/// </summary>
	protected string FormatFeedURL(SortedDictionary<string, List<string>> urlParams, bool useHttps)
	{
		string baseUrl = GetBaseURL();
		if (useHttps && baseUrl.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
		{
			baseUrl = "https://" + baseUrl.Substring("http://".Length);
		}
		string query = FormatParams(urlParams, true, urlParams.Count > 0);
		if (query.Length > 0 && !baseUrl.EndsWith("?") && !baseUrl.EndsWith("&"))
		{
			baseUrl += baseUrl.Contains("?") ? "&" : "?";
		}
		return baseUrl + query;
	}

	/// <summary>
	/// The parameters as a form body ("k=v&amp;..."), escaped when escape is set, with the signature
	/// when sign is set and a secret exists.
	/// </summary>
	protected string FormatPostData(SortedDictionary<string, List<string>> postParams, bool escape, bool sign)
	{
		return FormatParams(postParams, escape, sign);
	}

	private string FormatParams(SortedDictionary<string, List<string>> parameters, bool escape, bool sign)
	{
		StringBuilder result = new StringBuilder();
		StringBuilder signed = new StringBuilder();
		foreach (KeyValuePair<string, List<string>> pair in parameters)
		{
			foreach (string value in pair.Value)
			{
				string text = value ?? string.Empty;
				Append(signed, pair.Key, text, false);
				Append(result, pair.Key, text, escape);
			}
		}
		string secret = GetSecret();
		if (sign && !string.IsNullOrEmpty(secret))
		{
			Append(result, SIGNATURE_PARAM, Crypto.GetMD5String(signed.ToString() + secret), escape);
		}
		return result.ToString();
	}

	private static void Append(StringBuilder builder, string key, string value, bool escape)
	{
		if (builder.Length > 0)
		{
			builder.Append('&');
		}
		builder.Append(escape ? Uri.EscapeDataString(key) : key);
		builder.Append('=');
		builder.Append(escape ? Uri.EscapeDataString(value) : value);
	}
}
