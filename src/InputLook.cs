using UnityEngine;

// The look script of desktop input, on the view: turning is true in a frame the view turned.
public class InputLook : MonoBehaviour
{
	public static bool turning;

	Quaternion last;

	void Start()
	{
		last = transform.localRotation;
	}

	void LateUpdate()
	{
		turning = !transform.localRotation.Equals(last);
		last = transform.localRotation;
	}
}
