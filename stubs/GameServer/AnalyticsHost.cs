// Stand-in for the game's portal/server: stats.analytics.example, the analytics endpoint. Accepts each POST
// (form field "data" = the event's JSON properties) and counts it; GET /_standin/events shows the count and
// the last events' categories and names.
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

public static class AnalyticsHost
{
	public const string Name = "stats.analytics.example";

	private const int KeptEvents = 100;

	private static readonly object _lock = new object();

	private static readonly List<string> _lastEvents = new List<string>();

	private static int _count;

	public static int Count
	{
		get { lock (_lock) { return _count; } }
	}

	public static async Task HandleAsync(HttpContext context)
	{
		if (context.Request.Path.Value == "/_standin/events")
		{
			Dictionary<string, object> summary;
			lock (_lock)
			{
				summary = new Dictionary<string, object> { { "count", _count }, { "events", new List<string>(_lastEvents) } };
			}
			await Router.WriteAsync(context, 200, "application/json", JsonSerializer.Serialize(summary));
			return;
		}
		if (context.Request.Method != "POST")
		{
			await Router.WriteAsync(context, 405, "text/plain", "POST events");
			return;
		}
		string data;
		if (context.Request.HasFormContentType)
		{
			IFormCollection form = await context.Request.ReadFormAsync();
			data = form["data"];
		}
		else
		{
			data = (await FormData.FromBodyAsync(context.Request))["data"];
		}
		string name = null;
		try
		{
			using (JsonDocument document = JsonDocument.Parse(data ?? string.Empty))
			{
				JsonElement root = document.RootElement;
				if (root.ValueKind == JsonValueKind.Object)
				{
					name = Field(root, "Event_category") + "/" + Field(root, "Event_name");
				}
			}
		}
		catch (JsonException)
		{
		}
		if (name == null)
		{
			await Router.WriteAsync(context, 400, "text/plain", "form field data with a JSON object expected");
			return;
		}
		lock (_lock)
		{
			_count++;
			_lastEvents.Add(name);
			if (_lastEvents.Count > KeptEvents)
			{
				_lastEvents.RemoveAt(0);
			}
		}
		await Router.WriteAsync(context, 200, "text/plain", "OK");
	}

	private static string Field(JsonElement root, string name)
	{
		JsonElement value;
		return root.TryGetProperty(name, out value) ? value.ToString() : string.Empty;
	}
}
