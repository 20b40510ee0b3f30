// The start: builds the scene and plays a short game as a player would, printing what the screen
// shows after each step. The save folder is the first argument.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		Application.persistentDataPath = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "head-game-save");
		Directory.CreateDirectory(Application.persistentDataPath);
		GameScene scene = GameScene.Build();

		HostLoop.Step(1f);
		Show("start, a head in hand", scene);

		scene.Score();
		HostLoop.Step(1f);
		Show("swiped, in the goal, on the floor", scene);

		scene.Miss();
		Show("swiped, on the floor alone", scene);

		HostLoop.Quit();
		Console.WriteLine("quit: saved to " + Path.Combine(Application.persistentDataPath, "savegame.dat"));
	}

	static void Show(string step, GameScene scene)
	{
		Console.WriteLine(step + ": " + scene.Screen());
	}
}
