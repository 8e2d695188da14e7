/*
 * Each frame, places this object on the line between object1 and object2, with smoothedT easing
 * toward t by smoothFactor. A smoothedT of 1 puts it on object1, and 0.25 puts it a quarter of the
 * way from object2 to object1.
 */
using UnityEngine;

public class StayBetweenObjects : MonoBehaviour
{
	public Transform object1;
	public Transform object2;

	public float smoothedT;
	public float t = 0.5f;

	public bool smooth = true;
	public float smoothFactor = 0.05f;

	// Use this for initialization
	void Start ()
	{
		smoothedT = t;
	}

	void OnEnable()
	{
		smoothedT = t;
	}

	// Update is called once per frame
	void Update ()
	{
		if(object1 == null || object2 == null)
		{
			return;
		}

		transform.position = RetrievePosition();

		if(smoothedT != t)
		{
			smoothedT = smoothFactor * t + (1 - smoothFactor) * smoothedT;
		}
	}

	public Vector3 RetrievePosition()
	{
		if(object1 == null || object2 == null)
		{
			Debug.LogError("Object 1 or 2 is null.");
		}

		return smoothedT * object1.position + (1.0f - smoothedT) * object2.position;
	}
}
