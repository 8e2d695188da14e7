using UnityEngine;

/// <summary>
/// Turns the object to face along its velocity; below MinSpeed the direction is noisy, so the last
/// rotation is kept.
/// </summary>
public class RotateToVelocity : MonoBehaviour 
{
	public Vector3 forward = Vector3.forward;
    float MinSpeed = 0.1f;

	// Use this for initialization
	void Start () 
	{

	}
	
	// Update is called once per frame
	void Update () 
	{
        if( rigidbody.velocity.magnitude > MinSpeed )
        {
            transform.rotation = Quaternion.FromToRotation( forward, rigidbody.velocity.normalized );
        }
	}
}
