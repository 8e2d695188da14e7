/*
 * Turns the attached light off when the player dies and back on when a new player spawns, pointing
 * StayBetweenObjects' second target at the new player's transform when that component is present.
 */
using UnityEngine;

public class PlayerLightBehavior : GameFieldObject
{
    // Use this for initialization
    public override void Init( GameFieldManagerBehavior Base )
    {
        Base.PlayerWatcher.OnPlayerGameObjectChanged += PlayerChanged;
        Base.PlayerWatcher.OnPlayerDeath += PlayerDied;
    }

    // Update is called once per frame
    void Update()
    {

    }

    void PlayerDied()
    {
        GetComponent<Light>().enabled = false;
    }

    void PlayerChanged(GameObject newPlayer)
    {
        GetComponent<Light>().enabled = true;
        StayBetweenObjects so = GetComponent<StayBetweenObjects>();
        if( so != null )
        {
            so.object2 = newPlayer.transform;
        }
    }
}
