using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is global: tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts each test as a fresh launch of the game: an empty world, a new PlayerPrefs file and the
/// game's statics at their first values, then plays commands through the stand-in's player.
/// </summary>
public abstract class Play
{
	readonly StringWriter output = new StringWriter();

	protected Play()
	{
		Player.Reset();
		PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "game-tests-" + System.Environment.ProcessId + ".json");
		PlayerPrefs.DeleteAll();
		GameManager.isFreezed = true;
		GameManager.CurrentWave = 0;
		WaveManager._EnemyCount = -1;
		WaveManager._Failed = false;
		WaveManager._isSpawning = false;
		Player.Out = output;
		Scenes.Register();
	}

	protected static void Run(params string[] commands)
	{
		foreach (var command in commands)
			Player.Command(command);
	}

	/// <summary>The distance between two points seen from above.</summary>
	protected static float Flat(Vector3 a, Vector3 b) => new Vector2(a.x - b.x, a.z - b.z).magnitude;

	/// <summary>What the next frame draws, as the `screen` command prints it.</summary>
	protected string Screen()
	{
		output.GetStringBuilder().Clear();
		Run("screen");
		return output.ToString();
	}

	/// <summary>Registers the user with password "pw" through Login's form.</summary>
	protected static void Register(string user) => Run("click 150 75", "click 50 15", "type " + user, "click 50 45", "type pw", "click 50 75");

	/// <summary>Scene 1 with a new account that picked a class, the menu closed.</summary>
	protected static void StartPlaying(string hero = "Mage", string user = "bob")
	{
		PlayerPrefs.SetInt("tutorial", 1);
		Player.Load(1);
		Register(user);
		Run(hero == "Mage" ? "click 50 75" : "click 150 75", "frames 2", "key Escape", "frames 2");
	}
}
