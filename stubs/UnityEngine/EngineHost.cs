// Stand-in for the Unity player loop: the hooks a host program uses to drive the engine (scenes, frames, input, taps).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		public static TextWriter Out = Console.Out;
		public static string PrefsPath = "playerprefs.json";
		public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		public static float FrameStep = 1f / 30f;
		public static bool Quitted { get; private set; }
		/// <summary>Exceptions thrown by scripts; the loop logs them and goes on, as Unity does.</summary>
		public static readonly List<Exception> Errors = new List<Exception>();

		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<string> sceneOrder = new List<string>();
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static string pendingLevel;
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly HashSet<Component> awake = new HashSet<Component>(), started = new HashSet<Component>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static readonly HashSet<KeyCode> pressNext = new HashSet<KeyCode>(), releaseNext = new HashSet<KeyCode>();
		static List<Component> buildQueue;
		static float fixedAccum;
		static int frame;
		static readonly object nextFrame = new object();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

		internal class Invocation { public MonoBehaviour owner; public string method; public float due, repeat; }

		public static void RegisterScene(string name, Action builder)
		{
			if (!scenes.ContainsKey(name)) sceneOrder.Add(name);
			scenes[name] = builder;
		}

		/// <summary>Drops every object and all engine state, as a fresh start of the program.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects) { go.destroyed = true; foreach (Component c in go.components) c.destroyed = true; }
			objects.Clear(); invokes.Clear(); coroutines.Clear(); awake.Clear(); started.Clear(); destroyQueue.Clear();
			pressNext.Clear(); releaseNext.Clear(); Input.down.Clear(); Input.up.Clear(); Input.axes.Clear();
			pendingLevel = null; fixedAccum = 0; frame = 0; Quitted = false; Errors.Clear();
			Time.time = Time.deltaTime = Time.realtimeSinceStartup = 0; Time.timeScale = 1;
			Application.loadedLevelName = ""; Application.logCallback = null;
			PlayerPrefs.Forget(); Random.rng = new System.Random(1); GUI.labels.Clear(); UIButton.current = null;
		}

		public static IEnumerable<GameObject> Roots() { return objects.Where(o => !o.destroyed && o.transform.parent == null).ToList(); }
		public static IReadOnlyList<string> GuiLabels { get { return GUI.labels; } }
		internal static IEnumerable<GameObject> ActiveObjects() { return objects.Where(o => !o.destroyed && o.activeInHierarchy).ToList(); }

		// ---- input ----
		/// <summary>Pressed on the next frame and released on the one after.</summary>
		public static void Key(KeyCode key) { pressNext.Add(key); }
		public static void SetAxis(string name, float value) { Input.axes[name] = value; }

		/// <summary>A tap: unless its button is disabled, sets the object's toggle and runs the button's onClick.</summary>
		public static bool Click(GameObject go)
		{
			if (go == null || !go.activeInHierarchy) return false;
			UIButton button = go.GetComponent<UIButton>();
			if (button != null && (!button.enabled || !button.isEnabled)) return false;
			UIToggle toggle = go.GetComponent<UIToggle>();
			if (toggle != null) toggle.value = toggle.group != 0 || !toggle.value;
			if (button == null) return toggle != null;
			UIButton.current = button;
			try { EventDelegate.Execute(button.onClick); }
			catch (Exception e) { Fail(e); }
			finally { UIButton.current = null; }
			return true;
		}

		// ---- frames ----
		public static void Run(float seconds)
		{
			int n = Math.Max(1, (int)Math.Ceiling(seconds / FrameStep - 1e-4));
			for (int i = 0; i < n && !Quitted; i++) Frame();
		}

		public static void Frame()
		{
			frame++;
			Input.down.Clear(); Input.up.Clear();
			foreach (KeyCode k in releaseNext) Input.up.Add(k);
			releaseNext.Clear();
			foreach (KeyCode k in pressNext) { Input.down.Add(k); releaseNext.Add(k); }
			pressNext.Clear();

			// Advances by a fixed FrameStep each frame, where Unity reads the wall clock, so this
			// value and Time.time grow by the same amount per frame while timeScale is 1.
			Time.realtimeSinceStartup += FrameStep;
			Time.deltaTime = FrameStep * Time.timeScale;
			Time.time += Time.deltaTime;

			foreach (MonoBehaviour mb in Live(false)) if (started.Add(mb)) Send(mb, "Start");
			fixedAccum += Time.deltaTime;
			if (fixedAccum >= Time.fixedDeltaTime)
			{
				float dt = Time.deltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				while (fixedAccum >= Time.fixedDeltaTime)
				{
					fixedAccum -= Time.fixedDeltaTime;
					Broadcast("FixedUpdate");
					Physics.Step(Time.fixedDeltaTime);
				}
				Time.deltaTime = dt;
			}
			Broadcast("Update");
			foreach (Invocation inv in invokes.ToList())
			{
				if (!invokes.Contains(inv) || Time.time < inv.due) continue;
				if (inv.owner == null) { invokes.Remove(inv); continue; }
				if (inv.repeat > 0) inv.due += inv.repeat; else invokes.Remove(inv);
				Call(inv.owner, inv.method);
			}
			foreach (Coroutine co in coroutines.ToList()) Step(co);
			coroutines.RemoveAll(c => c.done);
			Broadcast("LateUpdate");
			GUI.labels.Clear();
			Broadcast("OnGUI");
			EndOfFrame();
		}

		static void EndOfFrame()
		{
			while (destroyQueue.Count > 0)
			{
				Object o = destroyQueue[0];
				destroyQueue.RemoveAt(0);
				DestroyNow(o);
			}
			if (pendingLevel != null) LoadNow(pendingLevel);
		}

		static IEnumerable<MonoBehaviour> Live(bool onlyStarted)
		{
			return ActiveObjects().SelectMany(g => g.components.OfType<MonoBehaviour>())
				.Where(mb => !mb.destroyed && mb._enabled && awake.Contains(mb) && (!onlyStarted || started.Contains(mb))).ToList();
		}

		static void Broadcast(string message)
		{
			foreach (MonoBehaviour mb in Live(true))
				if (!mb.destroyed && mb._enabled && mb.gameObject.activeInHierarchy) Send(mb, message);
		}

		// ---- levels ----
		static void LoadNow(string name)
		{
			pendingLevel = null;
			if (!scenes.TryGetValue(name, out Action builder))
			{
				Debug.LogError("level '" + name + "' is not in the build");
				return;
			}
			Out.WriteLine("LoadLevel " + name);
			foreach (GameObject root in Roots()) if (!root.persistent) DestroyNow(root);
			Application.loadedLevelName = name;
			Application.loadedLevel = sceneOrder.IndexOf(name);
			Build(builder);
			foreach (MonoBehaviour mb in Live(false))
				if (!destroyQueue.Contains(mb.gameObject.transform.root.gameObject)) Send(mb, "OnLevelWasLoaded", Application.loadedLevel);
		}

		/// <summary>Runs a builder with Awake held back until every object and field it sets is in place.</summary>
		public static void Build(Action builder)
		{
			var outer = buildQueue;
			buildQueue = new List<Component>();
			try { builder(); }
			finally
			{
				List<Component> queued = buildQueue;
				buildQueue = outer;
				foreach (Component c in queued)
					if (!c.destroyed && c.gameObject.activeInHierarchy) Awake(c);
			}
		}

		internal static void Quit()
		{
			Out.WriteLine("Quit");
			foreach (MonoBehaviour mb in Live(false)) Send(mb, "OnApplicationQuit");
			PlayerPrefs.Save();
			Quitted = true;
		}

		// ---- object life ----
		internal static bool IsAwake(Component c) { return awake.Contains(c); }

		internal static void Added(Component c)
		{
			if (buildQueue != null) buildQueue.Add(c);
			else if (c.gameObject.activeInHierarchy) Awake(c);
		}

		static void Awake(Component c)
		{
			if (!awake.Add(c)) return;
			Send(c, "Awake");
			if (c is Behaviour b && b._enabled && !c.destroyed && c.gameObject.activeInHierarchy) Send(c, "OnEnable");
		}

		internal static void ActivationChanged(GameObject go, bool nowActive)
		{
			foreach (Component c in go.components.ToList())
			{
				if (c.destroyed) continue;
				if (nowActive)
				{
					if (buildQueue != null && !awake.Contains(c)) continue;
					if (!awake.Contains(c)) Awake(c);
					else if (c is Behaviour b && b._enabled) Send(c, "OnEnable");
				}
				else
				{
					if (awake.Contains(c) && c is Behaviour b && b._enabled) Send(c, "OnDisable");
					coroutines.RemoveAll(co => co.owner == (object)c);
				}
			}
			foreach (Transform child in go.transform.children.ToList())
				if (child.gameObject.self) ActivationChanged(child.gameObject, nowActive);
		}

		internal static void Destroy(Object obj)
		{
			if (obj == null || destroyQueue.Contains(obj)) return;
			if (obj is GameObject g && g.asset || !(obj is GameObject) && !(obj is Component)) return;
			destroyQueue.Add(obj);
		}

		static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			if (obj is Component comp)
			{
				if (comp is Transform) { DestroyNow(comp.gameObject); return; }
				Retire(comp);
				comp.gameObject.components.Remove(comp);
				return;
			}
			var go = (GameObject)obj;
			foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
			foreach (Component c in go.components.ToList()) Retire(c);
			go.destroyed = true;
			go.transform._parent?.children.Remove(go.transform);
			objects.Remove(go);
		}

		static void Retire(Component c)
		{
			if (awake.Contains(c))
			{
				if (c is Behaviour b && b._enabled && c.gameObject.activeInHierarchy) Send(c, "OnDisable");
				Send(c, "OnDestroy");
			}
			c.destroyed = true;
			awake.Remove(c); started.Remove(c);
			coroutines.RemoveAll(co => co.owner == (object)c);
			invokes.RemoveAll(i => i.owner == (object)c);
		}

		// ---- instantiate ----
		internal static Object Instantiate(Object original)
		{
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			GameObject copy = Copy(source, map);
			copy.name = source.name + "(Clone)";
			foreach (var pair in map.ToList())
				if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
			foreach (var pair in map.ToList())
				if (pair.Value is Component c && !(c is Transform)) Added(c);
			return (Object)map[original];
		}

		static GameObject Copy(GameObject source, Dictionary<object, object> map)
		{
			var go = new GameObject(source.name) { layer = source.layer, tag = source.tag };
			go.self = source.self;
			map[source] = go;
			Transform t = go.transform, s = source.transform;
			t.localPosition = s.localPosition; t.localRotation = s.localRotation; t.localScale = s.localScale;
			map[s] = t;
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.gameObject = go;
				go.components.Add(n);
				map[c] = n;
			}
			foreach (Transform child in s.children)
			{
				GameObject cc = Copy(child.gameObject, map);
				cc.transform._parent = t;
				t.children.Add(cc.transform);
			}
			return go;
		}

		static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			// Copies every public field, including readonly and [NonSerialized] ones. Unity's
			// Instantiate copies only serialized fields and leaves the rest at the values the
			// clone's field initializers give.
			for (Type type = from.GetType(); type != null && type != typeof(Component) && type != typeof(object); type = type.BaseType)
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (f.IsPublic || f.IsDefined(typeof(SerializeField)))
						f.SetValue(to, Convert(f.GetValue(from), map));
		}

		internal static object Convert(object value, Dictionary<object, object> map)
		{
			switch (value)
			{
				case null: return null;
				case Object o: return map.TryGetValue(o, out object m) ? m : o;
				case string _: return value;
				case Array a:
					Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) na.SetValue(Convert(a.GetValue(i), map), i);
					return na;
				case IList list when value.GetType().IsGenericType:
					var nl = (IList)Activator.CreateInstance(value.GetType());
					foreach (object item in list) nl.Add(Convert(item, map));
					return nl;
				case EventDelegate ed: return ed.CopyFor(map);
				// Delegate fields are remapped onto the clone's objects here. Unity does not
				// serialize delegates, so its clone keeps whatever the field initializer set.
				case Delegate d when d.Target is Object t && map.ContainsKey(t):
					return Delegate.CreateDelegate(d.GetType(), map[t], d.Method);
			}
			Type type = value.GetType();
			// Copies private fields without [SerializeField] too, and a null field of such a class
			// stays null by the earlier null case. Unity's serializer copies only serialized
			// fields and gives such a null field a new instance.
			if (!type.IsValueType && type.IsDefined(typeof(SerializableAttribute), false))
			{
				object copy = Activator.CreateInstance(type, true);
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					f.SetValue(copy, Convert(f.GetValue(value), map));
				return copy;
			}
			return value;
		}

		// ---- messages ----
		static MethodInfo Find(Type type, string name, int args)
		{
			if (methods.TryGetValue((type, name, args), out MethodInfo found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(mi => mi.Name == name && mi.GetParameters().Length == args);
			return methods[(type, name, args)] = found;
		}

		/// <summary>Calls a message by name, most derived declaration first, private ones too.</summary>
		internal static object Send(Component c, string name, params object[] args)
		{
			if (!(c is MonoBehaviour)) return null;
			MethodInfo mi = Find(c.GetType(), name, args.Length);
			if (mi == null) return null;
			try { return mi.Invoke(c, args); }
			catch (TargetInvocationException e) { Fail(e.InnerException); return null; }
		}

		internal static object Call(MonoBehaviour mb, string name)
		{
			if (Find(mb.GetType(), name, 0) == null) { Debug.LogError("Method '" + name + "' not found on " + mb.GetType().Name); return null; }
			return Send(mb, name);
		}

		static void Fail(Exception e)
		{
			Errors.Add(e);
			Debug.LogException(e);
		}

		// ---- invoke and coroutines ----
		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
		{
			invokes.Add(new Invocation { owner = owner, method = method, due = Time.time + time, repeat = repeat });
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var co = new Coroutine { owner = owner };
			if (routine == null) { co.done = true; return co; }
			co.stack.Push(routine);
			coroutines.Add(co);
			Step(co);
			return co;
		}

		static void Step(Coroutine co)
		{
			while (!co.done)
			{
				if (co.owner == null || !co.owner.gameObject.activeInHierarchy) { co.done = true; return; }
				switch (co.waitFor)
				{
					case WaitForSeconds _ when Time.time < co.until: return;
					case Coroutine inner when !inner.done: return;
					case WWW www when !www.isDone: return;
				}
				if (co.waitFor == nextFrame && frame < co.resumeFrame) return;
				co.waitFor = null;
				IEnumerator top = co.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Fail(e); co.done = true; return; }
				if (!moved)
				{
					co.stack.Pop();
					co.done = co.stack.Count == 0;
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
				if (y is WaitForSeconds ws) { co.waitFor = ws; co.until = Time.time + ws.seconds; return; }
				if (y is Coroutine || y is WWW) { co.waitFor = y; continue; }
				// Every other yielded value waits exactly one frame and resumes in the next
				// frame's coroutine pass. In Unity, a WaitForEndOfFrame resumes at the end of this
				// frame and a WaitForFixedUpdate resumes after the next physics step.
				co.waitFor = nextFrame;
				co.resumeFrame = frame + 1;
				return;
			}
		}
	}
}
