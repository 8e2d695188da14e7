/*
 * Plays every animation state on this object in a loop, at a speed equal to the followed
 * rigidbody's speed but never below MinimumRotationSpeed.
 */
using UnityEngine;

public class SpeedRotator : MonoBehaviour 
{
    public Rigidbody ObjectToFollow;
    public float MinimumRotationSpeed;
	// Use this for initialization
	void Start () 
    {
        // Falls back to this object's own rigidbody when none is assigned.
        if( ObjectToFollow == null )
        {
            if( rigidbody != null )
            {
                ObjectToFollow = rigidbody;
            }
            else
            {
                Debug.LogError( "Script::SpeedRotator: In order to rotate to speed, Object To Follow must be specified, or the object the script is attached to must have a Rigid Body." );
            }
        }

        foreach( AnimationState anim in animation )
        {
            anim.wrapMode = WrapMode.Loop;
        }
	}
	
	// Update is called once per frame
	void Update () 
    {    
	}

    void FixedUpdate()
    {
        float speed = ObjectToFollow.velocity.magnitude;

        foreach( AnimationState a in animation )
        {
            // E.g. with minimum 1, a speed of 0.2 plays at 1 and a speed of 3 plays at 3.
            a.speed = Mathf.Max( speed, MinimumRotationSpeed );
        }
    }
}
