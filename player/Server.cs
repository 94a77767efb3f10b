using System;

/// <summary>Runs the server stand-in when GAME_SERVER_URL points at this machine, on that address's port (0: a free one, written back to the setting).</summary>
public static class LocalServer
{
	public static GameServer.Server Running { get; private set; }

	/// <summary>Starts the server for a local GAME_SERVER_URL, or keeps the one already running on its port; null when the setting is unset or names another host.</summary>
	public static GameServer.Server StartIfLocal()
	{
		Uri url;
		string setting = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
		if (string.IsNullOrEmpty(setting) || !Uri.TryCreate(setting, UriKind.Absolute, out url) || !(url.Host == "127.0.0.1" || url.Host == "localhost"))
		{
			return null;
		}
		if (Running != null && Running.Port == url.Port)
		{
			return Running;
		}
		Stop();
		Running = GameServer.Server.Start(url.Port);
		Running.Log = line => UnityEngine.Player.Log(line);
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", Running.Url);
		UnityEngine.Player.Log("server stand-in: " + Running.Url);
		return Running;
	}

	public static void Stop()
	{
		if (Running != null)
		{
			Running.Stop();
			Running = null;
		}
	}
}
