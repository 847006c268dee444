using UnityEngine;

/// <summary>
/// A message from one object to another, delivered by CDispatcher at DispatchTime.
/// </summary>
public class CTelegram {
	public GameObject Sender;
	public GameObject Receiver;
	public int Msg;
	public float DispatchTime;

	public CTelegram(GameObject sender, GameObject receiver, int msg, float dispatchTime) {
		Sender = sender;
		Receiver = receiver;
		Msg = msg;
		DispatchTime = dispatchTime;
	}
}
