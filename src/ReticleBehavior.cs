/*
 * Places the aiming reticle ahead of the player on each unpaused frame, along the input aiming
 * vector scaled by bullet lifetime. Init fills in the camera and Parent from the field manager
 * when they are unset, and the player watcher and input events hide the reticle while the player
 * is dead or a controller is in use.
 */
using UnityEngine;

public class ReticleBehavior : GameFieldObject 
{
    public Camera worldCam;
    public Transform Parent;
    public Vector3 PlayerPosition = Vector3.zero;
    public Vector3 PlayerMovementPlaneNormal = Vector3.back;

    // Use this for initialization
    public override void Init(GameFieldManagerBehavior Base)
    {
        if (!worldCam)
        {
            worldCam = Base.FieldCamera.camera;	
            if (worldCam == null)
            {
                Debug.LogError("Script::ReticleBehavior: worldCam was not set.");
            }
        }

        if (!Parent)
        {
            Parent = Base.Player.transform;
            if (!Parent)
            {
                Debug.LogWarning("Script::ReticleBehavior: Parent not set! Scale won't happen.");
            }
        }

        Base.PlayerWatcher.OnPlayerDeath += PlayerDied;
        Base.PlayerWatcher.OnPlayerGameObjectChanged += PlayerRespawn;

        InputManager.Instance.PlayerChangedInputMethod += PlayerChangeInput;
        if (InputManager.Instance.PlayerUsingController)
        {
            gameObject.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {

        // Without a camera the reticle stays where it is.
        if (worldCam == null)
        {
            return;
        }

        if ( !TimeManager.Instance.GamePaused )
        {
            // Get our target position
			Vector3 targetPosition = InputManager.Instance.AimingVector * PlayerDataManager.Instance.playerStats.bulletLifetime * 7;
			
            // The base position comes from the world root's Player each frame, not from Parent;
            // e.g. aiming vector (1,0,0) with lifetime 2 puts the reticle 14 units to the player's
            // right.
            Vector3 worldPos = GameFieldManagerBehavior.GetWorldRoot(gameObject).Player.transform.position;
            transform.position = worldPos;
            transform.position += targetPosition;
        }
    }

    void PlayerDied()
    {
        gameObject.SetActive(false);
    }

    void PlayerRespawn(GameObject newPlayer)
    {
        // Parent follows the respawned player.
        Parent = newPlayer.transform;
        gameObject.SetActive(true);
    }

    void PlayerChangeInput(bool UsingController)
    {
        if (UsingController)
        {
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);
        }
    }
}
