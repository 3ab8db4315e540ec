// Stand-in for the on-screen touch joystick (device input, not rebuilt): NGUI hands it the press and the drags on its widget;
// position is the drag since the press over radius, at most 1 long, and zero again on release. With no screen, the press
// always starts at the pad's centre, so centerOnPress is kept only.
using UnityEngine;

public class UIJoystick : MonoBehaviour
{
	public bool centerOnPress;
	public float radius = 40f;
	public Vector2 position;

	Vector3 drag;

	void OnPress(bool pressed)
	{
		drag = Vector3.zero;
		position = drag;
	}

	void OnDrag(Vector2 delta)
	{
		drag += delta;
		position = drag / Mathf.Max(drag.magnitude, radius);
	}
}
