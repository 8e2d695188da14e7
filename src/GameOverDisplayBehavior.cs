/*
 * Fades this object's material alpha, and that of every renderer beneath it, from zero up to
 * finalAlpha over fadeInTime seconds of TimeManager time, run once as a coroutine from Start.
 */
using UnityEngine;
using System.Collections;

public class GameOverDisplayBehavior : MonoBehaviour {
	
	public float fadeInTime = 1.0f;
	public float finalAlpha = 0.4f;

	// Use this for initialization
	void Start ()
	{
		StartCoroutine(DoAlphaTween ());

	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	IEnumerator DoAlphaTween()
	{
		float currentTime = 0.0f;

		while(currentTime < fadeInTime)
		{
			// Example: finalAlpha 0.4 and fadeInTime 1 give alpha 0.2 at 0.5 s; a fadeInTime of
			// zero or less skips the loop and sets finalAlpha at once.
			SetAlpha (finalAlpha * (currentTime / fadeInTime));
			yield return null;

			currentTime += TimeManager.Instance.DeltaTime;
		}

		SetAlpha (finalAlpha);
	}

	void SetAlpha(float newAlpha)
	{
		Color tempColor = renderer.material.GetColor("_Color");
		tempColor.a = newAlpha;

		renderer.material.SetColor("_Color", tempColor);

		// GetComponentsInChildren also returns this object's own renderer.
		Renderer[] childrenRenderers = GetComponentsInChildren<Renderer>();

		foreach(Renderer rend in childrenRenderers)
		{
			Color tempColor2 = rend.material.GetColor("_Color");
			tempColor2.a = newAlpha;

			rend.material.SetColor("_Color", tempColor2);
		}

	}

}
