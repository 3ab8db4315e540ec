/*
 * Shows or hides one target object on request, and does nothing when no button is assigned.
 */
using UnityEngine;

public class ButtonEnabler : MonoBehaviour {
	public GameObject button;

	public void Activate(bool isActive)
	{
		if (button != null)
			button.SetActive(isActive);
	}
}
