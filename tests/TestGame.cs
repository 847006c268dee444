/*
 * Sets up the game for tests. Boot resets the engine host, points saved preferences at a temporary
 * file, captures output, clears static flags and boots the scenes. Click and Load act, advance the
 * engine, then assert that the step worked. Restart quits and boots again on the same preferences
 * file.
 */
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as the example does, on a fresh engine and a temporary profile.</summary>
static class TestGame
{
	public static StringWriter Output;
	static string prefsPath;

	public static CPlayerSetting Setting { get { return CPlayerSetting.Instance; } }
	public static CUserData User { get { return CPlayerSetting.Instance.UserData; } }

	public static void Boot(bool keepProfile = false)
	{
		// A new random file gives each boot an empty profile; keepProfile reuses the last path
		// only if an earlier Boot set one.
		if (!keepProfile || prefsPath == null) prefsPath = Path.Combine(Path.GetTempPath(), "prefs-" + Path.GetRandomFileName() + ".json");
		EngineHost.Reset();
		EngineHost.PrefsPath = prefsPath;
		EngineHost.Out = Output = new StringWriter();
		// A new process starts with the quitting flags clear.
		foreach (System.Type t in new[] { typeof(CPlayerSetting), typeof(CDialogMgr), typeof(CAudioMgr) })
			typeof(CMonoSingleton<>).MakeGenericType(t).GetField("applicationIsQuitting", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		// Statics outlive a single test in the process, so these flags are reset here and do not
		// carry over from an earlier boot.
		foreach (string flag in new[] { "ListnersAdded", "_isInited" })
			typeof(CAndroidStore).GetField(flag, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		Scenes.Register();
		Scenes.Boot();
		EngineHost.Run(0.2f);
	}

	/// <summary>Quits and starts again on the same saved profile.</summary>
	public static void Restart()
	{
		Application.Quit();
		Boot(keepProfile: true);
	}

	public static void Click(string path)
	{
		// Fails with the path when the click does not succeed.
		Assert.True(EngineHost.Click(Scenes.Find(path)), "cannot tap " + path);
		EngineHost.Run(0.1f);
	}

	public static void Load(string scene)
	{
		Application.LoadLevel(scene);
		EngineHost.Run(0.2f);
		Assert.Equal(scene, Application.loadedLevelName);
	}

	public static bool Active(string path) { return Scenes.Find(path) != null; }
	public static string Text(string path) { return Scenes.Find(path).GetComponent<UILabel>().text; }
	public static void NoErrors() { Assert.Empty(EngineHost.Errors); }
}
