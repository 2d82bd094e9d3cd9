// Stand-in for the game server: one client connection on the TCP side. Sends the accept message, takes
// code-off and the access message (login with the password's MD5 or a session id, checked against the
// AccountStore; a wrong one gets the reject message with its reason), answers with the session data, then
// routes the client's messages: user commands and game-logic commands to LobbyUserCommands/LobbyGameLogic.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;

public class TcpSession
{
	public const byte ServiceLobby = 0;
	public const byte ServiceTable = 1;
	public const byte ServiceTournamentRoom = 2;

	/// <summary>The oldest client version let in (the client's Constants.GAME_VERSION_NUMBER).</summary>
	public const int MinGameVersion = 0x01000301;

	public const string WrongLoginReason = "Wrong login or password.";
	public const string OldVersionMessage = "This version of the game is too old. Please update it from the store.";

	private readonly TcpClient _client;
	private readonly NetworkStream _stream;
	private readonly object _writeLock = new object();

	public Account Account;
	public byte Service = 255;
	public int TournamentId;
	public int GameNumber;
	public string TableGid;
	public bool CodeOff;
	public string ClientName;
	public string ClientSystem;

	public TcpSession(TcpClient client)
	{
		_client = client;
		_client.NoDelay = true;
		_stream = client.GetStream();
	}

	public LobbyPlayer Player
	{
		get { return LobbyState.Player(Account); }
	}

