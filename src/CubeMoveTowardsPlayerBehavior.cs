/*
 * Cube enemy that moves in timed steps along whichever single axis has the largest offset to the
 * player. Its animations play at a speed matched to each step's duration. Update counts down
 * between steps only while no step is running. MakeStep picks a direction and starts
 * StepDirection, which clears the moving flag when it ends. With no player, the cube follows the
 * base class's migration walk, or idles if none is set.
 */
using UnityEngine;
using System.Collections;

public class CubeMoveTowardsPlayerBehavior : BaseEnemyBehavior
{
    private const float animationMovementTime = 2f;

    public float timeBetweenSteps = 1f;
    public float movementSpeed = 1f;
    public float movementTime = 1f;

    /// <summary>
    /// Shrinks as difficulty rises: normalized 0 gives half of timeBetweenSteps, 0.25 gives a
    /// quarter, and 0.5 or more gives 0, so steps run back to back.
    /// </summary>
    private float adjustedTimeBetweenSteps
    {
        get
        {
            float normalizedDifficulty = GameFieldManagerBehavior.NormalizedWorldDifficulty;
            float amountToDecreaseTimeBetween = (0.5f - normalizedDifficulty) * timeBetweenSteps;
            return Mathf.Max(amountToDecreaseTimeBetween, 0f);
        }
    }


    public Transform rotator;

    /// <summary>
    /// Counts down from 0, so the first Update steps at once.
    /// </summary>
    private float timeSinceLastStep = 0;
    private bool movingStep = false;

    private static GameObject DeathParticles;

    public override void Init(GameFieldManagerBehavior Base)
    {
        if (DeathParticles == null)
        {
            // Loaded once into a static field and shared by every cube.
            DeathParticles = Resources.Load("Enemies/CubeEnemyDeathParticles") as GameObject;
            if (DeathParticles == null)
            {
                Debug.LogError("Cube Enemy Death Particles is null!!!");
            }
        }
        StayBetweenObjects stayBetween = GetComponentInChildren<StayBetweenObjects>();
        // Set before base.Init, because that call may start a migration at once.
        stayBetween.object1 = Base.FieldCamera.transform;

        base.Init(Base);
    }
    // Update is called once per frame
    void Update()
    {
        if (!movingStep)
        {
            timeSinceLastStep -= TimeManager.Instance.DeltaTime;
            if (timeSinceLastStep < 0)
            {
                MakeStep();
            }
        }
    }

    void MakeStep()
    {
        PlayerBehavior player = GameFieldManagerBehavior.GetWorldRoot(gameObject).Player;

        Vector3 chosenDirection;

        if (player != null)
        {
            // Reset only when chasing a player; override steps leave it negative, so they follow
            // each other with no pause.
            timeSinceLastStep = adjustedTimeBetweenSteps;

            Vector3 playerPosition = player.transform.position;
            Vector3 position = this.transform.position;
            Vector3 directionToPlayer = playerPosition - position;

            chosenDirection = GetMaxAxis(directionToPlayer);
        }
        // When the player is dead, and there's an OverridePosition,
        // Head towards that position with all other checks pertaining to the player
        // removed!
        else if (MovementOverride)
        {
            // Arrival is checked in local space within 1 unit. The base call may reparent the cube
            // and replace OverridePosition, and the lines below then read the new values.
            if (Vector3.Distance(this.transform.localPosition,OverridePosition) < 1f)
            {
                OnArrivedAtOverriddenPosition();
            }

            Vector3 directionToPlayer = OverridePosition;

            Vector3 position = this.transform.localPosition;
            directionToPlayer -= position;
            chosenDirection = GetMaxAxis(directionToPlayer);
        }
        // If there's no player and no override, stop thinking
        else
        {
            return;
        }

        movingStep = true;

        // GetMaxAxis keeps one component, so normalizing gives a unit axis: (3, -5, 0) becomes (0,
        // -5, 0), then (0, -1, 0).
        chosenDirection.Normalize();
        StartCoroutine(StepDirection(chosenDirection));
    }

    private Vector3 GetMaxAxis(Vector3 vec)
    {
        float abs_x = Mathf.Abs(vec.x);
        float abs_y = Mathf.Abs(vec.y);
        float abs_z = Mathf.Abs(vec.z);

        Vector3 ret = Vector3.zero;

        // Ties go to x, then y, so (2, 2, 0) moves along x.
        if (abs_x >= abs_y && abs_x >= abs_z)
        {
            ret.x = vec.x;
        }
        else if (abs_y >= abs_x && abs_y >= abs_z)
        {
            ret.y = vec.y;
        }
        else if (abs_z >= abs_x && abs_z >= abs_y)
        {
            ret.z = vec.z;
        }
        else
        {
            Debug.LogError("GetMaxAxis: No value was larger?");
        }

        return ret;
    }

    IEnumerator StepDirection(Vector3 direction)
    {
        this.rigidbody.velocity = direction * movementSpeed;

        // The step's angle in the XY plane (y negated) is applied about the rotator's up axis
        // after a fixed 270° base rotation around X.
        float angle = Mathf.Atan2(-direction.y, direction.x);
        angle *= Mathf.Rad2Deg;
        rotator.rotation = Quaternion.Euler(270, 0, 0);

        rotator.rotation *= Quaternion.AngleAxis(angle, Vector3.up);

        Animation[] animations = GetComponentsInChildren<Animation>();
        foreach (Animation a in animations)
        {
            a.Play();
            foreach (AnimationState state in a)
            {
                // Fits the 2-second animation into movementTime; a movementTime of 1 plays it at
                // speed 2.
                state.speed = animationMovementTime / movementTime;
            }
        }

        // Waits in Unity's scaled time, while the countdown between steps uses TimeManager.
        yield return new UnityEngine.WaitForSeconds(movementTime);

        foreach (Animation a in animations)
        {
            a.Rewind();
            a.Stop();
        }

        this.rigidbody.velocity = Vector3.zero;
        // Cleared last so Update can schedule the next step.
        movingStep = false;
    }

    protected override void OnDeath(GameObject KilledBy)
    {
        base.OnDeath(KilledBy);

        Instantiate(DeathParticles, transform.position, Quaternion.AngleAxis(180, Vector3.right));
    }

}
