/*
 * An enemy that gets pushed by a unit force in a new random direction every frame in the XY plane,
 * or moves toward an override point at a fixed speed. Its death particle prefab is loaded once and
 * shared by all instances.
 */
using System;
using UnityEngine;

public class RandomWanderEnemyBehavior : BaseEnemyBehavior {

	private float randomWanderAngle = 0;
	private static GameObject DeathParticles;

	public override void Init(GameFieldManagerBehavior Base)
	{
		if (DeathParticles == null)
		{
			// Static, so only the first instance loads it; later instances reuse the loaded
			// prefab.
			DeathParticles = Resources.Load("Enemies/GyroEnemyDeathParticles") as GameObject;
			if (DeathParticles == null)
			{
				Debug.LogError ("Cube Enemy Death Particles is null!!!");
			}
		}	
		var stayBetween = GetComponentInChildren<StayBetweenObjects>();
		stayBetween.object1 = Base.FieldCamera.transform;
		randomWanderAngle = UnityEngine.Random.value * 360;
		base.Init(Base);
	}

	private void Update()
	{
		if (!MovementOverride)
		{
			randomWanderAngle = UnityEngine.Random.value * 360;
			Vector3 wanderDirection = Quaternion.AngleAxis(randomWanderAngle, Vector3.forward) * Vector3.right;
			rigidbody.AddForce(wanderDirection);
		}
		else
		{
			// Moves at a fixed 0.5 units per second toward the target and reports arrival once it
			// is within 0.5 units.
			rigidbody.velocity = (OverridePosition - transform.localPosition).normalized * 0.5f;
			if (Vector3.Distance(transform.localPosition, OverridePosition) < 0.5f)
			{
				OnArrivedAtOverriddenPosition();
			}
		}
	}

	protected override void OnDeath(GameObject killedBy)
	{
		base.OnDeath(killedBy);
		Instantiate(DeathParticles, transform.position, Quaternion.AngleAxis(180, Vector3.right));
	}

}