	public void Run()
	{
		try
		{
			Send(TcpWire.Build(MessageType.IGM_ACCEPT, null));
			while (true)
			{
				byte[] message = TcpWire.ReadMessage(_stream);
				if (message == null)
				{
					break;
				}
				if (!Handle(message))
				{
					break;
				}
			}
		}
		catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException || e is InvalidDataException)
		{
		}
		catch (Exception e)
		{
			Console.Error.WriteLine("TcpSession: " + e);
		}
		finally
		{
			LobbyState.RemoveSession(this);
			TableServer.Leave(this);
			Close(true);
			if ((Service == ServiceLobby || Service == ServiceTable) && Account != null)
			{
				LobbyUserCommands.NotifyFriendsOfPresence(Account.Id);
			}
		}
	}

	public void Send(byte[] message)
	{
		lock (_writeLock)
		{
			try
			{
				_stream.Write(message, 0, message.Length);
			}
			catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is SocketException)
			{
			}
		}
	}

	public void SendGameLogic(string command, string json)
	{
		Send(TcpWire.GameLogic(command, json));
	}

	/// <summary>Handles one message; false ends the session.</summary>
	private bool Handle(byte[] message)
	{
		using (BinaryReader reader = new BinaryReader(new MemoryStream(message)))
		{
			reader.ReadInt32();
			MessageType type = (MessageType)reader.ReadInt32();
			if (type == MessageType.IGM_CODE_OFF)
			{
				CodeOff = true;
				return true;
			}
			if (type == MessageType.IGM_ACCESS)
			{
				return HandleAccess(reader);
			}
			if (Account == null)
			{
				Console.Error.WriteLine("TcpSession: " + type + " before access, ignored");
				return true;
			}

			if (Service == ServiceTable)
			{
				TableServer.Handle(this, type, reader);
				return true;
			}

			switch (type)
			{
				case MessageType.IGM_USER_COMMAND:
					LobbyUserCommands.Handle(this, reader.ReadInt32(), reader.ReadInt32());
					break;
				case MessageType.IGM_GAME_LOGIC_MESSAGE:
					LobbyGameLogic.Handle(this, reader.ReadUtf(), reader.ReadUtf());
					break;
				case MessageType.IGM_GAME_LOGIC_BIG_MESSAGE:
					LobbyGameLogic.Handle(this, reader.ReadUtf(), reader.ReadBigUtf());
					break;
				case MessageType.IGM_CLIENT_IDENTIFICATION:
					ClientName = reader.ReadUtf();
					ClientSystem = reader.ReadUtf();
					break;
				case MessageType.IGM_QUICK_START:
					LobbyUserCommands.QuickStart(this, reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt64());
					break;
				case MessageType.IGM_SEAT_RESERVATION_CANCEL:
					reader.ReadInt32();
					reader.ReadInt32();
					break;
				case MessageType.IGM_INVITE_PLAYER_TO_GAME:
					reader.ReadInt32();
					LobbyUserCommands.InviteToTable(this, reader.ReadInt32(), reader.ReadInt32());
					break;
				default:
					Console.WriteLine("TcpSession: no answer for " + type + " (service " + Service + ")");
					break;
			}
		}
		return true;
	}

	/// <summary>
	/// IGM_ACCESS: ConnectionConfig (presence byte; service, login, password hash or session id, game number,
	/// version, affiliate, locale, room, game instance, tournament id), a byte, TableConfig (presence byte; mode,
	/// table id, GID).
	/// </summary>
	private bool HandleAccess(BinaryReader reader)
	{
		if (!reader.ReadBoolean())
		{
			Reject("No connection config.");
			return false;
		}
		byte service = reader.ReadByte();
		string login = reader.ReadUtf();
		string password = reader.ReadUtf();
		int gameNumber = reader.ReadInt32();
		int gameVersion = reader.ReadInt32();
		reader.ReadInt32();
		reader.ReadUtf();
		reader.ReadUInt32();
		reader.ReadInt32();
		int tournamentId = reader.ReadInt32();
		reader.ReadByte();
		string tableGid = null;
		if (reader.BaseStream.Position < reader.BaseStream.Length && reader.ReadBoolean())
		{
			reader.ReadByte();
			reader.ReadInt32();
			tableGid = reader.ReadUtf();
		}

		Account account = AccountStore.Authenticate(login, password);
		if (account == null)
		{
			Reject(WrongLoginReason);
			return false;
		}

		Service = service;
		GameNumber = gameNumber;
		TournamentId = tournamentId;
		TableGid = tableGid;

		if (gameVersion < MinGameVersion)
		{
			SendSessionData(account, string.Empty, 0, OldVersionMessage);
			return true;
		}

		string sid = account.SessionId == password ? password : AccountStore.NewSession(account);
		bool isNew;
		LobbyState.Player(account, out isNew);
		Account = account;
		LobbyState.AddSession(this);
		SendSessionData(account, sid, service == ServiceLobby && isNew ? 1u : 0u, string.Empty);

		if (service == ServiceLobby)
		{
			LobbyUserCommands.SendLobbyStart(this);
		}
		else if (service == ServiceTournamentRoom)
		{
			LobbyUserCommands.SendTournamentPlayers(this, tournamentId);
		}
		else if (service == ServiceTable && !TableServer.Join(this))
		{
			Reject("This table is closed.");
			return false;
		}
		else if (service == ServiceTable)
		{
			LobbyFriends.JoinedTable(this);
		}
		return true;
	}

	/// <summary>IGM_SESSION_DATA: int32 player id, session id, uint32 new-user flags, int64 server time, old-version text.</summary>
	private void SendSessionData(Account account, string sid, uint newUserInfo, string oldVersionMessage)
	{
		Send(TcpWire.Build(MessageType.IGM_SESSION_DATA, w =>
		{
			w.Write(account.Id);
			w.WriteUtf(sid);
			w.Write(newUserInfo);
			w.Write(DateTimeOffset.UtcNow.ToUnixTimeSeconds());
			w.WriteUtf(oldVersionMessage);
		}));
	}

	/// <summary>The reject message with its reason; the session then ends once the client closes (at most 5 s).</summary>
	private void Reject(string reason)
	{
		Send(TcpWire.Build(MessageType.IGM_CONNECTION_REJECT, w => w.WriteUtf(reason)));
		Close(false);
	}

	/// <summary>Ends the connection from outside (the stand-in's drop route): reset, so the client notices at once.</summary>
	public void Drop()
	{
		Close(true);
	}

	/// <summary>
	/// Closes the connection. Abort resets it (so the client notices at once); otherwise the sending side is shut
	/// and the client's own close is awaited, so the last message is not lost.
	/// </summary>
	private void Close(bool abort)
	{
		try
		{
			if (abort)
			{
				_client.Client.LingerState = new LingerOption(true, 0);
			}
			else
			{
				_client.Client.Shutdown(SocketShutdown.Send);
				_client.Client.ReceiveTimeout = 5000;
				byte[] buffer = new byte[256];
				while (_stream.Read(buffer, 0, buffer.Length) > 0)
				{
				}
			}
		}
		catch (Exception)
		{
		}
		finally
		{
			_client.Close();
		}
	}
}
