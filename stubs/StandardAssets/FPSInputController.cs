// Stand-in for Unity's Standard Assets FPSInputController, with the game's added playerCamera: there are no input axes here,
// so it only holds the motor and camera that mounts and vehicles swap.
using UnityEngine;

public class FPSInputController : MonoBehaviour
{
	public CharacterMotor motor;
	public Transform playerCamera;
}
