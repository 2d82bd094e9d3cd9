// Stand-in for the game's portal/server: the player accounts, kept in memory while the server runs,
// shared by the HTTPS feeds and the TCP side.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

public class Account
{
	public int Id;
	public string Login;
	public string Email;
	/// <summary>md5 hex lowercase of the password, as the client's Crypto.GetMD5String makes it; null for Facebook accounts.</summary>
	public string PasswordHash;
	public string Nick;
	public bool Guest;
	/// <summary>Session id: given by api_account (Facebook login; the client then logs in over TCP with it in place of
	/// the password hash) or by the TCP side on a lobby login (AccountStore.NewSession).</summary>
	public string SessionId;
	public long Chips;
	public int Gold;
	/// <summary>The Facebook token bound to this account (social login or guest transfer), or null.</summary>
	public string FacebookToken;
	public int LoginCount;
	public int KeepAlives;
	public DateTime LastSeen;
	public byte[] Photo;
	public string PhotoFileName;
	public int PhotoUploads;
	public int RemindersSent;
	public readonly HashSet<string> CreditedOrders = new HashSet<string>();

	/// <summary>The uploaded photo's URL on the portal, one for each upload, or empty when there is none.</summary>
	public string AvatarUrl
	{
		get { return Photo == null ? string.Empty : "https://" + PortalHost.Name + "/avatars/" + Id + ".jpg?upload=" + PhotoUploads; }
	}
}

/// <summary>
/// Thread-safe store of the accounts. Lookups of login, e-mail and nick ignore case. Change fields of an
/// Account inside lock (AccountStore.SyncRoot).
/// </summary>
public static class AccountStore
{
	public const long StartChips = 10000;

	public static readonly object SyncRoot = new object();

	private static readonly List<Account> _accounts = new List<Account>();

	private static int _nextId = 1001;

	public static List<Account> All
	{
		get { lock (SyncRoot) { return new List<Account>(_accounts); } }
	}

	public static Account FindByLogin(string login)
	{
		return Find(a => Same(a.Login, login));
	}

	public static Account FindByEmail(string email)
	{
		return Find(a => Same(a.Email, email));
	}

	public static Account FindByNick(string nick)
	{
		return Find(a => Same(a.Nick, nick));
	}

	public static Account FindById(int id)
	{
		return Find(a => a.Id == id);
	}

	public static Account FindBySession(string sessionId)
	{
		return string.IsNullOrEmpty(sessionId) ? null : Find(a => a.SessionId == sessionId);
	}

	public static Account FindByFacebookToken(string token)
	{
		return string.IsNullOrEmpty(token) ? null : Find(a => a.FacebookToken == token);
	}

	/// <summary>
	/// True when login and password hash (or the account's session id, as after a Facebook login) match.
	/// </summary>
	public static Account Authenticate(string login, string passwordHashOrSession)
	{
		lock (SyncRoot)
		{
			Account account = FindByLogin(login);
			if (account == null || string.IsNullOrEmpty(passwordHashOrSession))
			{
				return null;
			}
			bool ok = string.Equals(account.PasswordHash, passwordHashOrSession, StringComparison.OrdinalIgnoreCase)
				|| account.SessionId == passwordHashOrSession;
			return ok ? account : null;
		}
	}

	/// <summary>A new guest "guestNNNN" with a random password; the plain password is handed back once.</summary>
	public static Account CreateGuest(out string password)
	{
		password = RandomText(12);
		lock (SyncRoot)
		{
			int id = _nextId++;
			Account account = NewAccount(id, "guest" + id, null, Md5(password), "Guest" + id, true);
			return account;
		}
	}

	/// <summary>A portal account; null when the login or the e-mail is taken.</summary>
	public static Account CreateAccount(string login, string email, string passwordHash, string nick)
	{
		lock (SyncRoot)
		{
			if (FindByLogin(login) != null || FindByEmail(email) != null)
			{
				return null;
			}
			return NewAccount(_nextId++, login, email, passwordHash, nick, false);
		}
	}

	/// <summary>An account for a Facebook token ("fbNNNN"), with a new session id.</summary>
	public static Account CreateFacebook(string token)
	{
		lock (SyncRoot)
		{
			int id = _nextId++;
			Account account = NewAccount(id, "fb" + id, null, null, "Player" + id, false);
			account.FacebookToken = token;
			account.SessionId = RandomText(32);
			return account;
		}
	}

	/// <summary>Gives the account a new session id and returns it.</summary>
	public static string NewSession(Account account)
	{
		lock (SyncRoot)
		{
			account.SessionId = RandomText(32);
			account.LastSeen = DateTime.UtcNow;
			return account.SessionId;
		}
	}

	public static string Md5(string text)
	{
		byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(text ?? string.Empty));
		return Convert.ToHexString(hash).ToLowerInvariant();
	}

	public static string RandomText(int length)
	{
		const string chars = "abcdefghijkmnopqrstuvwxyz23456789";
		StringBuilder builder = new StringBuilder(length);
		for (int i = 0; i < length; i++)
		{
			builder.Append(chars[RandomNumberGenerator.GetInt32(chars.Length)]);
		}
		return builder.ToString();
	}

	private static Account NewAccount(int id, string login, string email, string passwordHash, string nick, bool guest)
	{
		Account account = new Account
		{
			Id = id,
			Login = login,
			Email = email,
			PasswordHash = passwordHash,
			Nick = nick,
			Guest = guest,
			Chips = StartChips,
			LastSeen = DateTime.UtcNow,
		};
		_accounts.Add(account);
		return account;
	}

	private static Account Find(Predicate<Account> match)
	{
		lock (SyncRoot)
		{
			return _accounts.Find(match);
		}
	}

	private static bool Same(string a, string b)
	{
		return !string.IsNullOrEmpty(a) && string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
	}
}
