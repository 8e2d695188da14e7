/*
 * An enemy that appears by teleporting and then keeps teleporting near the player, showing a
 * shrinking radial marker at the destination first. Difficulty shortens the time between jumps and
 * the warning time, and lengthens the jump range. Teleporting blocks a new jump until TeleportTo
 * moves the enemy and resets the timer.
 */
using UnityEngine;
using System.Collections;

public class TeleportEnemyBehavior : BaseEnemyBehavior
{
	bool Teleporting = false;
	public float timeBetweenTeleports = 4.0f;
	public float timeForTeleport = 5.0f;
	public float maxTeleportDistance = 3.0f;
	float timeSinceLastTeleport = 0.0f;
	GameObject radialObject;
	GameObject instantiatedRadial;
	private static GameObject DeathParticles;

	private float adjustedTimeBetweenTeleports
	{
		get
		{
			var difficulty = GameFieldManagerBehavior.NormalizedWorldDifficulty;
			// Goes from timeBetweenTeleports down to 0.25 seconds as difficulty rises. With the
			// default of 4 at difficulty 0.5, it is 2.125 seconds.
			return Mathf.Lerp(timeBetweenTeleports, 0.25f, difficulty);
		}
	}
	
	private float adjustedTimeToTeleport
	{
		get
		{
			var difficulty = GameFieldManagerBehavior.NormalizedWorldDifficulty;
			// Goes from timeForTeleport down to 1 second. With the default of 5 at difficulty 0.5,
			// it is 3 seconds.
			return Mathf.Lerp(timeForTeleport, 1.0f, difficulty);
		}
	}

	private float adjustedMaxTeleportDistance
	{
		get
		{
			var difficulty = GameFieldManagerBehavior.NormalizedWorldDifficulty;
			// Goes from maxTeleportDistance up to 10 units. With the default of 3 at difficulty
			// 0.5, it is 6.5 units.
			return Mathf.Lerp(maxTeleportDistance, 10.0f, difficulty);
		}
	}

	public override void Init (GameFieldManagerBehavior Base)
	{
		if (DeathParticles == null)
		{
			DeathParticles = Resources.Load("Enemies/TeleportEnemyDeathParticles") as GameObject;
			if (DeathParticles == null)
			{
				Debug.LogError ("Teleport Enemy Death Particles is null!!!");
			}
		}

		radialObject = Resources.Load("Enemies/TeleportRadial") as GameObject;
		Teleporting = false;

		var stayBetweenObjects = GetComponentsInChildren<StayBetweenObjects>();
		foreach (var stayBetween in stayBetweenObjects)
		{
			stayBetween.object1 = Base.FieldCamera.transform;
		}

		// Moves the enemy 100 units up out of view, then teleports it back to its spawn point
		// without clamping, so it arrives with the radial warning.
		var newPosition = transform.localPosition;
		newPosition.y += 100;
		transform.localPosition = newPosition;

		newPosition.y -= 100;
		StartCoroutine(TeleportTo(newPosition, false));

		base.Init (Base);
	}
	void Update()
	{
		if (Teleporting == false && timeSinceLastTeleport > adjustedTimeBetweenTeleports)
		{
			if (!MovementOverride)
			{
				var player = GameFieldManagerBehavior.GetWorldRoot(gameObject).Player;
				if (player == null)
				{
					return; // No need to teleport if the player doesn't exist
				}
				// Aims where the player will be when the jump lands, based on the player's current
				// velocity and the warning time.
				var teleportPos = player.transform.localPosition + player.rigidbody.velocity * adjustedTimeToTeleport;
				StartCoroutine(TeleportTo(teleportPos));
			}
			else
			{
				// Teleport to where we're being driven towards
				StartCoroutine(TeleportTo(OverridePosition));
			}
		}
		else
		{
			timeSinceLastTeleport += TimeManager.Instance.DeltaTime;
		}
	}

	IEnumerator TeleportTo(Vector3 position, bool clampDistance = true)
	{
		Vector3 direction = position - transform.localPosition;
		Teleporting = true;
		if (clampDistance && direction.magnitude > adjustedMaxTeleportDistance)
		{
			direction = direction.normalized * adjustedMaxTeleportDistance;
			position = transform.localPosition + direction;
		}
		Vector3 worldPosition = transform.position + direction;

		instantiatedRadial = Instantiate(radialObject, worldPosition, Quaternion.AngleAxis(90, Vector3.right)) as GameObject;
		var radialBehavior = instantiatedRadial.GetComponent<TeleportRadialBehavior>();
		radialBehavior.timeToTeleport = adjustedTimeToTeleport;
		// Moves the enemy at 90% of the radial's duration, slightly before the marker finishes
		// shrinking.
		yield return new WaitForSeconds(adjustedTimeToTeleport * 0.9f);
		Teleporting = false;
		timeSinceLastTeleport = 0;
		transform.localPosition = position;

	}

	protected override void OnDeath (GameObject KilledBy)
	{
		// Removes any marker still pending, so it does not remain after the enemy dies.
		if (instantiatedRadial != null)
		{
			Destroy (instantiatedRadial);
		}
		base.OnDeath(KilledBy);
		Instantiate(DeathParticles, transform.position, Quaternion.AngleAxis(180, Vector3.right));
	}

}
