using UnityEngine;

// A mob's AI: the fight values that mounts, mob levels and pets read and scale, the restart
// after a rider leaves, and what the mob's death sets going.
public class BehaviourController : MonoBehaviour
{
	public float attackDamage;
	public float attackRange;
	public int experienceGain;

	void Start()
	{
		GetComponent<Health>().OnDeath += Died;
	}

	// Clears the AI's own steering (input source 3, as FollowController steers), so the AI starts
	// again from rest.
	public void RestartAI()
	{
		GetComponent<CharacterMotor>().SetInputMoveDirection(3, Vector3.zero);
	}

	// The kill is counted and the loot dropped; the player's kill pays the mob's experience; the
	// mob stops attacking.
	void Died()
	{
		Health health = GetComponent<Health>();
		health.NotifyDeath(health.hitByPlayer);
		if (health.hitByPlayer)
			GameObject.FindWithTag("Player").GetComponent<Experience>().AddjustCurrentExperience(experienceGain);
		SendMessage("Die", SendMessageOptions.DontRequireReceiver);
	}
}
