/*
 * Player bullet that gets one force push on start, lives for the player's bullet lifetime in
 * TimeManager time, and on any collision spawns particles and destroys itself. The death-particle
 * and firing-sound prefabs are loaded once into static fields and reused by every bullet.
 */
using UnityEngine;
using System.Collections;

public class BulletBehavior : MonoBehaviour {

    public float speed = 300;
    public Vector3 Direction = Vector3.forward;

    public float lifetime = 1;

    private static GameObject SoundCreate;
    private static GameObject ParticleDeath;

	// Use this for initialization
	void Start () {
        if (ParticleDeath == null)
        {
            ParticleDeath = Resources.Load("BulletDeathParticles") as GameObject;
        }
        if (SoundCreate == null)
        {
            SoundCreate = Resources.Load("BulletNoise") as GameObject;
        }

        StayBetweenObjects stayBetween = GetComponentInChildren<StayBetweenObjects>();
        if (stayBetween != null)
        {
            // Points the child follower at this field's camera.
            stayBetween.object1 = GameFieldManagerBehavior.GetWorldRoot(this.gameObject).FieldCamera.transform;
        }

		rigidbody.AddRelativeForce(Direction * speed);

        // Player stats overwrite the inspector lifetime before the countdown starts.
        lifetime = PlayerDataManager.Instance.playerStats.bulletLifetime;
        StartCoroutine(DestroyBullet());

        GameObject menuItemViewer = GameObject.FindGameObjectWithTag("MenuItemViewer");
        if (menuItemViewer)
        {
            // The firing sound spawns at the MenuItemViewer position, offset by the bullet's local
            // position.
            Instantiate(SoundCreate, menuItemViewer.transform.position + this.transform.localPosition, Quaternion.identity);
        }
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnCollisionEnter(Collision c)
    {
        Instantiate(ParticleDeath, transform.position, Quaternion.AngleAxis(180,Vector3.right));
        Destroy(this.gameObject);
    }

    IEnumerator DestroyBullet()
    {
        float lifetimeLeft = lifetime;
        while( lifetimeLeft > 0 )
        {
            // Counts down with TimeManager's delta instead of Unity's, so the lifetime follows
            // that clock.
            lifetimeLeft -= TimeManager.Instance.DeltaTime;
            yield return null;
        }
        
        // Skipped if the object was deactivated in the meantime.
        if (gameObject.activeSelf)
            Destroy(this.gameObject);
    }
}
