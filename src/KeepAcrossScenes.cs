/*
 * Keeps this GameObject alive across scene loads, from Awake onward.
 */
using UnityEngine;

public class KeepAcrossScenes : MonoBehaviour
{
	void Awake()
	{
		DontDestroyOnLoad(gameObject);	
	}
}
