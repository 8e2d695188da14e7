/*
 * Field camera that follows the player through StayBetweenObjects. On player death it disables
 * that follow and slides toward the last seen player position. On respawn it tweens to the new
 * player, then re-enables the follow. Init needs a player present.
 */
using UnityEngine;
using System.Collections;

public class CameraBehavior : GameFieldObject {
    private GameObject player;
    private Vector3 prevPlayerPos;
    private float prevT;

    public override void Init(GameFieldManagerBehavior Base)
    {
        GetComponent<StayBetweenObjects>().object1 = Base.Player.transform;

        Base.PlayerWatcher.OnPlayerGameObjectChanged += PlayerChanged;
        Base.PlayerWatcher.OnPlayerDeath += PlayerDied;

        player = Base.Player.gameObject;
    }

    void Update() {
        if (player != null)
        {
            // Cached every frame because after death the player object may be gone when
            // UnzoomCamera reads it.
            prevPlayerPos = player.transform.position;
        }
    }

    void PlayerDied()
    {
        // The current blend factor becomes the starting point of the unzoom.
        prevT = GetComponent<StayBetweenObjects>().smoothedT;
        GetComponent<StayBetweenObjects>().enabled = false;
        StartCoroutine(UnzoomCamera());
    }

    void PlayerChanged(GameObject newPlayer)
    {
        player = newPlayer;
        GetComponent<StayBetweenObjects>().object1 = newPlayer.transform;
        StartCoroutine(TweenToRespawnedPlayer(newPlayer));
    }

    IEnumerator UnzoomCamera()
    {
        // Runs only with more than one world; with a single world the camera stays where it was.
        if (ScreenManager.Instance.WorldCount > 1)
        {
            Vector3 pointA = GetComponent<StayBetweenObjects>().object2.position;
            Vector3 pointB = prevPlayerPos;
            float f = 0f;
            while (f < 1f)
            {
                // Over one unit of TimeManager time, t eases from the saved factor to 0.25 between
                // object2 and the last player position.
                float t = Mathf.Lerp(prevT, 0.25f, f);
                transform.position = Vector3.Lerp(pointA, pointB, t);

                yield return null;
                f += TimeManager.Instance.DeltaTime;
            }
            // Snaps to the exact end value, since f can overshoot 1.
            transform.position = Vector3.Lerp(pointA, pointB, 0.25f);

        }
    }
    IEnumerator TweenToRespawnedPlayer(GameObject player)
    {
        Vector3 start = transform.position;
        float f = 0f;
        while (f < 1f)
        {
            // Quits if the new player is destroyed mid-tween, which leaves following disabled.
            if (player == null) yield break;
            // Pins the factor at 0.25 every frame so the moving target keeps the same framing the
            // unzoom ended on.
            GetComponent<StayBetweenObjects>().t = 0.25f;
            GetComponent<StayBetweenObjects>().smoothedT = 0.25f;
            Vector3 end = GetComponent<StayBetweenObjects>().RetrievePosition();
            transform.position = Vector3.Lerp(start, end, f);

            yield return null;
            f += TimeManager.Instance.DeltaTime;
        }
        GetComponent<StayBetweenObjects>().enabled = true;
    }

}
