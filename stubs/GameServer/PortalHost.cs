// Stand-in for the game's portal/server: www.garvotia.example. The portal API (games_api.php, chosen by
// "action"), the photo upload (games_events.html), uploaded avatars, CRM banners, the room list and the
// stand-in's admin switch for maintenance.
using System;
using System.Collections.Generic;
using System.Security;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

public static class PortalHost
{
	public const string Name = "www.garvotia.example";

	public const string ApiPath = "/games_api.php";

	public const string EventsPath = "/games_events.html";

	public const int MinPasswordLength = 6;

	private static readonly Regex _emailPattern = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

	private static readonly Regex _loginPattern = new Regex(@"^[A-Za-z0-9_.\-]{3,20}$");

	public static async Task HandleAsync(HttpContext context)
	{
		HttpRequest request = context.Request;
		string path = request.Path.Value ?? "/";
		FormData query = FormData.FromQuery(request);
		if (path == "/_standin/maintenance")
		{
			await MaintenanceSwitchAsync(context, query);
		}
		else if (path == DropRoute.Path)
		{
			await DropRoute.HandleAsync(context, query);
		}
		else if (path == LobbyProgress.Path)
		{
			await LobbyProgress.HandleAsync(context, query);
		}
		else if (path == AccountRoute.Path)
		{
			await AccountRoute.HandleAsync(context, query);
		}
		else if (path == "/rooms")
		{
			await Json(context, new Dictionary<string, object> { { "host", TcpSide.Host }, { "ports", TcpSide.Ports } });
		}
		else if (path == ApiPath)
		{
			await ApiAsync(context, query);
		}
		else if (path == EventsPath && query["action"] == "photo_upload_api")
		{
			await PhotoUploadAsync(context, query);
		}
		else if (path.StartsWith("/avatars/"))
		{
			await AvatarAsync(context, path);
		}
		else if (path == CrmBanners.BannerPath)
		{
			await Router.WriteAsync(context, 200, "text/xml", CrmBanners.BannerXml(query.GetInt("id")));
		}
		else if (path == CrmBanners.ImagePath)
		{
			context.Response.ContentType = "image/png";
			await context.Response.Body.WriteAsync(CrmBanners.ImagePng(query.GetInt("id")));
		}
		else
		{
			await Router.NotFoundAsync(context);
		}
	}

	private static Task MaintenanceSwitchAsync(HttpContext context, FormData query)
	{
		if (context.Request.Method != "POST")
		{
			return Router.WriteAsync(context, 405, "text/plain", "POST ?on=1|0[&seconds=N] or ?starts_in=N");
		}
		string on = query["on"];
		if (query["starts_in"] != null)
		{
			Maintenance.Plan(query.GetInt("starts_in", 600));
		}
		else if (on == "1")
		{
			Maintenance.SwitchOn(query.GetInt("seconds", Maintenance.DefaultSeconds));
		}
		else if (on == "0")
		{
			Maintenance.SwitchOff();
		}
		else
		{
			return Router.WriteAsync(context, 400, "text/plain", "on=1|0 expected");
		}
		Console.WriteLine("GameServer: maintenance " + Maintenance.Seconds());
		return Router.WriteAsync(context, 200, "text/plain", Maintenance.Seconds().ToString());
	}

	private static Task ApiAsync(HttpContext context, FormData query)
	{
		switch (query["action"])
		{
			case "games_down":
				return Router.WriteAsync(context, 200, "text/plain", Maintenance.Seconds().ToString());
			case "ApiGuest":
				return GuestAsync(context, query);
			case "AccountValidation":
				return Json(context, Errors(ValidateNewAccount(query.Get("_email"), query.Get("_pass"))));
			case "LoginProposals":
				return Json(context, LoginProposals(query.Get("login")));
			case "new_account":
				return Json(context, NewAccount(query));
			case "password_forget":
				return Json(context, PasswordForget(query.Get("_nick_or_email")));
			case "api_account":
				return Router.WriteAsync(context, 200, "text/xml", SocialLogin(query));
			case "api_account_keeper":
				return Router.WriteAsync(context, 200, "text/xml", KeepAlive(query.GetInt("player_id"), query.Get("sid")));
			case "PlayerBasicInfo":
				return Json(context, PortalProfile.BasicInfo(query));
			case "SuccessLoginFeed":
				return Router.WriteAsync(context, 200, "text/plain", SuccessLogin(query.GetInt("player_id")));
			default:
				return Router.WriteAsync(context, 400, "text/plain", "Unknown action: " + query["action"]);
		}
	}

