/*
 * Kills the player on contact with an object on the Enemies layer, spawning the death particle
 * prefab that Init loads once into a static field shared by every instance.
 */
using UnityEngine;

public class PlayerBehavior : GameFieldObject
{
    static GameObject DeathParticles;

    public override void Init( GameFieldManagerBehavior Base )
    {
        if( DeathParticles == null )
        {
            DeathParticles = Resources.Load( "PlayerDeathParticles" ) as GameObject;
        }
    }

    void Update()
    {

    }

    void OnCollisionEnter( Collision c )
    {
        if( c.gameObject.layer == LayerMask.NameToLayer( "Enemies" ) )
        {
            // Particles are spawned rotated 180 degrees about the x axis.
            Instantiate( DeathParticles, transform.position, Quaternion.AngleAxis( 180, Vector3.right ) );
            Destroy( gameObject );
        }
    }
}
