// Stand-in for the game's portal/server: hands each HTTPS request to the host it names (Host header);
// a request to an unknown name (127.0.0.1, localhost) is routed by its path.
using System;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

public static class Router
{
	public static readonly string[] Hosts = { PortalHost.Name, PaymentHost.Name, MissionsHost.Name, AnalyticsHost.Name };

	public static async Task HandleAsync(HttpContext context)
	{
		HttpRequest request = context.Request;
		string host = request.Host.Host.ToLowerInvariant();
		string path = request.Path.Value ?? "/";
		try
		{
			if (host == PaymentHost.Name || (!IsKnown(host) && path.EndsWith(".php") && path != PortalHost.ApiPath))
			{
				await PaymentHost.HandleAsync(context);
			}
			else if (host == MissionsHost.Name || (!IsKnown(host) && path.StartsWith("/missions/")))
			{
				await MissionsHost.HandleAsync(context);
			}
			else if (host == AnalyticsHost.Name)
			{
				await AnalyticsHost.HandleAsync(context);
			}
			else
			{
				await PortalHost.HandleAsync(context);
			}
		}
		catch (Exception e)
		{
			Console.WriteLine("GameServer: " + request.Method + " " + host + path + " failed: " + e);
			if (!context.Response.HasStarted)
			{
				await WriteAsync(context, 500, "text/plain", "Internal error");
			}
		}
		Console.WriteLine("HTTP " + request.Method + " " + host + path + Shorten(request.QueryString.Value) + " -> " + context.Response.StatusCode);
	}

	public static Task WriteAsync(HttpContext context, int status, string contentType, string body)
	{
		context.Response.StatusCode = status;
		context.Response.ContentType = contentType + "; charset=utf-8";
		return context.Response.WriteAsync(body, Encoding.UTF8);
	}

	public static Task NotFoundAsync(HttpContext context)
	{
		return WriteAsync(context, 404, "text/plain", "Not found: " + context.Request.Path);
	}

	private static bool IsKnown(string host)
	{
		return Array.IndexOf(Hosts, host) >= 0;
	}

	private static string Shorten(string query)
	{
		if (string.IsNullOrEmpty(query))
		{
			return string.Empty;
		}
		return query.Length > 200 ? query.Substring(0, 200) + "..." : query;
	}
}
