// The host's part: builds each scene the game loads, with only what its scripts find or read.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	public static void Register()
	{
		// These names are what Application.LoadLevel and the "scene" command accept.
		EngineHost.RegisterScene("StartScene", StartScene);
		EngineHost.RegisterScene("HelpScene", HelpScene);
		EngineHost.RegisterScene("CharacterScene", CharacterScene);
		EngineHost.RegisterScene("UpgradeScene", UpgradeScene);
		EngineHost.RegisterScene("StoreScene", StoreScene);
		EngineHost.RegisterScene("LeagueScene", LeagueScene);
		EngineHost.RegisterScene("ArcadeScene", ArcadeScene);
		EngineHost.RegisterScene("QuickScene", QuickScene);
		EngineHost.RegisterScene("SurvivalScene", SurvivalScene);
		EngineHost.RegisterScene("Tournament", Tournament);
		EngineHost.RegisterScene("GameScene", GameScene);
	}

	/// <summary>Opens the first scene, as the player does at launch.</summary>
	public static void Boot()
	{
		Application.LoadLevel("StartScene");
		EngineHost.Run(0.1f);
	}

	// ---- building blocks ----
	public static GameObject Obj(string name, GameObject parent = null)
	{
		// A parented object is reset to its parent's local origin with no rotation. An unparented
		// one becomes a new root.
		var go = new GameObject(name);
		if (parent != null)
		{
			go.transform.parent = parent.transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;
		}
		return go;
	}

	public static UILabel Label(GameObject parent, string name, string text = "")
	{
		UILabel label = Obj(name, parent).AddComponent<UILabel>();
		label.text = text;
		return label;
	}

	public static UISprite Sprite(GameObject parent, string name, string spriteName = "")
	{
		UISprite sprite = Obj(name, parent).AddComponent<UISprite>();
		sprite.spriteName = spriteName;
		return sprite;
	}

	public static GameObject Button(GameObject parent, string name, EventDelegate.Callback onClick, string label = null)
	{
		GameObject go = Obj(name, parent);
		UIButton button = go.AddComponent<UIButton>();
		// A null callback leaves onClick empty. The "Label" child is added only when label text is
		// given.
		if (onClick != null) EventDelegate.Add(button.onClick, onClick);
		if (label != null) Label(go, "Label", label);
		return go;
	}

	public static GameObject Button(GameObject parent, string name, MonoBehaviour target, string method, string label = null)
	{
		// This overload links the click to a method named by a string on target, instead of to a
		// delegate.
		GameObject go = Button(parent, name, null, label);
		go.GetComponent<UIButton>().onClick.Add(new EventDelegate(target, method));
		return go;
	}

	/// <summary>A root that stays inactive, so the prefabs under it are only copied.</summary>
	public static GameObject Templates(GameObject parent = null)
	{
		// The root is inactive, so nothing under it runs. It is only there to be copied.
		GameObject go = Obj("Templates", parent);
		go.SetActive(false);
		return go;
	}

	/// <summary>A dialog prefab: a title, a message and its buttons wired to the dialog.</summary>
	public static T Dialog<T>(GameObject templates, string name, params string[] buttons) where T : CDialog
	{
		GameObject go = Obj(name, templates);
		T dialog = go.AddComponent<T>();
		dialog.Title = Label(Obj("Title", go), "Label");
		dialog.Message = Label(go, "Message");
		// Buttons whose names start with "Cancel" call OnButtonCancelClick, and all others call
		// OnButtonOkClick. The label removes "Button" and "Center" from the name, so
		// "OkCenterButton" shows "Ok".
		foreach (string button in buttons)
			Button(go, button, dialog, button.StartsWith("Cancel") ? "OnButtonCancelClick" : "OnButtonOkClick", button.Replace("Button", "").Replace("Center", ""));
		return dialog;
	}

	/// <summary>The UI root with the popup panel that CDialogMgr puts dialogs under.</summary>
	static GameObject UIRoot()
	{
		GameObject root = Obj("UI Root");
		// Program's click command checks "UI Root/PopupPanel" by this exact path.
		Obj("PopupPanel", root);
		return root;
	}

	/// <summary>The managers every scene brings; the first ones live on and later copies remove themselves.</summary>
	static void Managers()
	{
		// Every scene builds a fresh set of managers, so the template roots they carry are rebuilt
		// on each load.
		GameObject mgr = Obj("DialogMgr");
		CDialogMgr dialogs = mgr.AddComponent<CDialogMgr>();
		GameObject templates = Templates(mgr);
		dialogs.CommonDialogPrefab = Dialog<CDialog>(templates, "CommonDialog", "OkButton", "CancelButton", "OkCenterButton").gameObject;
		dialogs.DummyDialogPrefab = Dialog<CDialog>(templates, "DummyDialog").gameObject;

		CAudioMgr audio = Obj("AudioMgr").AddComponent<CAudioMgr>();
		audio.MusicClip = new AudioClip[] { new AudioClip { name = "Lobby" }, new AudioClip { name = "Game" } };
	}

	// ---- scenes ----
	static void StartScene()
	{
		Managers();
		GameObject ui = UIRoot();
		GameObject templates = Templates();
		CStart start = Obj("Start").AddComponent<CStart>();
		start.Version = new int[] { 1, 0, 0 };
		start.VersionLabel = Label(ui, "VersionLabel");
		start.GameCenterSprite = Sprite(ui, "GameCenterSprite");
		start.LiteLabel = Label(ui, "LiteLabel", "LITE").gameObject;

		start.SelectButton = new GameObject[] {
			Button(ui, "ArcadeButton", start.OnButtonArcade, "Arcade"),
			Button(ui, "TournamentButton", start.OnButtonTournament, "Tournament"),
			Button(ui, "SurvivalButton", start.OnButtonSurvival, "Survival"),
			Button(ui, "QuickButton", start.OnButtonQuick, "Quick"),
		};
		// Each mode button carries its own Lock sprite.
		foreach (GameObject button in start.SelectButton) Sprite(button, "Lock", "lock");
		Button(ui, "OptionButton", start.OnButtonOption, "Option");
		Button(ui, "HelpButton", start.OnButtonHelp, "Help");
		Button(ui, "EmailButton", start.OnClickEmail, "Email");
		start.FacebookButton = Button(ui, "FacebookButton", start.OnClickFacebook, "Facebook");
		start.GameCenterButton = Button(ui, "GameCenterButton", start.OnClickGameCenter, "Google Play");

		COptionPanel option = Dialog<COptionPanel>(templates, "OptionPanel", "OkButton", "CancelButton");
		option.MusicSlider = Obj("MusicSlider", option.gameObject).AddComponent<UISlider>();
		option.SoundSlider = Obj("SoundSlider", option.gameObject).AddComponent<UISlider>();
		start.OptionPanel = option.gameObject;

		CDialog unlock = Dialog<CDialog>(templates, "UnlockDialog", "OkButton", "CancelButton");
		Label(unlock.gameObject, "GemPrice");
		start.UnlockDialogPrefab = unlock.gameObject;

		// CStart wires these four buttons itself when it opens the dialog; only Cancel is the dialog's.
		start.GooglePlayPrefab = Dialog<CDialog>(templates, "GooglePlayDialog", "CancelButton").gameObject;
		// These buttons get no callback here, only their labels: "Login", "Logout", "Achieve" and
		// "Leader".
		foreach (string button in new[] { "LoginButton", "LogoutButton", "AchieveButton", "LeaderButton" })
			Button(start.GooglePlayPrefab, button, null, button.Replace("Button", ""));
	}

	// ---- commands ----
	/// <summary>The active object whose path from its root ends with the given path.</summary>
	public static GameObject Find(string path)
	{
		// The path is trimmed of slashes. It matches a full path or a suffix that starts right
		// after a "/". So "PopupPanel" finds "UI Root/PopupPanel", but "Panel" does not. The first
		// active match in depth-first order wins.
		path = path.Trim('/');
		return All().FirstOrDefault(g => g.activeInHierarchy && (Path(g) == path || Path(g).EndsWith("/" + path)));
	}

	static IEnumerable<GameObject> All()
	{
		// Roots are pushed in reverse and children are pushed last-to-first, so pops come out in
		// the original order, parent before children. Inactive subtrees are still walked, and Find
		// filters them out.
		var stack = new Stack<GameObject>(EngineHost.Roots().Reverse());
		while (stack.Count > 0)
		{
			GameObject go = stack.Pop();
			yield return go;
			for (int i = go.transform.childCount - 1; i >= 0; i--) stack.Push(go.transform.GetChild(i).gameObject);
		}
	}

	static string Path(GameObject go)
	{
		// The path is built from the root down, joining names with "/".
		return go.transform.parent == null ? go.name : Path(go.transform.parent.gameObject) + "/" + go.name;
	}

	/// <summary>Prints the active objects under a path, with what each one shows.</summary>
	public static void Show(string path, TextWriter output)
	{
		// With no path, every active root is listed. Otherwise only the single Find result is
		// listed, and a null result prints a message and stops.
		IEnumerable<GameObject> tops = path.Length == 0 ? EngineHost.Roots().Where(g => g.activeSelf) : new[] { Find(path) };
		foreach (GameObject go in tops)
		{
			if (go == null) { output.WriteLine("No active object " + path); return; }
			Show(go, 0, output);
		}
		// GUI labels are printed only when the whole scene is listed.
		if (path.Length == 0)
			foreach (string label in EngineHost.GuiLabels) output.WriteLine("[GUI] " + label);
	}

	static void Show(GameObject go, int depth, TextWriter output)
	{
		var parts = new List<string> { new string(' ', depth * 2) + go.name };
		UILabel label = go.GetComponent<UILabel>();
		// Newlines are escaped so each object stays on one output line.
		if (label != null) parts.Add("\"" + label.text.Replace("\n", "\\n") + "\"");
		foreach (AudioSource source in go.GetComponents<AudioSource>())
			if (source.isPlaying) parts.Add("playing " + source.clip.name + " volume=" + source.volume.ToString("0.00"));
		GUIText guiText = go.GetComponent<GUIText>();
		if (guiText != null) parts.Add("\"" + guiText.text + "\"");
		UISprite sprite = go.GetComponent<UISprite>();
		if (sprite != null && sprite.enabled) parts.Add("sprite=" + sprite.spriteName);
		UIToggle toggle = go.GetComponent<UIToggle>();
		if (toggle != null) parts.Add(toggle.value ? "[on]" : "[off]");
		UIProgressBar bar = go.GetComponent<UIProgressBar>();
		if (bar != null) parts.Add("value=" + bar.value.ToString("0.00"));
		UIButton button = go.GetComponent<UIButton>();
		// A button counts as disabled when its component is off or when it reports itself as not
		// enabled.
		if (button != null && (!button.enabled || !button.isEnabled)) parts.Add("(disabled)");
		output.WriteLine(string.Join(" ", parts));
		// Inactive children, together with everything under them, are left out of the listing.
		foreach (Transform child in go.transform)
			if (child.gameObject.activeSelf) Show(child.gameObject, depth + 1, output);
	}
}
