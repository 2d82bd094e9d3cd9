using Newtonsoft.Json.Linq;

/// <summary>
/// Newtonsoft.Json 13 keeps JArray.GetItem internal; this gives the feeds the same call.
/// </summary>
public static class JArrayExtensions
{
	public static JToken GetItem(this JArray array, int index)
	{
		return array[index];
	}
}
