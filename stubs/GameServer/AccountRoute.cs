// Stand-in for the game's portal: the stand-in's admin route GET https://www.garvotia.example/_standin/account?id=N
// (or ?login=L) shows what the portal holds for an account (kind, session, feed counters, photo, friends), so that
// tests and checks can see what the client's feeds did.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

public static class AccountRoute
{
	public const string Path = "/_standin/account";

	public static Task HandleAsync(HttpContext context, FormData query)
	{
		Account account = query["login"] != null ? AccountStore.FindByLogin(query["login"]) : AccountStore.FindById(query.GetInt("id"));
		if (account == null)
		{
			return Router.WriteAsync(context, 404, "text/plain", "no such account");
		}
		Dictionary<string, object> state;
		lock (AccountStore.SyncRoot)
		{
			state = new Dictionary<string, object>
			{
				{ "id", account.Id }, { "login", account.Login }, { "nick", account.Nick }, { "email", account.Email },
				{ "guest", account.Guest }, { "facebook", account.FacebookToken != null }, { "sid", account.SessionId },
				{ "login_count", account.LoginCount }, { "keep_alives", account.KeepAlives },
				{ "photo_bytes", account.Photo == null ? 0 : account.Photo.Length }, { "avatar_url", account.AvatarUrl },
			};
		}
		lock (LobbyState.SyncRoot)
		{
			state["friends"] = LobbyState.Player(account).Friends.ToList();
		}
		return Router.WriteAsync(context, 200, "application/json", JsonSerializer.Serialize(state));
	}
}
