using UnityEngine;

// The look script of desktop input; turning is true while the view turns.
public class InputLook : MonoBehaviour
{
	public static bool turning;
}
