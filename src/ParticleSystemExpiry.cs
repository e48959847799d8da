/*
 * Destroys its GameObject once the particle system found on it, or on its children, has no live
 * particles left.
 */
using UnityEngine;

public class ParticleSystemExpiry : MonoBehaviour {

	public ParticleSystem target;

	void Start () {
		if (null == target)
			target = GetComponent<ParticleSystem>();
		
		if (null == target)
			target = GetComponentInChildren<ParticleSystem>();

		// Disabling stops Update from running with a null target. A looping system stays alive, so
		// it would never be destroyed.
		if (null == target)
			enabled = false;
		else if (target.loop)
			Debug.LogWarning("ParticleSystemExpiry will not work with looping ParticleSystems");
	}

	// Update is called once per frame
	void Update () {
		if (!target.IsAlive())
			Destroy(gameObject);
	}
}