	private static Task GuestAsync(HttpContext context, FormData query)
	{
		switch (query["method"])
		{
			case "create":
				string password;
				Account guest = AccountStore.CreateGuest(out password);
				Console.WriteLine("GameServer: guest " + guest.Login + " (" + guest.Id + ") created");
				return Json(context, new Dictionary<string, object> { { "login", guest.Login }, { "password", password }, { "error", "" } });
			case "email":
			case "facebook":
				return Json(context, GuestTransfer(query));
			default:
				return Json(context, new Dictionary<string, object> { { "error", "Unknown method: " + query["method"] } });
		}
	}

	/// <summary>Checks e-mail and password for a new account: (0, "") when both are fine.</summary>
	private static KeyValuePair<int, string> ValidateNewAccount(string email, string password)
	{
		if (!_emailPattern.IsMatch(email ?? string.Empty))
		{
			return Error(1, "Invalid e-mail address");
		}
		if (AccountStore.FindByEmail(email) != null)
		{
			return Error(2, "This e-mail is already taken");
		}
		if ((password ?? string.Empty).Length < MinPasswordLength)
		{
			return Error(3, "The password must have at least " + MinPasswordLength + " characters");
		}
		return Error(0, string.Empty);
	}

	private static KeyValuePair<int, string> ValidateLogin(string login)
	{
		if (!_loginPattern.IsMatch(login ?? string.Empty))
		{
			return Error(5, "The login must have 3 to 20 letters, digits or . _ -");
		}
		if (AccountStore.FindByLogin(login) != null || AccountStore.FindByNick(login) != null)
		{
			return Error(6, "This login is already taken");
		}
		return Error(0, string.Empty);
	}

	/// <summary>Up to three free logins made from the e-mail's name part (or the login typed).</summary>
	private static List<string> LoginProposals(string emailOrLogin)
	{
		string name = emailOrLogin ?? string.Empty;
		int at = name.IndexOf('@');
		if (at >= 0)
		{
			name = name.Substring(0, at);
		}
		name = Regex.Replace(name, @"[^A-Za-z0-9_]", string.Empty);
		if (name.Length > 16)
		{
			name = name.Substring(0, 16);
		}
		if (name.Length < 3)
		{
			name = "player" + name;
		}
		List<string> proposals = new List<string>();
		for (int suffix = 0; proposals.Count < 3; suffix++)
		{
			string candidate = suffix == 0 ? name : name + suffix;
			if (ValidateLogin(candidate).Key == 0)
			{
				proposals.Add(candidate);
			}
		}
		return proposals;
	}

	private static object NewAccount(FormData query)
	{
		string email = query.Get("_email");
		string password = query.Get("_pass");
		string login = query.Get("_login");
		lock (AccountStore.SyncRoot)
		{
			KeyValuePair<int, string> check = ValidateNewAccount(email, password);
			if (check.Key == 0 && password != query.Get("_pass_repeat"))
			{
				check = Error(4, "The passwords differ");
			}
			if (check.Key == 0)
			{
				check = ValidateLogin(login);
			}
			if (check.Key != 0)
			{
				return Errors(check);
			}
			Account account = AccountStore.CreateAccount(login, email, AccountStore.Md5(password), login);
			Console.WriteLine("GameServer: account " + account.Login + " (" + account.Id + ", " + email + ") created");
			return ErrorsWith(check, "login", account.Login);
		}
	}

