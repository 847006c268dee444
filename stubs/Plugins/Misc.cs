// Stand-ins for the small plug-ins: UniWebView, EasyTouch, iTween, Anti-Cheat's ObscuredPrefs, JSONSerializer (over Newtonsoft.Json), Math3d.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

public class UniWebView : MonoBehaviour
{
	/// <summary>
	/// Show and Hide do nothing here; UniWebView displays or hides a native web view.
	/// </summary>
	public void Show() { }
	public void Hide() { }
}
public struct UniWebViewMessage { }

/// <summary>Keeps its enabled flag.</summary>
public class EasyTouch : MonoBehaviour
{
	static EasyTouch _instance;
	public bool enable = true;
	public static EasyTouch instance { get { return _instance; } }
	void Awake() { _instance = this; }
	public static void SetEnabled(bool enable) { if (_instance != null) _instance.enable = enable; }
}

public class iTween : MonoBehaviour
{
	/// <summary>
	/// Leaves the target unchanged here; iTween animates its scale.
	/// </summary>
	public static void PunchScale(GameObject target, Vector3 amount, float time) { }
}

public class Math3d
{
	public static void Init() { }
}

/// <summary>Public fields only, as Unity serializers write them.</summary>
public static class JSONSerializer
{
	class FieldsOnly : DefaultContractResolver
	{
		protected override List<MemberInfo> GetSerializableMembers(System.Type objectType)
		{
			return objectType.GetFields(BindingFlags.Public | BindingFlags.Instance).Cast<MemberInfo>().ToList();
		}
	}
	static readonly JsonSerializerSettings settings = new JsonSerializerSettings
	{
		ContractResolver = new FieldsOnly(),
		ObjectCreationHandling = ObjectCreationHandling.Replace,
	};
	public static string Serialize<T>(T obj) { return JsonConvert.SerializeObject(obj, settings); }
	public static T Deserialize<T>(string json) { return JsonConvert.DeserializeObject<T>(json, settings); }
}

namespace CodeStage.AntiCheat.ObscuredTypes
{
	/// <summary>Stores through PlayerPrefs.</summary>
	public static class ObscuredPrefs
	{
		public static string GetString(string key) { return PlayerPrefs.GetString(key, ""); }
		public static void SetString(string key, string value) { PlayerPrefs.SetString(key, value); }
	}
}
