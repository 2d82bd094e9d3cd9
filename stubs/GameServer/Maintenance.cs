// Stand-in for the game's portal/server: the maintenance setting that the games_down feed reports. Set by
// GAMESERVER_MAINTENANCE=1 at start or by POST https://www.garvotia.example/_standin/maintenance?on=1|0.
using System;

public static class Maintenance
{
	public const int DefaultSeconds = 3600;

	private static readonly object _lock = new object();

	private static DateTime _endsAt;

	private static DateTime _startsAt;

	public static bool On
	{
		get { return Seconds() > 0; }
	}

	public static void Configure(string envValue)
	{
		if (envValue == "1" || string.Equals(envValue, "true", StringComparison.OrdinalIgnoreCase))
		{
			SwitchOn(DefaultSeconds);
		}
	}

	/// <summary>Maintenance now, for the given seconds.</summary>
	public static void SwitchOn(int seconds)
	{
		lock (_lock)
		{
			_startsAt = DateTime.MinValue;
			_endsAt = DateTime.UtcNow.AddSeconds(Math.Max(1, seconds));
		}
	}

	/// <summary>Maintenance planned: starts in the given seconds, lasts DefaultSeconds.</summary>
	public static void Plan(int startsInSeconds)
	{
		lock (_lock)
		{
			_startsAt = DateTime.UtcNow.AddSeconds(Math.Max(1, startsInSeconds));
			_endsAt = _startsAt.AddSeconds(DefaultSeconds);
		}
	}

	public static void SwitchOff()
	{
		lock (_lock)
		{
			_startsAt = DateTime.MinValue;
			_endsAt = DateTime.MinValue;
		}
	}

	/// <summary>
	/// The games_down answer: seconds until the end while maintenance runs (&gt; 0), minus the seconds until a planned
	/// start (&lt; 0), 0 when none.
	/// </summary>
	public static int Seconds()
	{
		lock (_lock)
		{
			DateTime now = DateTime.UtcNow;
			if (_startsAt > now)
			{
				return -(int)Math.Ceiling((_startsAt - now).TotalSeconds);
			}
			if (_endsAt > now)
			{
				return (int)Math.Ceiling((_endsAt - now).TotalSeconds);
			}
			return 0;
		}
	}
}
