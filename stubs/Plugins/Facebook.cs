// Stand-in for the Facebook SDK for Unity 6 (FB, FBResult): sign-in is not rebuilt, so login is never granted.
using System.Collections.Generic;
using UnityEngine;

public delegate void FacebookDelegate(FBResult result);

public class FBResult
{
	public string Error { get; private set; }
	public string Text { get; private set; }
	public Texture Texture { get; private set; }
	internal FBResult(string error) { Error = error; }
}

public static class FB
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);

	public static bool IsLoggedIn { get { return false; } }
	/// <summary>
	/// Calls onInitComplete at once, before returning, and ignores onHideUnity; the SDK calls it
	/// later, once it has loaded.
	/// </summary>
	public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null) { onInitComplete(); }
	public static void Login(string scope = "", FacebookDelegate callback = null) { callback?.Invoke(new FBResult("login is not available")); }
	public static void Logout() { }
	public static void Feed(string toId = "", string link = "", string linkName = "", string linkCaption = "", string linkDescription = "",
		string picture = "", string mediaSource = "", string actionName = "", string actionLink = "", string reference = "",
		Dictionary<string, string[]> properties = null, FacebookDelegate callback = null)
	{
		callback?.Invoke(new FBResult("not logged in"));
	}
}
