using UnityEngine;

// A mob's AI: the fight values that mounts, mob levels and pets read and scale, and the restart
// after a rider leaves.
public class BehaviourController : MonoBehaviour
{
	public float attackDamage;
	public float attackRange;
	public int experienceGain;

	// Clears the AI's own steering (input source 3, as FollowController steers), so the AI starts
	// again from rest.
	public void RestartAI()
	{
		GetComponent<CharacterMotor>().SetInputMoveDirection(3, Vector3.zero);
	}
}
