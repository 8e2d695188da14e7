/*
 * Shows a logo until displayTime seconds pass or any key is pressed, then fades it out and loads
 * level 1. DoLogo runs the wait and then the fade, lowering the material's _Alpha each frame.
 */
using UnityEngine;
using System.Collections;

public class DPLogo : MonoBehaviour
{
	public Texture2D ControllerTexture;
	public float displayTime = 3;
	
	// Use this for initialization
	void Start ()
	{
		StartCoroutine(DoLogo());
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	
	IEnumerator DoLogo()
	{
		yield return StartCoroutine(WaitForFade());
		
		yield return StartCoroutine(FadeLogo());
		
		Application.LoadLevel(1);
	}
	
	IEnumerator WaitForFade ()
	{
		float timeLeft = displayTime;
		
		while(timeLeft > 0 && !Input.anyKey)
		{
			yield return null;
			timeLeft -= Time.deltaTime;
		}
		
		yield break;
	}
	
	IEnumerator FadeLogo()
	{
		float alpha = 1f;
		
		while(alpha > 0)
		{
			// The fixed step of 0.02 takes about 50 frames to reach zero, so the fade length
			// depends on frame rate.
			alpha -= 0.02f;
			renderer.material.SetFloat("_Alpha", alpha);
			
			yield return null;
		}
		
		yield break;
	}
	
	IEnumerator FadeIn()
	{
		float alpha = 0f;
		
		while(alpha < 1)
		{
			alpha += 0.1f;
			renderer.material.SetFloat("_Alpha", alpha);
			
			yield return null;
		}
		
		yield break;
	}
}
