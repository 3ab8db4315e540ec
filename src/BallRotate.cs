/*
 * Spins its object by a fixed Euler step every frame.
 */
using UnityEngine;

public class BallRotate : MonoBehaviour
{

	void Update ()
	{
		transform.Rotate(4f, 6f, 0f);
	}
}
