using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

// The engine stand-in is one static world.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test gets its own persistentDataPath and a fresh scene of the start.</summary>
public abstract class SceneTest : IDisposable
{
	protected readonly string folder = Path.Combine(Path.GetTempPath(), "parking-tests-" + Guid.NewGuid());
	protected readonly List<string> logs = new List<string>();

	protected SceneTest()
	{
		Application.persistentDataPath = folder;
		Application.logMessageReceived += onLog;
		newScene();
	}

	public void Dispose()
	{
		Application.logMessageReceived -= onLog;
		Engine.Reset();
		Directory.Delete(folder, true);
	}

	void onLog(string condition, string stackTrace, LogType type)
	{
		logs.Add(condition);
	}

	/// <summary>A new run of the game on the same stored data.</summary>
	protected void newScene()
	{
		Engine.Reset();
		Advertisement.gameId = null;
		Advertisement.result = ShowResult.Finished;
		GameScene.Build();
	}

	protected static DataManager data => DataManager.Instance;
	protected static PersistentObjectData progress => DataManager.Instance.persistentObject;
	protected static GameHud hud => GameHud.Instance;
	protected static UserInterface ui => UserInterface.Instance;

	protected static GameObject find(string name) => Engine.AllObjects().First(go => go.name == name);

	protected static string label(string name) => find(name).GetComponent<UnityEngine.UI.Text>().text;

	protected static bool active(string name) => Engine.AllObjects().Any(go => go.name == name && go.activeInHierarchy);

	protected static void click(params string[] names)
	{
		foreach (var name in names)
			Assert.True(GameScene.Click(name), "no active button " + name);
	}

	protected static bool onScreen(ScreenName screen) => ui.screenObjects[(int)screen].activeSelf;

	/// <summary>The analytics hits sent so far.</summary>
	protected string[] hits()
	{
		using (var reader = new StreamReader(new FileStream(Path.Combine(folder, "GUA-offline-queue.dat"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
			return reader.ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries);
	}

	protected int interstitials => logs.Count(log => log == "Unity Ads : Finished");

	/// <summary>Plays the current level from the garage to the complete panel.</summary>
	protected static void winLevel()
	{
		click("Play");
		GameScene.Drive(0, 100);
		GameScene.Wait(0.1f);
		GameScene.Drive(100, 100);
		GameScene.Wait(0.1f);
	}
}
