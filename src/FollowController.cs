/*
 * Runs a three-state mob brain from Update. The mob patrols with random drift until it sees the
 * player, chases while healthy, flees when health falls under ScaredThreshold, and returns to
 * patrol once the player is beyond view distance. Each state broadcasts Scared and steers through
 * moveTowards, which turns toward the direction on yaw only.
 */
using UnityEngine;

[RequireComponent(typeof(CharacterMotor))]
[RequireComponent(typeof(Health))]
public class FollowController : MonoBehaviour
{

	private CharacterMotor motor;
	public Transform player;
	public EnemyState state;
	private int viewDistance = 10;
	private Transform myTransform;
	private Health health;
    public float ScaredThreshold = 0.33f;
    public float rotationSpeed = 20;

	void Start()
	{
		motor = GetComponent<CharacterMotor>();
		myTransform = transform;
		BroadcastMessage("SetSpeed", 1, SendMessageOptions.DontRequireReceiver);
		health = GetComponent<Health>();
	}

	private void moveTowards(Vector3 direction)
	{
		transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(direction), rotationSpeed * Time.deltaTime);
		// Pitch and roll are dropped so the mob stays upright.
		transform.eulerAngles = new Vector3(0.0f, transform.eulerAngles.y, 0.0f);
		motor.SetInputMoveDirection(3, direction);
	}

	private void Patrol()
	{
		BroadcastMessage("Scared", false);
		Vector3 targetDir = player.position - myTransform.position;
		targetDir.y = 0;
		
		// Detection needs the player within 10 units horizontally and a dot above 0.2, roughly 78
		// degrees either side of forward.
		if (targetDir.sqrMagnitude < viewDistance*viewDistance // Close enough
		    && Vector3.Dot(targetDir.normalized, myTransform.forward) > 0.2f)
		{
			// Close Enough, it detected the player
            if (health.curHealth / health.maxHealth < ScaredThreshold)
                state = EnemyState.Scared;
            else
                state = EnemyState.Chasing;
			return;
		}
		Vector3 randomWalk = new Vector3(Random.Range(-0.05f,0.05f),
		                                 0,
		                                 Random.Range(-0.05f,0.05f)) + motor.GetDirection();
		// Only drift longer than one unit is normalized, so slow wandering keeps its small size.
		if(randomWalk.sqrMagnitude > 1) {
			randomWalk.Normalize();
		}
		moveTowards(randomWalk);
	}


	private void Chase()
	{
		BroadcastMessage("Scared", false);
		Vector3 targetDir = player.position - myTransform.position;
		targetDir.y = 0;
		
		if (targetDir.sqrMagnitude > viewDistance*viewDistance) {
			state = EnemyState.Patrolling;
			return;
		}
        // At exactly the threshold, chase and flee each keep their state: with max 90 and 0.33,
        // health of 29.7 keeps either state.
        if (health.curHealth < health.maxHealth * ScaredThreshold)
        {
            state = EnemyState.Scared;
            return;
        }
        moveTowards(targetDir.normalized);
	}

    private void RunScared()
    {
        BroadcastMessage("Scared", true);
		Vector3 targetDir = player.position - myTransform.position;
		targetDir.y = 0;
		
		if (targetDir.sqrMagnitude > viewDistance*viewDistance) {
			state = EnemyState.Patrolling;
			return;
		}

        if (health.curHealth > health.maxHealth * ScaredThreshold)
        {
            state = EnemyState.Chasing;
            return;
        }

        Vector3 randomWalk = new Vector3(Random.Range(-0.05f, 0.05f),
                                 0,
                                 Random.Range(-0.05f, 0.05f));
        // Heads away from the player, with jitter so the path is not a straight line.
        moveTowards(-(targetDir + randomWalk).normalized);    
    }

	void Update()
	{
		switch(state)
		{
		case EnemyState.Patrolling:
			Patrol();
			break;
		case EnemyState.Chasing:
			Chase();
			break;
        case EnemyState.Scared:
            RunScared();
            break;
		}
	}

	public enum EnemyState
	{
		Patrolling,
		Chasing,
        Scared
	}
}
