/*
 * Destroys this object once its ParticleSystem is no longer alive, checking every frame; an object
 * without a ParticleSystem is left alone.
 */
using UnityEngine;
using System.Collections;

public class DeathParticleBehavior : MonoBehaviour {


	// Use this for initialization
	void Start () {
        StartCoroutine(MonitorParticles());
	}

    IEnumerator MonitorParticles()
    {
        ParticleSystem system = GetComponent<ParticleSystem>();
        if (system == null)
            yield break;
        while (system.IsAlive())
        {
            yield return null;
        }

        Destroy(this.gameObject);
    }
}
