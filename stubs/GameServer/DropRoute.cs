// Stand-in for the game server's side of a lost connection: the stand-in's admin route
// POST https://www.garvotia.example/_standin/drop?login=<login> ends every lobby connection of that player at once,
// as a server restart or a network failure would; the answer is the number of connections dropped.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

public static class DropRoute
{
	public const string Path = "/_standin/drop";

	public static Task HandleAsync(HttpContext context, FormData query)
	{
		if (context.Request.Method != "POST")
		{
			return Router.WriteAsync(context, 405, "text/plain", "POST ?login=<login>");
		}
		Account account = AccountStore.FindByLogin(query["login"] ?? string.Empty);
		if (account == null)
		{
			return Router.WriteAsync(context, 404, "text/plain", "no such login");
		}
		List<TcpSession> sessions = LobbyState.LobbySessions(account.Id);
		foreach (TcpSession session in sessions)
		{
			session.Drop();
		}
		Console.WriteLine("GameServer: dropped " + sessions.Count + " lobby connection(s) of " + account.Login);
		return Router.WriteAsync(context, 200, "text/plain", sessions.Count.ToString());
	}
}
