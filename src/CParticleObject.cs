/*
 * Drives an optional ParticleSystem fetched in Awake. With one, Play clears and restarts it, Stop
 * halts it, and ReserveRecycle clears it and passes its duration to the base overload. Without
 * one, the GameObject is toggled and Duration is passed instead.
 */
using UnityEngine;

public class CParticleObject :CPoolObject {
	ParticleSystem particle;

	public float Duration = 5;

	void Awake() {
		particle =GetComponent<ParticleSystem> ();
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void Play() {
		if(null == particle) {
			gameObject.SetActive(true);
			return;
		}
		particle.Clear ();
		particle.Play ();
	}
	public void Stop() {
		if(null == particle) {
			gameObject.SetActive(false);
			return;
		}
		particle.Stop();
	}

	public void ReserveRecycle() {
		if(null == particle) {
			ReserveRecycle(Duration);
			return;
		}
		particle.Clear ();
		ReserveRecycle(particle.duration);
	}
}
