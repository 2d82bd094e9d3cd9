// Stand-in for the game server: the TCP side (lobby, tournament rooms; tables connect here too). Listens on
// 127.0.0.1, port GAMESERVER_TCP_PORT (default 7771), one thread per client (TcpSession). The room list and
// the seat tickets give out Host (the portal's host name, which resolves to 127.0.0.1) and Ports.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

public static class TcpSide
{
	public const int DefaultPort = 7771;

	public static string Host = PortalHost.Name;

	public static int[] Ports = { DefaultPort };

	public static void Start()
	{
		int port = DefaultPort;
		string portText = Environment.GetEnvironmentVariable("GAMESERVER_TCP_PORT");
		if (!string.IsNullOrEmpty(portText))
		{
			port = int.Parse(portText);
		}
		Ports = new[] { port };
		LobbyGameLogic.RegisterPromotions();

		TcpListener listener = new TcpListener(IPAddress.Loopback, port);
		try
		{
			listener.Start();
		}
		catch (SocketException e)
		{
			Console.Error.WriteLine("GameServer: cannot listen on 127.0.0.1:" + port + " (TCP): " + e.Message);
			throw;
		}
		new Thread(() => AcceptLoop(listener)) { IsBackground = true, Name = "TcpSide accept" }.Start();

		// Also on ::1, for a host name that resolves to it (the client prefers IPv6); skipped when unavailable.
		try
		{
			TcpListener listener6 = new TcpListener(IPAddress.IPv6Loopback, port);
			listener6.Start();
			new Thread(() => AcceptLoop(listener6)) { IsBackground = true, Name = "TcpSide accept v6" }.Start();
		}
		catch (SocketException)
		{
		}
	}

	private static void AcceptLoop(TcpListener listener)
	{
		while (true)
		{
			TcpClient client;
			try
			{
				client = listener.AcceptTcpClient();
			}
			catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is InvalidOperationException)
			{
				return;
			}
			TcpSession session = new TcpSession(client);
			Thread thread = new Thread(session.Run) { IsBackground = true, Name = "TcpSession" };
			thread.Start();
		}
	}
}
