/*
 * Base class for enemies that die on contact with the player or player bullets, add ScoreValue to
 * the score and play a death sound. When their field's game over fires, they migrate to a random
 * alive field. Subclasses drive the migration in two stages: while MovementOverride is set they
 * walk toward OverridePosition, and on arrival they call OnArrivedAtOverriddenPosition. The first
 * stage reparents the enemy into the new field; the second reaches a random spot inside it. Wall
 * repellers are disabled for the whole walk and re-enabled at its end.
 */
using UnityEngine;

public abstract class BaseEnemyBehavior : GameFieldObject
{
    public uint ScoreValue;
    public AudioClip DeathSound;

    /// <summary>
    /// A fresh enemy's transitionStatus defaults to the first member, so its position matters for
    /// the Init check.
    /// </summary>
    private enum WorldTransitionStatus
    {
        STS_ToNewWorld,             // KEEP ME FIRST
        STS_ToValidPosition,        // KEEP ME SECOND
    }

    protected bool MovementOverride = false;    // Some sort of trickery we need to do with the enemy
    protected Vector3 OverridePosition;         // decent place to move to

    private GameFieldManagerBehavior NewGameWorld;
    private WorldTransitionStatus transitionStatus;

    public override void Init(GameFieldManagerBehavior Base)
    {
        // While the walk to another field is running, stay off the game-over event so
        // re-initializing cannot trigger another move; the arrival re-initializes on the new field.
        if (MovementOverride && transitionStatus == WorldTransitionStatus.STS_ToNewWorld)
            return;

        Base.OnWorldGameOver += OnWorldGameOver;

        // A field without a player is already over, so the enemy starts migrating at once.
        if (Base.Player == null)
            OnWorldGameOver();
    }

    void OnCollisionEnter(Collision c)
    {
        GameObject collider = c.gameObject;
        if (collider.layer == LayerMask.NameToLayer("PlayerBullets") || collider.layer == LayerMask.NameToLayer("Player"))
        {
            OnDeath(collider);
            // Destroy takes effect at the end of the frame, so the score line after it still runs.
            Destroy(this.gameObject);
            PlayerDataManager.Instance.PlayerScore += this.ScoreValue;
        }
    }

    protected virtual void OnDeath(GameObject destroyer)
    {
        // Leaves the current field's event so a later game over does not call back into a dead
        // enemy.
        GameFieldManagerBehavior.GetWorldRoot(gameObject).OnWorldGameOver -= OnWorldGameOver;

        GameObject menuItemViewer = GameObject.FindGameObjectWithTag("MenuItemViewer");
        // The sound holder is placed under the MenuItemViewer-tagged object at the enemy's local
        // position; without that object, or with sound effects off, nothing plays.
        if (menuItemViewer && PlayerDataManager.Instance.playerSettings.SoundEffectsEnabled)
        {
            GameObject audioHolder = new GameObject("EnemyDeathSound");
            audioHolder.AddComponent(typeof(AudioSource));
            audioHolder.AddComponent(typeof(AudioDestroyOnFinish));
            audioHolder.transform.parent = menuItemViewer.transform;
            audioHolder.transform.localPosition = transform.localPosition;
            audioHolder.audio.clip = DeathSound;
            audioHolder.audio.loop = false;
            audioHolder.audio.minDistance = 4f;
            audioHolder.audio.Play();
        }
    }
    
    private void OnWorldGameOver()
    {
        // Disable all wall repellers
        WallRepeller[] repellers = this.GetComponentsInChildren<WallRepeller>();
        foreach( WallRepeller repeller in repellers )
        {
            repeller.enabled = false;
        }

        int AliveWorlds = ScreenManager.Instance.AliveWorlds;

        // If everything is dead we don't need to care
        if (AliveWorlds == 0)
            return;

        // Choose among all the alive worlds
        int index = Random.Range(0, AliveWorlds);

        GameFieldManagerBehavior OldWorld = GameFieldManagerBehavior.GetWorldRoot(this.gameObject);
        GameFieldManagerBehavior NewWorld = ScreenManager.Instance.GetAliveWorld(index);
        // The old field's game over is left; arriving subscribes to the new field's.
        OldWorld.OnWorldGameOver -= OnWorldGameOver;

        NewGameWorld = NewWorld;
        // The offset between the fields gives the exit direction; a zero axis is randomized within
        // ±4.5. For example, a field directly to the side gives (d, 0), and y becomes random.
        OverridePosition = ScreenManager.Instance.GetRelativeWorldPosition(OldWorld, NewWorld );

        if (Mathf.Approximately(OverridePosition.x,0))
            OverridePosition.x = Random.Range(-4.5f,4.5f);
        if (Mathf.Approximately(OverridePosition.y,0))
            OverridePosition.y = Random.Range(-4.5f,4.5f);

        transitionStatus = WorldTransitionStatus.STS_ToNewWorld;
        // Set last, because subclasses start walking as soon as this flag is true.
        MovementOverride = true;
    }

    protected void OnArrivedAtOverriddenPosition()
    {

        switch( transitionStatus )
        {
            // Enters the new field on the opposite side (negated offset) and picks a random target
            // inside it. Init then subscribes to the new field's game over, because the status is
            // no longer STS_ToNewWorld.
            case WorldTransitionStatus.STS_ToNewWorld:
                transform.parent = NewGameWorld.transform;
                transform.localPosition = -OverridePosition;
                OverridePosition = new Vector3( Random.Range(-4.5f,4.5f), Random.Range(-4.5f,4.5f), 0);
                transitionStatus = WorldTransitionStatus.STS_ToValidPosition;
                Init(NewGameWorld);
                break;
            case WorldTransitionStatus.STS_ToValidPosition:
                // Second arrival ends the migration, and walls repel again.
                MovementOverride = false;

                // Enable all wall repellers
                WallRepeller[] repellers = this.GetComponentsInChildren<WallRepeller>();
                {
                    foreach (WallRepeller repeller in repellers)
                    {
                        repeller.enabled = true;
                    }
                }
                break;

        }

    }


}
