/*
 * Drifts a panel in local z around its starting depth. Each idle frame has a ProbabilityToMove
 * chance of picking a new random target and easing toward it.
 */
using UnityEngine;
using System.Collections;

public class PanelBehavior : MonoBehaviour {

    public float MoveScale = 2.5f;
    public float ProbabilityToMove = 0.05f;

    float defaultZ;

    bool moving = false;
    

	// Use this for initialization
	void Start () {
        defaultZ = transform.localPosition.z;
        RandomMove();
	}
	
	// Update is called once per frame
	void Update () {
        if (!moving && Random.value < ProbabilityToMove)
        {
            RandomMove();
        }
	}

    void RandomMove()
    {
        moving = true;
        float randomZ = Random.value;
        randomZ -= 0.5f;
        // Maps 0..1 to -MoveScale..MoveScale around defaultZ; 0.75 with a scale of 2.5 gives
        // defaultZ + 1.25.
        randomZ *= 2;
        randomZ *= MoveScale;
        randomZ = defaultZ + randomZ;
        StartCoroutine(MoveTo(randomZ));
    }

    IEnumerator MoveTo(float newZ)
    {
        Vector3 currentPosition = transform.localPosition;
        while (Mathf.Abs(currentPosition.z - newZ) > 0.01f)
        {
            yield return null;
            if (TimeManager.Instance.GamePaused)
                continue;
            // Closes 1% of the remaining gap per unpaused frame until within 0.01.
            currentPosition.z = newZ * 0.01f + 0.99f * currentPosition.z;
            transform.localPosition = currentPosition;
        }
        moving = false;

    }
}
