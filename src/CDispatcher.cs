/*
 * Hands each telegram to the handler passed with it. A delay of zero or less runs the handler at
 * once, inside Dispatch. Any other delay queues the pair, and Update delivers it on the first
 * frame whose time has reached Time.time plus the delay.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Delivers telegrams to their handlers, at once or after their delay.
/// </summary>
public class CDispatcher : MonoBehaviour {
	private List<KeyValuePair<CTelegram, Func<CTelegram, bool>>> _queue = new List<KeyValuePair<CTelegram, Func<CTelegram, bool>>>();

	public void Dispatch(GameObject sender, GameObject receiver, int msg, float delay, Func<CTelegram, bool> handler) {
		CTelegram telegram = new CTelegram(receiver, msg, Time.time + delay);
		if (delay <= 0.0f) {
			handler(telegram);
		} else {
			_queue.Add(new KeyValuePair<CTelegram, Func<CTelegram, bool>>(telegram, handler));
		}
	}

	void Update() {
		// Iterating over a copy keeps removals, and any handler that dispatches again while
		// running, from changing the list being walked.
		foreach (var item in _queue.ToArray()) {
			if (Time.time < item.Key.DispatchTime) {
				continue;
			}
			_queue.Remove(item);
			item.Value(item.Key);
		}
	}
}
