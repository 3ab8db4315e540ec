// Stand-in for NGUI's UICamera (UI kit, not rebuilt): there is no screen to hit, so no touch is current unless a test sets one; clicks,
// presses and drags are delivered by sending "OnClick", "OnPress" and "OnDrag" to the object, those on no widget to fallThrough.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 totalDelta;
	}

	public static UICamera current;
	public static MouseOrTouch currentTouch;
	public static GameObject selectedObject;
	public static GameObject fallThrough;

	public float touchDragThreshold = 40f;

	public static void Highlight(GameObject go, bool highlighted)
	{
	}

	public static void ClearHighlights()
	{
	}
}
