/*
 * Watches the player object and, once it is gone, raises OnPlayerDeath and starts a coroutine that
 * waits RespawnTime of game time before RespawnPlayer. A respawn spends one life, instantiates
 * PlayerMover as a child on the InvulnerablePlayer layer, announces it through
 * OnPlayerGameObjectChanged and fades it in for InvulnerableTime before moving it to the Player
 * layer. With no lives left, OnFailedRespawn is raised instead and respawning stays true, so no
 * further deaths are detected.
 */
using UnityEngine;
using System.Collections;

public class PlayerDeathWatcher : GameFieldObject
{
    public float RespawnTime = 5;
    public float InvulnerableTime = 3;
    private GameObject PlayerGameObject;
    /// <summary>
    /// True while a respawn is pending or impossible; it stops Update from starting a second
    /// respawn.
    /// </summary>
    private bool respawning = false;

    public delegate void PlayerChangedHandler(GameObject NewPlayer);
    public delegate void PlayerDiedHandler();
    public delegate void RespawnFailureHandler();
    public event PlayerChangedHandler OnPlayerGameObjectChanged;
    public event PlayerDiedHandler OnPlayerDeath;
    public event RespawnFailureHandler OnFailedRespawn;

    public override void Init( GameFieldManagerBehavior Base )
    {
        PlayerGameObject = Base.Player.gameObject;
        if( !PlayerGameObject )
        {
            Debug.LogError( "Script::PlayerDeathWatcher: Player not specified." );
            // Marking this keeps Update from treating the missing player as a death.
            respawning = true;
        }
    }

    void Update()
    {
        if( !PlayerGameObject && !respawning )
        {
            if( OnPlayerDeath != null )
            {
                OnPlayerDeath();
            }
            StartCoroutine( StartRespawnPlayer() );
            // Set in the same frame the coroutine starts, so later frames during the wait do not
            // start another.
            respawning = true;
        }
    }

    IEnumerator StartRespawnPlayer()
    {
        float respawnTimeLeft = RespawnTime;
        while( respawnTimeLeft > 0 )
        {
            respawnTimeLeft -= TimeManager.Instance.DeltaTime;
            // The countdown uses TimeManager.Instance.DeltaTime each frame, so the wait follows
            // that manager's clock.
            yield return new WaitForEndOfFrame();
        }
        RespawnPlayer();
    }

    public void RespawnPlayer()
    {
        if( PlayerDataManager.Instance.PlayerLivesLeft > 0 )
        {
            PlayerDataManager.Instance.PlayerLivesLeft--;
            PlayerGameObject = Instantiate( Resources.Load( "PlayerMover" ), transform.position, Quaternion.identity ) as GameObject;
            PlayerGameObject.transform.parent = gameObject.transform;
            PlayerGameObject.layer = LayerMask.NameToLayer( "InvulnerablePlayer" );
            StartCoroutine( FadeInPlayer() );

            if( OnPlayerGameObjectChanged != null )
            {
                OnPlayerGameObjectChanged( PlayerGameObject );
            }
            respawning = false;
        }
        else if( OnFailedRespawn != null )
        {
            OnFailedRespawn();
        }
    }

    public IEnumerator FadeInPlayer()
    {
        float timeLeft = InvulnerableTime;

        while( timeLeft > 0 )
        {
            // fadeInAmount falls from 1 toward 0; e.g. with InvulnerableTime 3 and 1.5 left it is
            // 0.5, giving red and blue 0.5 and green 0.75.
            float fadeInAmount = timeLeft / InvulnerableTime;

            // Renderers are collected each frame from this object's children, which include the
            // new player because it is parented here.
            Renderer[] children = GetComponentsInChildren<Renderer>();
            foreach( Renderer r in children )
            {
                Color fadeColor = Color.white;
                fadeColor.r = fadeColor.b = fadeInAmount;
                fadeColor.g = 0.5f + fadeInAmount / 2.0f;
                r.material.SetColor( "_Color", fadeColor);
            }
            timeLeft -= TimeManager.Instance.DeltaTime;

            yield return null;
        }
        // Ends invulnerability by moving the player back to the Player layer.
        PlayerGameObject.layer = LayerMask.NameToLayer( "Player" );
    }
}
