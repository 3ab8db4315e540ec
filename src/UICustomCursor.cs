using UnityEngine;

// The game's own cursor, also moved by pads: its screen position, whether it shows and whether it
// is locked to the view; selection is the UI object it was last put on.
public class UICustomCursor : MonoBehaviour
{
	public static UICustomCursor current;
	public static GameObject selection;

	public bool Visible = true;
	public bool Locked;
	public Vector2 Position;

	private void Awake()
	{
		current = this;
	}

	public static void SetPosition(GameObject target)
	{
		selection = target;
	}
}
