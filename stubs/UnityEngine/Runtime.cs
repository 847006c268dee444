// Stand-in for the Unity 4 runtime services (UnityEngine): Time, Application, Input, Resources, PlayerPrefs, Debug, WWW.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public enum SystemLanguage { English, Korean, Japanese, Chinese }
	public enum KeyCode { None, Escape, Space, Return, Alpha0, Alpha1 }
	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float timeScale { get; set; } = 1f;
		public static float realtimeSinceStartup { get; internal set; }
		/// <summary>
		/// Fixed at 0.02 with no setter, unlike Unity, where 0.02 is only the default and scripts
		/// may change it.
		/// </summary>
		public static float fixedDeltaTime { get { return 0.02f; } }
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		internal static LogCallback logCallback;

		public static string loadedLevelName { get; internal set; } = "";
		public static int loadedLevel { get; internal set; }
		/// <summary>
		/// Always English here; Unity reports the device's language.
		/// </summary>
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

		/// <summary>The level is loaded at the end of the frame.</summary>
		public static void LoadLevel(string name) { EngineHost.pendingLevel = name; }
		public static void Quit() { EngineHost.Quit(); }
		/// <summary>
		/// Only writes the URL to the host output; Unity opens it in the system browser.
		/// </summary>
		public static void OpenURL(string url) { EngineHost.Out.WriteLine("OpenURL " + url); }
		public static void RegisterLogCallback(LogCallback handler) { logCallback = handler; }
	}

	public static class Input
	{
		internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
		public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out float v) ? v : 0f; }
	}

	/// <summary>Reads the Resources folder beside the program.</summary>
	public static class Resources
	{
		static readonly string[] textureExt = { ".png", ".jpg", ".tga" }, audioExt = { ".wav", ".ogg", ".mp3" };

		public static Object Load(string path) { return Load(path, null); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			string dir = Path.Combine(EngineHost.ResourcesPath, Path.GetDirectoryName(path) ?? "");
			if (!Directory.Exists(dir)) return null;
			string file = Directory.GetFiles(dir, Path.GetFileName(path) + ".*").OrderBy(f => f).FirstOrDefault();
			if (file == null) return null;
			string ext = Path.GetExtension(file).ToLowerInvariant(), name = Path.GetFileNameWithoutExtension(file);
			// Any non-empty file comes back as a TextAsset, whatever type was asked for, so a
			// texture or clip is made only from an empty file; Unity picks the asset by its
			// imported type.
			if (new FileInfo(file).Length > 0) return new TextAsset(File.ReadAllText(file)) { name = name };
			if (systemTypeInstance == typeof(Texture) || systemTypeInstance == null && textureExt.Contains(ext)) return new Texture { name = name };
			if (systemTypeInstance == typeof(AudioClip) || systemTypeInstance == null && audioExt.Contains(ext)) return new AudioClip { name = name };
			return new GameObject(name, true);
		}
	}

	/// <summary>Strings kept in memory and written to the file the host names on Save and on quit.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null)
				{
					values = File.Exists(EngineHost.PrefsPath)
						? Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(EngineHost.PrefsPath))
						: new Dictionary<string, string>();
				}
				return values;
			}
		}
		internal static void Forget() { values = null; }

		public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out string v) ? v : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static void SetString(string key, string value) { Values[key] = value; }
		public static void Save()
		{
			if (values != null) File.WriteAllText(EngineHost.PrefsPath, Newtonsoft.Json.JsonConvert.SerializeObject(values));
		}
	}

	public static class Debug
	{
		public static bool isDebugBuild { get { return true; } }
		/// <summary>
		/// Does nothing, while Unity pauses the editor.
		/// </summary>
		public static void Break() { }
		static void Write(LogType type, object message, string stack = "")
		{
			EngineHost.Out.WriteLine((type == LogType.Log ? "" : type + ": ") + message);
			Application.logCallback?.Invoke(message?.ToString(), stack, type);
		}
		public static void Log(object message) { Write(LogType.Log, message); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception.Message, exception.StackTrace); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	}

	public sealed class Profiler
	{
		public static bool enabled { get { return false; } }
	}

	public sealed class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
	}

	/// <summary>A real HTTP request; a coroutine that yields it waits until it is done.</summary>
	public sealed class WWW
	{
		static readonly HttpClient client = new HttpClient();
		readonly Task task;
		public string url { get; private set; }
		public string text { get; private set; } = "";
		public string error { get; private set; }
		public bool isDone { get { return task.IsCompleted; } }

		public WWW(string url) : this(url, null) { }
		public WWW(string url, WWWForm form)
		{
			this.url = url;
			task = Fetch(form);
		}
		async Task Fetch(WWWForm form)
		{
			try
			{
				HttpResponseMessage response = form == null
					? await client.GetAsync(url).ConfigureAwait(false)
					: await client.PostAsync(url, new FormUrlEncodedContent(form.fields)).ConfigureAwait(false);
				text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
				if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e) { error = e.Message; }
		}
	}
}
