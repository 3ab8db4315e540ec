using UnityEngine;

// Flies its object (a dropped piece) by its velocity, falling under gravity.
public class ItemMotor : MonoBehaviour
{
	public Vector3 velocity;
	public float gravity = 9.81f;

	void Update()
	{
		velocity.y -= gravity * Time.deltaTime;
		transform.position += velocity * Time.deltaTime;
	}
}
