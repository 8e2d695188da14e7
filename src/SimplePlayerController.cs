/*
 * On each physics step, pushes the rigidbody with a force equal to input movement times ShipSpeed
 * along the configured horizontal and vertical directions.
 */
using UnityEngine;

public class SimplePlayerController : MonoBehaviour 
{
	public float ShipSpeed = 5.0f;
	public Vector3 HorizontalDirection = Vector3.right;
	public Vector3 VerticalDirection = Vector3.up;

	// Use this for initialization
	void Start () 
	{

	}

	void FixedUpdate()
	{	
		float horizontalSpeed = InputManager.Instance.HorizontalMovement * ShipSpeed;
		float verticalSpeed = InputManager.Instance.VerticalMovement * ShipSpeed;
		
		rigidbody.AddForce( HorizontalDirection * horizontalSpeed + VerticalDirection * verticalSpeed );
	}
}
