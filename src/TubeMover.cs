/*
 * Every frame, moves this object toward -z and wraps it 162 units back once it passes -13.5. It
 * also spins the object slowly about z, with both steps scaled by timeScale.
 */
using UnityEngine;

public class TubeMover : MonoBehaviour {

    public float movementSpeed = 0.01f;
	
	// Update is called once per frame
	void Update () {
        Vector3 pos = transform.position;
        pos.z -= movementSpeed * Time.timeScale;
        if( pos.z < -13.5f )
        {
            pos.z += 162;
        }

        transform.position = pos;
        transform.localRotation *= Quaternion.AngleAxis(0.05f * Time.timeScale, Vector3.forward);
	}
}
