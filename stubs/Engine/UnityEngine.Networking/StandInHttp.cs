// Part of the engine stand-in, not a Unity type: the one HttpClient behind UnityWebRequest and WWW. TLS uses
// the system trust store with the default certificate checks.
using System;
using System.Net;
using System.Net.Http;

namespace UnityEngine.Networking
{
	internal static class StandInHttp
	{
		internal static readonly HttpClient Client = new HttpClient(new SocketsHttpHandler
		{
			AutomaticDecompression = DecompressionMethods.All,
			PooledConnectionLifetime = TimeSpan.FromMinutes(5)
		})
		{
			Timeout = TimeSpan.FromSeconds(60)
		};

		/// <summary>Unity's text for an HTTP error status, e.g. "HTTP/1.1 404 Not Found".</summary>
		internal static string StatusError(HttpResponseMessage response)
		{
			return "HTTP/" + response.Version.ToString(2) + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
		}
	}
}
