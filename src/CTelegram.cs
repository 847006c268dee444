using UnityEngine;

/// <summary>
/// A message from one object to another, delivered by CDispatcher at DispatchTime.
/// </summary>
public class CTelegram {
	public GameObject Receiver;
	public int Msg;
	public float DispatchTime;

	public CTelegram(GameObject receiver, int msg, float dispatchTime) {
		Receiver = receiver;
		Msg = msg;
		DispatchTime = dispatchTime;
	}
}
