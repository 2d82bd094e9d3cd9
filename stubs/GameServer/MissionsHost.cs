// Stand-in for the game's portal/server: poker-missions.example, the missions service. POST /missions/info with
// {"game_number","language","platform","missions":[{id,slot,target,group,prize_type,prize_value,...}]} answers
// [{"title","description","icon","background","glow","id","slot"}], one entry per mission sent, made from its id.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

public static class MissionsHost
{
	public const string Name = "poker-missions.example";

	public static async Task HandleAsync(HttpContext context)
	{
		if (context.Request.Path.Value != "/missions/info")
		{
			await Router.NotFoundAsync(context);
			return;
		}
		if (context.Request.Method != "POST")
		{
			await Router.WriteAsync(context, 405, "text/plain", "POST a JSON body");
			return;
		}
		string body = await FormData.ReadBodyAsync(context.Request);
		List<Dictionary<string, object>> descriptions = new List<Dictionary<string, object>>();
		try
		{
			using (JsonDocument document = JsonDocument.Parse(body))
			{
				JsonElement missions;
				if (document.RootElement.ValueKind == JsonValueKind.Object
					&& document.RootElement.TryGetProperty("missions", out missions)
					&& missions.ValueKind == JsonValueKind.Array)
				{
					foreach (JsonElement mission in missions.EnumerateArray())
					{
						descriptions.Add(Describe(mission));
					}
				}
			}
		}
		catch (JsonException e)
		{
			await Router.WriteAsync(context, 400, "text/plain", "Bad JSON: " + e.Message);
			return;
		}
		await Router.WriteAsync(context, 200, "application/json", JsonSerializer.Serialize(descriptions));
	}

	/// <summary>"win_hands" with target 5 gives "Win Hands" / "Win hands 5 times.".</summary>
	private static Dictionary<string, object> Describe(JsonElement mission)
	{
		string id = Text(mission, "id");
		int slot = Number(mission, "slot");
		int target = Number(mission, "target");
		string group = Text(mission, "group");
		string kind = id;
		int cut = kind.LastIndexOfAny(new[] { '.', ':' });
		if (cut >= 0)
		{
			kind = kind.Substring(cut + 1);
		}
		string[] words = kind.Replace('-', '_').Split(new[] { '_' }, StringSplitOptions.RemoveEmptyEntries);
		StringBuilder title = new StringBuilder();
		foreach (string word in words)
		{
			if (!int.TryParse(word, out int _))
			{
				title.Append(title.Length > 0 ? " " : string.Empty).Append(CultureInfo.InvariantCulture.TextInfo.ToTitleCase(word.ToLowerInvariant()));
			}
		}
		if (title.Length == 0)
		{
			title.Append("Mission ").Append(slot + 1);
		}
		string description = title.ToString();
		description = char.ToUpperInvariant(description[0]) + description.Substring(1).ToLowerInvariant()
			+ (target > 1 ? " " + target + " times." : ".");
		string iconName = words.Length > 0 ? words[0].ToLowerInvariant() : "default";
		return new Dictionary<string, object>
		{
			{ "title", title.ToString() },
			{ "description", description },
			{ "icon", "mission_icon_" + iconName },
			{ "background", "mission_bg_" + (string.IsNullOrEmpty(group) ? "default" : group) },
			{ "glow", group == "onboarding" ? "#FFD54A" : "#4AC8FF" },
			{ "id", id },
			{ "slot", slot },
		};
	}

	private static string Text(JsonElement element, string name)
	{
		JsonElement value;
		if (element.ValueKind == JsonValueKind.Object && element.TryGetProperty(name, out value))
		{
			return value.ValueKind == JsonValueKind.String ? value.GetString() : value.ToString();
		}
		return string.Empty;
	}

	private static int Number(JsonElement element, string name)
	{
		JsonElement value;
		int number;
		if (element.ValueKind == JsonValueKind.Object && element.TryGetProperty(name, out value))
		{
			if (value.ValueKind == JsonValueKind.Number && value.TryGetInt32(out number))
			{
				return number;
			}
			if (value.ValueKind == JsonValueKind.String && int.TryParse(value.GetString(), out number))
			{
				return number;
			}
		}
		return 0;
	}
}
