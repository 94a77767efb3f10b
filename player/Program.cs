using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: does the host's part as Unity's player would. It registers the scene table,
/// loads Title and runs the commands read from standard input, one a line.
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
		Boot();
		string line;
		// As the player, the start ends when the game quits
		while (!Application.PlayerQuitRequested && (line = Console.ReadLine()) != null)
		{
			Commands.Run(line);
		}
	}

	/// <summary>Registers the scenes and loads the first one, as the player does at launch.</summary>
	public static void Boot()
	{
		LocalServer.StartIfLocal();
		SceneTable.Register();
		SceneManager.LoadScene("Title");
	}
}
