/*
 * An enemy that pushes itself toward the player with a force that grows with difficulty, or heads
 * to an override point. Touching a wall damps its speed briefly. The wall state stays on while
 * contact keeps refreshing a 0.1 second timer.
 */
using UnityEngine;
using System.Collections;

public class TrackerEnemyBehavior : BaseEnemyBehavior
{
	
	private GameFieldManagerBehavior manager;
	public float speed = 1.0f;
	private static GameObject DeathParticles;
	private bool hitWall = false;
	private float timeUntilNoLongerHittingWall;

	private float adjustedSpeed
	{
		get
		{
			var difficulty = GameFieldManagerBehavior.NormalizedWorldDifficulty;
			// Goes from speed up to four times speed. With speed 1 at difficulty 0.5, it is 2.5.
			return Mathf.Lerp(speed, speed * 4.0f, difficulty);
		}
	}

	public override void Init(GameFieldManagerBehavior Base)
	{
		if (DeathParticles == null)
		{
			DeathParticles = Resources.Load("Enemies/TrackerEnemyDeathParticles") as GameObject;
			if (DeathParticles == null)
			{
				Debug.LogError ("TrackingEnemy Death Particles is null!");
			}
		}
		var stayBetween = GetComponentInChildren<StayBetweenObjects>();
		stayBetween.object1 = Base.FieldCamera.transform;

		manager = Base;
		base.Init(Base);
	}
	
	private void Update()
	{
		if (!MovementOverride)
		{
			// Without a player it does nothing, so the enemy just drifts.
			if (manager.Player == null)
			{
				return;
			}
			
			Vector3 trackingDirection = manager.Player.transform.position - transform.position;
			// The force is given per 60 fps frame and scaled by this frame's (scaled) length, so it
			// comes to the same whatever the frame rate, and stops while time is frozen.
			trackingDirection = trackingDirection.normalized * adjustedSpeed * Time.deltaTime / TimeManager.Instance.ActualDeltaTime;
			rigidbody.AddForce(trackingDirection);
		}
		else
		{
			rigidbody.velocity = (OverridePosition - transform.localPosition).normalized * 0.5f;
			if (Vector3.Distance(transform.localPosition, OverridePosition) < 0.5f)
			{
				OnArrivedAtOverriddenPosition();
			}
		}
	}

	protected override void OnDeath (GameObject killedBy)
	{
		base.OnDeath(killedBy);
		if (DeathParticles != null)
		{
			Instantiate(DeathParticles, transform.position, Quaternion.AngleAxis(180, Vector3.right));
		}
	}

	void OnCollisionStay(Collision c)
	{
		if (!hitWall)
		{
			var otherObj = c.gameObject;
			if (otherObj.layer == LayerMask.NameToLayer("Walls"))
			{
				hitWall = true;
				// Each frame of contact resets this to 0.1 seconds, so hitWall clears only 0.1
				// seconds after the last contact.
				timeUntilNoLongerHittingWall = 0.1f;
				StartCoroutine(SlowDownAndReset()); // Slow down for visual effect
				StartCoroutine(ResetWallHitStatus());
			}
		}
		else
		{
			timeUntilNoLongerHittingWall = 0.1f;
		}

	}

	IEnumerator SlowDownAndReset()
	{
		while (rigidbody.velocity.magnitude > 0.5f)
		{
			if (!hitWall)
			{
				yield break;
			}
			// Shrinks the velocity by 15% each frame until it is at or below 0.5. Starting at 2,
			// that takes 9 frames (2 × 0.85^9 ≈ 0.46).
			rigidbody.velocity *= 0.85f;
			yield return null;
		}
	}

	IEnumerator ResetWallHitStatus()
	{
		while (timeUntilNoLongerHittingWall > 0.0f)
		{
			timeUntilNoLongerHittingWall -= TimeManager.Instance.DeltaTime;
			yield return null;
		}
		hitWall = false;
	}

}
