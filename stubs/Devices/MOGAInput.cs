// Stand-in for the MOGA pad's movement script (device, not rebuilt): no pad, so it moves nothing; it holds the motor and camera that mounts and vehicles swap.
using UnityEngine;

public class MOGAInput : MonoBehaviour
{
	public CharacterMotor motor;
	public Transform playerCamera;
}
