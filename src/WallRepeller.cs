/*
 * While touching a Walls-layer object, pushes this rigidbody each physics step along that wall's
 * PushDirection, scaled by the wall's RepelForce and by RepelScale.
 */
using UnityEngine;

public class WallRepeller : MonoBehaviour {

    public float RepelScale = 1f;

	void Start () {
	
	}
	
	void Update () {
	
	}

    void OnCollisionStay(Collision c)
    {
        GameObject wall = c.gameObject;
        if (wall.layer == LayerMask.NameToLayer("Walls"))
        {
            WallScript ws = wall.GetComponent<WallScript>();
            // A wall without a WallScript is logged and ignored.
            if (ws == null)
            {
                Debug.LogError("Couldn't get the WallScript of the other game object.");
                return;
            }
            rigidbody.AddForce(ws.RepelForce * ws.PushDirection * RepelScale);
        }
    }
}
