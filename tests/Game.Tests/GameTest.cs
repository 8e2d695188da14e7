using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine's state is static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a reset engine, a fixed random seed and an empty save folder, and drives the
/// game through the stand-in's input as the start program does.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		Engine.Reset();
		Engine.LogWriter = null;
		Directory.CreateDirectory(SaveFolder);
		Application.persistentDataPath = SaveFolder;
		UnityEngine.Random.seed = 1;
	}

	public void Dispose()
	{
		Engine.Reset();
		Directory.Delete(SaveFolder, true);
	}

	protected static void Frames(int count) { Engine.RunFrames(count); }
	protected static void Seconds(float seconds) { Engine.RunSeconds(seconds); }

	/// <summary>Presses a button for one frame and lets the game answer, as the start program does.</summary>
	protected static void Press(string button)
	{
		Input.PressButton(button);
		Frames(6);
	}

	protected static void Click(Vector3 screen)
	{
		Input.Click(screen.x, screen.y);
		Frames(6);
	}

	/// <summary>Starts the game at the logo and waits until the main menu is up.</summary>
	protected static void StartToMainMenu()
	{
		Engine.LoadScene(0);
		Seconds(5);
		Assert.Equal(1, Application.loadedLevel);
	}

	/// <summary>From the logo through the main menu's Play Game into the first frames of play.</summary>
	protected static void StartGame()
	{
		StartToMainMenu();
		Choose("Play Game");
		Frames(2);
		Assert.Equal(2, Application.loadedLevel);
	}

	protected static GameFieldManagerBehavior Field(int index) { return ScreenManager.Instance.GameFields[index]; }

	/// <summary>Puts a new enemy of the type at a point of the field.</summary>
	protected static GameObject Spawn(string type, Vector3 local, int field = 0)
	{
		GameObject enemy = Field(field).EnemyCreator.SpawnEnemy(type);
		enemy.transform.localPosition = local;
		return enemy;
	}

	/// <summary>Stops the spawners, shoots down the enemies there are, and waits for their remains to go.</summary>
	protected static void StopWaves()
	{
		foreach (GameFieldManagerBehavior f in ScreenManager.Instance.GameFields) f.EnemyCreator.enabled = false;
		UnityEngine.Object bullet = Resources.Load("Bullet");
		foreach (BaseEnemyBehavior e in All<BaseEnemyBehavior>())
		{
			GameObject shot = (GameObject)UnityEngine.Object.Instantiate(bullet, e.transform.position, Quaternion.identity);
			shot.transform.parent = e.transform.parent;
		}
		Frames(4);
		Assert.Empty(All<BaseEnemyBehavior>());
		Seconds(1.1f);
		PlayerDataManager.Instance.PlayerScore = 0;
	}

	protected static T[] All<T>() where T : Component
	{
		return Engine.AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray();
	}

	protected static T One<T>() where T : Component { return All<T>().Single(); }

	protected static GameMenu TopMenu() { return All<GameMenu>().Single(m => m.Active); }

	protected static List<GameMenuItem> Items(GameMenu menu)
	{
		return menu.GetComponentsInChildren<GameMenuItem>().ToList();
	}

	protected static string[] Labels(GameMenu menu) { return Items(menu).Select(i => i.MenuItemText).ToArray(); }

	protected static string Selected(GameMenu menu)
	{
		return Items(menu).Single(i => i.GetComponentsInChildren<Renderer>().Any(r => r.name == "Model" && r.sharedMaterial.name == "Selected")).MenuItemText;
	}

	/// <summary>Moves down the top menu to each item in turn and chooses it.</summary>
	protected static void Choose(params string[] labels)
	{
		foreach (string label in labels)
		{
			GameMenu menu = TopMenu();
			int index = Array.IndexOf(Labels(menu), label);
			Assert.True(index >= 0, label + " is not in " + string.Join(", ", Labels(menu)));
			while (menu.ActiveOption != index) Press("MenuDown");
			Press("MenuEnter");
		}
	}

	/// <summary>A field of the game's that no job shows, read for a rule's test.</summary>
	protected static object Member(object o, string name)
	{
		System.Reflection.BindingFlags any = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
		for (Type t = o.GetType(); t != null; t = t.BaseType)
		{
			System.Reflection.FieldInfo f = t.GetField(name, any);
			if (f != null) return f.GetValue(o);
		}
		throw new ArgumentException(name);
	}

	protected static bool Logged(string text) { return Engine.Log.Any(l => l.Contains(text)); }
}