	private static object PasswordForget(string nickOrEmail)
	{
		if (string.IsNullOrWhiteSpace(nickOrEmail))
		{
			return Errors(Error(3, "Enter your nick or e-mail"));
		}
		Account account = AccountStore.FindByEmail(nickOrEmail) ?? AccountStore.FindByLogin(nickOrEmail) ?? AccountStore.FindByNick(nickOrEmail);
		if (account == null)
		{
			return Errors(Error(1, "No account has this nick or e-mail"));
		}
		if (string.IsNullOrEmpty(account.Email))
		{
			return Errors(Error(2, "This account has no e-mail"));
		}
		lock (AccountStore.SyncRoot)
		{
			account.RemindersSent++;
		}
		Console.WriteLine("GameServer: password reminder for " + account.Login + " sent to " + account.Email);
		return Errors(Error(0, "A reminder has been sent to " + account.Email));
	}

	/// <summary>Facebook login: the token's account (made at its first use), with a new session id.</summary>
	private static string SocialLogin(FormData query)
	{
		string token = query.Get("data");
		if (query["login_type"] != "fb")
		{
			return Xml("account", "error", "4", "msg", "Unsupported login type: " + query["login_type"]);
		}
		if (string.IsNullOrEmpty(token))
		{
			return Xml("account", "error", "2", "msg", "Missing access token");
		}
		Account account;
		string sid;
		lock (AccountStore.SyncRoot)
		{
			account = AccountStore.FindByFacebookToken(token) ?? AccountStore.CreateFacebook(token);
			sid = AccountStore.NewSession(account);
		}
		Console.WriteLine("GameServer: Facebook login of " + account.Login + " (" + account.Id + ")");
		return Xml("account", "playerId", account.Id.ToString(), "login", account.Login, "sid", sid);
	}

	private static string KeepAlive(int playerId, string sid)
	{
		Account account = AccountStore.FindById(playerId);
		if (account == null || string.IsNullOrEmpty(sid) || account.SessionId != sid)
		{
			return Xml("result", "error", "1", "msg", "Invalid session");
		}
		lock (AccountStore.SyncRoot)
		{
			account.LastSeen = DateTime.UtcNow;
			account.KeepAlives++;
		}
		return Xml("result", "status", "ok");
	}

	private static string SuccessLogin(int playerId)
	{
		Account account = AccountStore.FindById(playerId);
		if (account == null)
		{
			return "ERROR: unknown player";
		}
		lock (AccountStore.SyncRoot)
		{
			account.LoginCount++;
			account.LastSeen = DateTime.UtcNow;
		}
		return "OK";
	}

	/// <summary>
	/// Turns the guest playerId (with its current session id) into a portal account (method email) or binds a
	/// Facebook token to it (method facebook). Replies {"playerId":n} or {"errors":[...]}: 1003 when the token has an
	/// account already; codes below 1000 are the portal's input checks; 1001/1002 bad session or not a guest.
	/// </summary>
	private static object GuestTransfer(FormData query)
	{
		lock (AccountStore.SyncRoot)
		{
			Account guest = AccountStore.FindById(query.GetInt("playerId"));
			if (guest == null || !guest.Guest)
			{
				return Errors(Error(1002, "Not a guest account"));
			}
			if (string.IsNullOrEmpty(guest.SessionId) || guest.SessionId != query.Get("sid"))
			{
				return Errors(Error(1001, "Invalid session"));
			}
			if (query["method"] == "facebook")
			{
				string token = query.Get("data");
				if (string.IsNullOrEmpty(token))
				{
					return Errors(Error(1004, "Missing access token"));
				}
				if (AccountStore.FindByFacebookToken(token) != null)
				{
					return Errors(Error(1003, "Account already exists for that social login type"));
				}
				guest.FacebookToken = token;
			}
			else
			{
				string email = query.Get("_email");
				string password = query.Get("_pass");
				string login = query.Get("_login");
				KeyValuePair<int, string> check = ValidateNewAccount(email, password);
				if (check.Key == 0)
				{
					check = ValidateLogin(login);
				}
				if (check.Key != 0)
				{
					return Errors(check);
				}
				guest.Login = login;
				guest.Nick = login;
				guest.Email = email;
				guest.PasswordHash = AccountStore.Md5(password);
			}
			guest.Guest = false;
			Console.WriteLine("GameServer: guest " + guest.Id + " transferred (" + query["method"] + ") to " + guest.Login);
			return new Dictionary<string, object> { { "playerId", guest.Id } };
		}
	}

