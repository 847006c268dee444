/*
 * Initializes Math3d once, when this component's Start runs.
 */
using UnityEngine;

public class UseMath3d : MonoBehaviour {

	void Awake () {
	
	}

	void Start () {
		Math3d.Init();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
