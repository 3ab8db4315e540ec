using UnityEngine;

// Looks around by dragging on the touch screen (a device's input), with the settings the game
// menu changes.
public class TouchLook : MonoBehaviour
{
	public bool toolsEffect;
	public int yfactor = 1;
	public LookSmoother smoother = new LookSmoother();
}
