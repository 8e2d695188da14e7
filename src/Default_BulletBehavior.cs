/*
 * Simpler bullet pushed once by a relative force. It is destroyed on any collision or after
 * lifetime seconds of Unity's scaled time, whichever comes first.
 */
using UnityEngine;
using System.Collections;

public class Default_BulletBehavior : MonoBehaviour {

    public float speed = 200;
    public Vector3 Direction = Vector3.forward;

    public float lifetime = 1;

	// Use this for initialization
	void Start () {
		rigidbody.AddRelativeForce(Direction * speed);
        StartCoroutine(DestroyBullet());
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnCollisionEnter(Collision c)
    {
        Destroy(this.gameObject);
    }

    IEnumerator DestroyBullet()
    {
        yield return new WaitForSeconds(lifetime);
        // Skipped if the object was deactivated in the meantime.
        if (gameObject.activeSelf)
            Destroy(this.gameObject);
    }
}
