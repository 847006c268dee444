// Stand-in for the Unity 4 engine core (UnityEngine): Object, GameObject, Component, Behaviour, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }

	public class Object
	{
		internal bool destroyed;

		public virtual string name { get; set; } = "";

		public static bool operator ==(Object a, Object b)
		{
			bool an = ReferenceEquals(a, null) || a.destroyed, bn = ReferenceEquals(b, null) || b.destroyed;
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object other) { return other is Object o ? this == o : (other == null && destroyed); }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		public static implicit operator bool(Object exists) { return exists != null; }
		/// <summary>
		/// Uses the short type name here, as "Cube (GameObject)"; Unity prints the full name, as
		/// "Cube (UnityEngine.GameObject)".
		/// </summary>
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static void Destroy(Object obj) { EngineHost.Destroy(obj); }
		public static Object Instantiate(Object original) { return EngineHost.Instantiate(original); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.persistent = true;
		}
		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject go in EngineHost.ActiveObjects())
			{
				if (type.IsInstanceOfType(go)) found.Add(go);
				else found.AddRange(go.components.Where(c => type.IsInstanceOfType(c) && !c.destroyed));
			}
			Array result = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
			return (Object[])result;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool self = true, asset, persistent;
		public Transform transform { get; private set; }
		public int layer { get; set; }
		public string tag { get; set; } = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }
		internal GameObject(string name, bool asset)
		{
			this.name = name;
			this.asset = asset;
			transform = new Transform();
			transform.gameObject = this;
			components.Add(transform);
			if (!asset) EngineHost.objects.Add(this);
		}

		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return self; } }
		public bool activeInHierarchy { get { return self && !asset && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public void SetActive(bool value)
		{
			if (destroyed) throw new MissingReferenceException("The GameObject " + name + " has been destroyed but you are still trying to access it.");
			if (self == value) return;
			bool was = activeInHierarchy;
			self = value;
			if (was != activeInHierarchy) EngineHost.ActivationChanged(this, !was);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType)
		{
			var c = (Component)Activator.CreateInstance(componentType, true);
			c.gameObject = this;
			components.Add(c);
			EngineHost.Added(c);
			return c;
		}
		public T GetComponent<T>() where T : Component
		{
			foreach (Component c in components) if (c is T t && !c.destroyed) return t;
			return null;
		}
		public T[] GetComponents<T>() where T : Component { return components.OfType<T>().Where(c => !c.destroyed).ToArray(); }
		public T GetComponentInChildren<T>() where T : Component
		{
			if (!activeInHierarchy) return null;
			T t = GetComponent<T>();
			if (t != null) return t;
			foreach (Transform child in transform.children)
			{
				t = child.gameObject.GetComponentInChildren<T>();
				if (t != null) return t;
			}
			return null;
		}
		public void SendMessage(string methodName)
		{
			foreach (Component c in components.ToArray()) EngineHost.Send(c, methodName);
		}

		/// <summary>Finds an active object by name, or by a path such as "A/B" from a root.</summary>
		public static GameObject Find(string name)
		{
			string[] parts = name.Trim('/').Split('/');
			IEnumerable<GameObject> candidates = parts.Length == 1
				? EngineHost.ActiveObjects()
				: EngineHost.ActiveObjects().Where(g => g.transform.parent == null);
			foreach (GameObject go in candidates)
			{
				if (go.name != parts[0]) continue;
				Transform t = go.transform;
				for (int i = 1; i < parts.Length && t != null; i++)
					t = t.children.FirstOrDefault(c => c.name == parts[i] && c.gameObject.activeInHierarchy);
				if (t != null) return t.gameObject;
			}
			return null;
		}
	}

	public class Component : Object
	{
		private GameObject _gameObject;
		public GameObject gameObject { get { return _gameObject; } internal set { _gameObject = value; } }
		public Transform transform { get { return _gameObject?.transform; } }
		public override string name { get { return _gameObject?.name ?? ""; } set { if (_gameObject != null) _gameObject.name = value; } }
		/// <summary>
		/// Read-only here; Unity's Component.tag can also be set, which changes the GameObject's
		/// tag.
		/// </summary>
		public string tag { get { return _gameObject.tag; } }

		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }

		public T GetComponent<T>() where T : Component { return _gameObject?.GetComponent<T>(); }
		public T GetComponentInChildren<T>() where T : Component { return _gameObject?.GetComponentInChildren<T>(); }
		/// <summary>
		/// Walks up without checking activity, so it can return a component on an inactive object;
		/// Unity returns only components on active GameObjects.
		/// </summary>
		public T GetComponentInParent<T>() where T : Component
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				T found = t.GetComponent<T>();
				if (found != null) return found;
			}
			return null;
		}
		public void SendMessage(string methodName) { _gameObject.SendMessage(methodName); }
	}

	public class Behaviour : Component
	{
		[SerializeField] internal bool _enabled = true;
		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				if (gameObject != null && gameObject.activeInHierarchy && EngineHost.IsAwake(this))
					EngineHost.Send(this, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return EngineHost.StartCoroutine(this, routine); }
		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine((IEnumerator)EngineHost.Call(this, methodName));
		}
		public void Invoke(string methodName, float time) { EngineHost.AddInvoke(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { EngineHost.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke(string methodName) { EngineHost.invokes.RemoveAll(i => i.owner == (object)this && i.method == methodName); }
	}

	public class MissingReferenceException : Exception { public MissingReferenceException(string message) : base(message) { } }

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal MonoBehaviour owner;
		internal bool done;
		internal object waitFor;
		internal float until;
		internal int resumeFrame;
	}
}
