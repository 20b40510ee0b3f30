using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts each test on a clean engine with its own save folder, and reads what was saved.</summary>
public static class Play
{
	/// <summary>Save data as the game writes it, with these fields.</summary>
	public static string Save(params string[] fields)
	{
		return "{" + string.Join(",", fields.Append("\"checksum\":42")) + "}";
	}

	public static GameScene Scene(string save = null)
	{
		NewFolder(save);
		GameScene scene = GameScene.Build();
		HostLoop.Step(0.5f);
		return scene;
	}

	public static void NewFolder(string save = null)
	{
		HostLoop.Reset();
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "head-game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Application.persistentDataPath);
		if (save != null)
			File.WriteAllText(Path.Combine(Application.persistentDataPath, "savegame.dat"), save);
	}

	public static JObject Saved(string file = "savegame.dat")
	{
		return JObject.Parse(File.ReadAllText(Path.Combine(Application.persistentDataPath, file)));
	}

	/// <summary>Quits, which saves, and reads the save file.</summary>
	public static JObject QuitAndRead()
	{
		HostLoop.Quit();
		return Saved();
	}

	public static T[] Active<T>() where T : UnityEngine.Object
	{
		return UnityEngine.Object.FindObjectsOfType<T>();
	}

	public static long Now()
	{
		return DateTime.Now.Ticks / TimeSpan.TicksPerSecond;
	}
}
