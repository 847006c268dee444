// Stand-in for the UnionAssets.FLE event library (CEvent and the event dispatcher) that the Android and iOS plug-ins build on.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnionAssets.FLE
{
	/// <summary>
	/// Events are dispatched by name: dispatch calls each listener registered under that name in
	/// order, working over a copy of the list, and hands data handlers a new CEvent.
	/// </summary>
	public delegate void EventHandlerFunction();
	public delegate void DataEventHandlerFunction(CEvent e);

	public class CEvent
	{
		public string name { get; private set; }
		public object data { get; private set; }
		public CEvent(string name, object data) { this.name = name; this.data = data; }
	}

	public class EventDispatcher : MonoBehaviour
	{
		readonly Dictionary<string, List<System.Delegate>> listeners = new Dictionary<string, List<System.Delegate>>();

		public void addEventListener(string eventName, EventHandlerFunction handler) { Listeners(eventName).Add(handler); }
		public void addEventListener(string eventName, DataEventHandlerFunction handler) { Listeners(eventName).Add(handler); }
		public void removeEventListener(string eventName, EventHandlerFunction handler) { Listeners(eventName).Remove(handler); }
		public void removeEventListener(string eventName, DataEventHandlerFunction handler) { Listeners(eventName).Remove(handler); }

		public void dispatch(string eventName, object data = null)
		{
			foreach (System.Delegate d in Listeners(eventName).ToList())
			{
				if (d is EventHandlerFunction f) f();
				else ((DataEventHandlerFunction)d)(new CEvent(eventName, data));
			}
		}

		List<System.Delegate> Listeners(string eventName)
		{
			if (!listeners.TryGetValue(eventName, out var list)) listeners[eventName] = list = new List<System.Delegate>();
			return list;
		}
	}
}
