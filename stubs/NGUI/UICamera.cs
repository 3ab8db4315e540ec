// Stand-in for NGUI's UICamera (UI kit, not rebuilt): there is no screen to hit, so no touch is current unless a test sets one; clicks are delivered by sending "OnClick" to the object.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public Vector2 totalDelta;
	}

	public static UICamera current;
	public static MouseOrTouch currentTouch;
	public static GameObject selectedObject;

	public float touchDragThreshold = 40f;

	public static void Highlight(GameObject go, bool highlighted)
	{
	}

	public static void ClearHighlights()
	{
	}
}
