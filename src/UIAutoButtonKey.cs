using UnityEngine;

// Pad navigation between UI buttons: the button each direction leads to, and the one cancel goes to.
public class UIAutoButtonKey : MonoBehaviour
{
	public static UIAutoButtonKey currentDefault;

	public bool defaultSelected;
	public UIAutoButtonKey upTarget;
	public UIAutoButtonKey downTarget;
	public UIAutoButtonKey leftTarget;
	public UIAutoButtonKey rightTarget;
	public GameObject cancelTarget;
}
