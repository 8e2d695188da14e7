using UnityEngine;

public class WallScript : MonoBehaviour {

    /// <summary>
    /// Zero by default, so a wall pushes nothing until a direction is set.
    /// </summary>
    public Vector3 PushDirection = Vector3.zero;
    public float RepelForce = 10f;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
