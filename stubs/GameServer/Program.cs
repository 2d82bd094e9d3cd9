// Stand-in for the game's portal/server: starts the TCP side, then serves HTTPS on 127.0.0.1:443 for the
// client's host names (see Router), with the certificate that stubs/setup.sh makes.
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

public static class Program
{
	public const string DefaultCertDir = "/var/lib/poker-standin";

	public static async Task<int> Main(string[] args)
	{
		string certDir = Environment.GetEnvironmentVariable("GAMESERVER_CERT_DIR");
		if (string.IsNullOrEmpty(certDir))
		{
			certDir = DefaultCertDir;
		}
		string certFile = Path.Combine(certDir, "server.crt");
		string keyFile = Path.Combine(certDir, "server.key");
		if (!File.Exists(certFile) || !File.Exists(keyFile))
		{
			Console.Error.WriteLine("GameServer: no certificate in " + certDir + " (server.crt, server.key); run stubs/setup.sh as root first.");
			return 1;
		}
		X509Certificate2 certificate = X509Certificate2.CreateFromPemFile(certFile, keyFile);

		int httpsPort = 443;
		string portText = Environment.GetEnvironmentVariable("GAMESERVER_HTTPS_PORT");
		if (!string.IsNullOrEmpty(portText))
		{
			httpsPort = int.Parse(portText);
		}

		Maintenance.Configure(Environment.GetEnvironmentVariable("GAMESERVER_MAINTENANCE"));

		TcpSide.Start();

		WebApplicationBuilder builder = WebApplication.CreateBuilder(new WebApplicationOptions
		{
			Args = args,
			ContentRootPath = AppContext.BaseDirectory,
		});
		builder.Logging.ClearProviders();
		builder.WebHost.ConfigureKestrel(options =>
		{
			options.Limits.MaxRequestBodySize = 32 * 1024 * 1024;
			options.Listen(IPAddress.Loopback, httpsPort, listen =>
			{
				listen.Protocols = HttpProtocols.Http1AndHttp2;
				listen.UseHttps(certificate);
			});
		});
		WebApplication app = builder.Build();
		app.Run(Router.HandleAsync);

		try
		{
			await app.StartAsync();
		}
		catch (Exception e)
		{
			Console.Error.WriteLine("GameServer: cannot listen on 127.0.0.1:" + httpsPort + ": " + e.Message);
			return 1;
		}
		Console.WriteLine("GameServer: HTTPS on 127.0.0.1:" + httpsPort + " for " + string.Join(", ", Router.Hosts)
			+ "; TCP " + TcpSide.Host + ":" + string.Join(",", TcpSide.Ports) + "; maintenance " + (Maintenance.On ? "on" : "off"));
		Console.WriteLine("GameServer ready");
		await app.WaitForShutdownAsync();
		return 0;
	}
}
