/*
 * Shows a teleport destination marker: it fades in during the first half of timeToTeleport,
 * shrinks to zero over the whole time, then destroys itself. At T = 3 seconds and 0.75 seconds in,
 * alpha is 0.5 and a starting scale of 0.5 has shrunk to 0.375.
 */
using UnityEngine;
using System.Collections;

public class TeleportRadialBehavior : MonoBehaviour {

	public float timeToTeleport = 3.0f;
	public float startingScale = 0.5f;

	void Start ()
	{
		StartCoroutine(FadeInAndScale());
	}

	IEnumerator FadeInAndScale()
	{
		var currentTime = 0.0f;
		while (currentTime < timeToTeleport)
		{
			var alpha = ((currentTime / timeToTeleport) * 2);
			alpha = Mathf.Clamp(alpha, 0.0f, 1.0f);
			SetAlpha(Mathf.Lerp(0.0f, 1.0f, alpha));
			SetScale(Mathf.Lerp(startingScale, 0.0f, currentTime / timeToTeleport));
			yield return null;
			currentTime += TimeManager.Instance.DeltaTime;
		}
		Destroy(gameObject);
	}

	void SetAlpha(float newAlpha)
	{
		renderer.material.SetFloat("_Alpha", newAlpha);
	}

	void SetScale(float newScale)
	{
		var vector = Vector3.one * newScale;
		transform.localScale = vector;
	}
}
