// Stand-in for Unity's Standard Assets CharacterMotor, with the game's additions (flying, swimming, water jump, autojump,
// input per source): no physics here; while enabled it moves its transform by the input direction at its speed.
using System;
using UnityEngine;

public class CharacterMotor : MonoBehaviour
{
	[Serializable]
	public class CharacterMotorMovement
	{
		public float maxForwardSpeed = 10f;
		public float maxSidewaysSpeed = 10f;
		public float maxBackwardsSpeed = 10f;
		public float gravity = 10f;
	}

	[Serializable]
	public class CharacterMotorJumping
	{
		public float baseHeight = 1f;
		public float extraHeight = 4.1f;
		public float waterJumpHeight;
		public bool autojump;
	}

	[Serializable]
	public class CharacterMotorFlying
	{
		public float flySpeed = 10f;
		public bool flying;
	}

	[Serializable]
	public class CharacterMotorSwimming
	{
		public float swimmingSpeed = 10f;
		public bool swimming;
	}

	public CharacterMotorMovement movement = new CharacterMotorMovement();
	public CharacterMotorJumping jumping = new CharacterMotorJumping();
	public CharacterMotorFlying flying = new CharacterMotorFlying();
	public CharacterMotorSwimming swimming = new CharacterMotorSwimming();

	// One direction per input source (keyboard, touch, pad, AI...), summed into the motor's input.
	Vector3[] inputMoveDirections = new Vector3[4];
	bool inputJump;

	public void SetInputMoveDirection(int source, Vector3 direction)
	{
		inputMoveDirections[source] = direction;
	}

	public void SetInputJump(bool jump)
	{
		inputJump = jump;
	}

	public Vector3 GetDirection()
	{
		Vector3 sum = Vector3.zero;
		foreach (Vector3 d in inputMoveDirections)
			sum += d;
		return sum.sqrMagnitude > 1f ? sum.normalized : sum;
	}

	void Update()
	{
		float speed = flying.flying ? flying.flySpeed : swimming.swimming ? swimming.swimmingSpeed : movement.maxForwardSpeed;
		transform.position += GetDirection() * speed * Time.deltaTime;
	}
}