	private static async Task PhotoUploadAsync(HttpContext context, FormData query)
	{
		FormData body = await FormData.FromBodyAsync(context.Request);
		Account account = AccountStore.FindById(query.GetInt("pid"));
		string status;
		byte[] image = null;
		try
		{
			image = Convert.FromBase64String(body.Get("photo_data"));
		}
		catch (FormatException)
		{
		}
		if (account == null)
		{
			status = "Unknown player";
		}
		else if (image == null || image.Length < 4)
		{
			status = "No image data";
		}
		else if (!(image[0] == 0xFF && image[1] == 0xD8) && !(image[0] == 0x89 && image[1] == (byte)'P'))
		{
			status = "Not a JPG or PNG image";
		}
		else
		{
			lock (AccountStore.SyncRoot)
			{
				account.Photo = image;
				account.PhotoFileName = query.Get("filename");
				account.PhotoUploads++;
			}
			Console.WriteLine("GameServer: photo of " + account.Id + " (" + image.Length + " bytes) stored");
			status = "ok";
		}
		await Json(context, new Dictionary<string, object> { { "status", status } });
	}

	private static async Task AvatarAsync(HttpContext context, string path)
	{
		string name = path.Substring("/avatars/".Length);
		int dot = name.IndexOf('.');
		int id;
		Account account = int.TryParse(dot < 0 ? name : name.Substring(0, dot), out id) ? AccountStore.FindById(id) : null;
		byte[] photo = account == null ? null : account.Photo;
		if (photo == null)
		{
			await Router.NotFoundAsync(context);
			return;
		}
		context.Response.ContentType = photo[0] == 0xFF ? "image/jpeg" : "image/png";
		await context.Response.Body.WriteAsync(photo);
	}

	private static KeyValuePair<int, string> Error(int code, string message)
	{
		return new KeyValuePair<int, string>(code, message);
	}

	private static object Errors(KeyValuePair<int, string> error)
	{
		return ErrorsWith(error, null, null);
	}

	/// <summary>{"errors":[{"error":code,"msg":text[,key:value]}]}, the shape the client's account feeds read.</summary>
	private static object ErrorsWith(KeyValuePair<int, string> error, string key, string value)
	{
		Dictionary<string, object> entry = new Dictionary<string, object> { { "error", error.Key }, { "msg", error.Value } };
		if (key != null)
		{
			entry[key] = value;
		}
		return new Dictionary<string, object> { { "errors", new List<object> { entry } } };
	}

	private static Task Json(HttpContext context, object value)
	{
		return Router.WriteAsync(context, 200, "application/json", JsonSerializer.Serialize(value));
	}

	/// <summary>&lt;root&gt;&lt;tag&gt;text&lt;/tag&gt;...&lt;/root&gt; from tag/text pairs.</summary>
	private static string Xml(string root, params string[] tagsAndTexts)
	{
		StringBuilder builder = new StringBuilder();
		builder.Append('<').Append(root).Append('>');
		for (int i = 0; i + 1 < tagsAndTexts.Length; i += 2)
		{
			builder.Append('<').Append(tagsAndTexts[i]).Append('>');
			builder.Append(SecurityElement.Escape(tagsAndTexts[i + 1]));
			builder.Append("</").Append(tagsAndTexts[i]).Append('>');
		}
		builder.Append("</").Append(root).Append('>');
		return builder.ToString();
	}
}
