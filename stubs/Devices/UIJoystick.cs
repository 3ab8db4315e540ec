// Stand-in for the on-screen touch joystick (device input, not rebuilt): no touch screen, so it keeps its setting only.
using UnityEngine;

public class UIJoystick : MonoBehaviour
{
	public bool centerOnPress;
}
