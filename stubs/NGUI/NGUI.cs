// Stand-in for NGUI 3 (global namespace): widgets, buttons, toggles, bars, grids, event delegates and localization.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	[Serializable]
	public class AnchorPoint
	{
		public float relative;
		public float absolute;
		public void Set(float relative, float absolute) { this.relative = relative; this.absolute = absolute; }
	}
	public AnchorPoint rightAnchor = new AnchorPoint();
	public Color color = Color.white;
	public int depth;
	public int width = 100, height = 100;
	public void SetDimensions(int w, int h) { width = w; height = h; }
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UISpriteData
{
	public int width, height;
}

public class UISprite : UIWidget
{
	public string spriteName = "";
	/// <summary>No atlas here: the sprite is the widget's own size.</summary>
	public UISpriteData GetAtlasSprite() { return new UISpriteData { width = width, height = height }; }
}

public class UIPanel : MonoBehaviour { }
public class UIButtonColor : MonoBehaviour { }
public class UIButtonScale : MonoBehaviour { }
public class UIScrollView : MonoBehaviour
{
	/// <summary>
	/// Does nothing here; NGUI moves the scroll view back to its starting position.
	/// </summary>
	public void ResetPosition() { }
}

public class UIButton : UIButtonColor
{
	public static UIButton current;
	public List<EventDelegate> onClick = new List<EventDelegate>();
	[SerializeField] bool _isEnabled = true;
	/// <summary>
	/// A plain flag in this stub; NGUI's isEnabled instead reads and enables or disables the
	/// button's collider.
	/// </summary>
	public bool isEnabled { get { return _isEnabled; } set { _isEnabled = value; } }
}

/// <summary>Turning one toggle of a group on turns the others of that group off.</summary>
public class UIToggle : MonoBehaviour
{
	public int group;
	[SerializeField] bool _value;
	public bool value
	{
		get { return _value; }
		set
		{
			if (value && group != 0)
				foreach (UIToggle other in (UIToggle[])FindObjectsOfType(typeof(UIToggle)))
					if (other != this && other.group == group) other._value = false;
			_value = value;
		}
	}
	public static UIToggle GetActiveToggle(int group)
	{
		return ((UIToggle[])FindObjectsOfType(typeof(UIToggle))).FirstOrDefault(t => t.group == group && t._value);
	}
}

public class UIProgressBar : MonoBehaviour
{
	[SerializeField] float _value;
	public float value { get { return _value; } set { _value = Mathf.Clamp01(value); } }
}
public class UISlider : UIProgressBar { }
public class UIScrollBar : UISlider { }

/// <summary>Lays active children out in order, one cell apart.</summary>
public class UIGrid : MonoBehaviour
{
	public float cellWidth = 200f, cellHeight = 200f;
	public bool vertical;
	public void Reposition()
	{
		int i = 0;
		foreach (Transform child in transform)
		{
			if (!child.gameObject.activeSelf) continue;
			child.localPosition = vertical ? new Vector3(0, -i * cellHeight, 0) : new Vector3(i * cellWidth, 0, 0);
			i++;
		}
	}
}

public class UIPlayTween : MonoBehaviour
{
	/// <summary>
	/// Does nothing here, whereas NGUI's UIPlayTween plays the tweens on its target.
	/// </summary>
	public void Play(bool forward) { }
}

public class UICenterOnChild : MonoBehaviour
{
	/// <summary>
	/// Does nothing here; NGUI scrolls the parent scroll view to center the target.
	/// </summary>
	public void CenterOn(Transform target) { }
}

/// <summary>Setting value sets the label on the same object.</summary>
public class UILocalize : MonoBehaviour
{
	public string value { set { UILabel label = GetComponent<UILabel>(); if (label != null) label.text = value; } }
}

/// <summary>A call to a method by name on a target (private allowed), or to a callback.</summary>
public class EventDelegate
{
	public delegate void Callback();
	MonoBehaviour target;
	string methodName;
	Callback callback;

	public EventDelegate(MonoBehaviour target, string methodName) { this.target = target; this.methodName = methodName; }
	public EventDelegate(Callback callback) { this.callback = callback; }

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		var d = new EventDelegate(callback);
		list.Add(d);
		return d;
	}

	public static void Execute(List<EventDelegate> list)
	{
		foreach (EventDelegate d in list.ToList()) d.Execute();
	}

	public void Execute()
	{
		if (callback != null) { callback(); return; }
		if (target == null) return;
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			MethodInfo mi = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
				.FirstOrDefault(m => m.Name == methodName);
			if (mi == null) continue;
			object[] args = mi.GetParameters().Select(p => p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray();
			try { mi.Invoke(target, args); }
			catch (TargetInvocationException e) { throw e.InnerException; }
			return;
		}
	}

	internal EventDelegate CopyFor(Dictionary<object, object> map)
	{
		var copy = (EventDelegate)MemberwiseClone();
		copy.target = (MonoBehaviour)EngineHost.Convert(target, map);
		copy.callback = (Callback)EngineHost.Convert(callback, map);
		return copy;
	}
}

public static class NGUITools
{
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		var go = (GameObject)UnityEngine.Object.Instantiate(prefab);
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
		return go;
	}

	public static int AdjustDepth(GameObject go, int adjustment)
	{
		UIWidget w = go.GetComponent<UIWidget>();
		if (w != null) w.depth += adjustment;
		foreach (Transform child in go.transform) AdjustDepth(child.gameObject, adjustment);
		return 1;
	}

	public static T FindInParents<T>(GameObject go) where T : Component
	{
		return go == null ? null : go.transform.GetComponentInParent<T>();
	}
}

/// <summary>Reads Resources/Localization, a CSV of KEY,English rows; a missing key gives the key.</summary>
public static class Localization
{
	static Dictionary<string, string> table;
	/// <summary>
	/// Only the first language column is read, and setting language changes nothing here; in NGUI,
	/// setting it switches the table.
	/// </summary>
	public static string language { get; set; } = "English";

	public static string Get(string key)
	{
		if (table == null)
		{
			table = new Dictionary<string, string>();
			var asset = Resources.Load("Localization") as TextAsset;
			foreach (string line in (asset?.text ?? "").Split('\n').Skip(1))
			{
				int comma = line.IndexOf(',');
				if (comma > 0) table[line.Substring(0, comma)] = line.Substring(comma + 1).TrimEnd('\r').Replace("\\n", "\n");
			}
		}
		return key != null && table.TryGetValue(key, out string value) ? value : key;
	}
}
