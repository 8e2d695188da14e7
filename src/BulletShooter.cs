using UnityEngine;

/// <summary>
/// Fires while the shoot input is non-zero, waiting TimeBetweenBullets between shots and adding a
/// random angle inside the spread.
/// </summary>
public class BulletShooter : MonoBehaviour 
{	
	public float TimeBetweenBullets = .1f;

	public float MaxAngleOfSpread = 10.0f;
	public float MinAngleOfSpread = -10.0f;
	
	private float TimeToNextBullet;

    private GameObject BulletGameObject;

	// Use this for initialization
	void Start () 
	{
        BulletGameObject = Resources.Load( "Bullet" ) as GameObject;
		TimeBetweenBullets = PlayerDataManager.Instance.playerStats.rateOfFire;
		MaxAngleOfSpread = PlayerDataManager.Instance.playerStats.weaponSpread;
		// The range is symmetric around zero, so a negative weaponSpread is what inverts it.
		MinAngleOfSpread = -PlayerDataManager.Instance.playerStats.weaponSpread;
		if(MinAngleOfSpread > MaxAngleOfSpread)
		{
			Debug.LogError( "Script::BulletShooter: Min Angle Of Spread is greater than Max Angle of Spread.");
			float temp = MaxAngleOfSpread;
			MaxAngleOfSpread = MinAngleOfSpread;
			MinAngleOfSpread = temp;
		}
	}

	void Update()
	{
        if( !BulletGameObject )
            return;



		// Stats are read again every frame, so upgrades take effect at once and the values set in
		// the inspector are overwritten.
		TimeBetweenBullets = PlayerDataManager.Instance.playerStats.rateOfFire;
		MaxAngleOfSpread = PlayerDataManager.Instance.playerStats.weaponSpread;
		MinAngleOfSpread = -MaxAngleOfSpread;

		if(TimeToNextBullet > 0.0f)
		{
			// Leftover time is not carried into the next shot, so the real fire interval is
			// rounded up to whole frames.
			TimeToNextBullet -= TimeManager.Instance.DeltaTime;
		}
		else			// Shoot a bullet if we are able to
		{
			float horizontalDirection = InputManager.Instance.HorizontalShoot;
			float verticalDirection = InputManager.Instance.VerticalShoot;
			
			
			// Movement and shooting input are read separately; firing happens only while the game
			// is unpaused and some aim input is present.
			if(!TimeManager.Instance.GamePaused && ( !Mathf.Approximately(horizontalDirection,0.0f) || !Mathf.Approximately(verticalDirection, 0.0f ) ) )
			{
				ShootBullet( horizontalDirection, verticalDirection );
			}
		}
	}
	
	// Shoots a bullet in the direction specified, whether it be keyboard keys or a joystick
	private void ShootBullet( float xPos, float yPos )
	{
        // Angle of the bullet in Euler degrees with randomized spread.
		float bulletRotationDeg = Random.value * (MaxAngleOfSpread - MinAngleOfSpread) + MinAngleOfSpread;
		
		// Where the bullet winds up going depends on where the player is aiming and the angle of spread
		float bulletFacingDir = ((Mathf.Atan2(yPos, xPos) * Mathf.Rad2Deg) + bulletRotationDeg) - 90;
		
		// We need to rotate our default bullet so that it is facing the right direction
		GameObject newBullet = Instantiate(BulletGameObject, transform.position, Quaternion.AngleAxis(bulletFacingDir, Vector3.forward )) as GameObject;
		
		// We need to set this as a child of the world so that we can have it removed when the world resets
        newBullet.transform.parent = GameFieldManagerBehavior.GetWorldRoot( gameObject ).transform;
		
		// Example: a spread of 10 gives a random offset from -10 to 10 degrees; the subtraction of
		// 90 is there because the bullet prefab points along +Y.
		TimeToNextBullet = TimeBetweenBullets;
	}

    // Find the bullet game object that is under the world
    private GameObject FindBulletGameObject()
    {
        // First get the world that we are in
        GameObject worldRoot = GameFieldManagerBehavior.GetWorldRoot( gameObject ).gameObject;
        // Then get all of the bullet game objects that are under that world
        BulletBehavior[] bullets= worldRoot.GetComponentsInChildren<BulletBehavior>( true );
        // Search for the first that has (Clone) in the name. The (Clone) is added
        //  by unity when a game object is instantiated from a resource.
        foreach( BulletBehavior b in bullets )
        {
            string s = b.gameObject.name;
            // Returns the first bullet whose name does not contain "(Clone)".
            if( !s.Contains( "(Clone)" ) )
            {
                return b.gameObject;
            }
        }
        return null;
    }
}
