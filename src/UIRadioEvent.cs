using UnityEngine;

// One button of a radio group: tells eventReceiver its value when its UICheckbox gets checked.
public class UIRadioEvent : MonoBehaviour
{
	public GameObject eventReceiver;
	public string functionName;
	public string value;

	// NGUI's UICheckbox sends this on every change; unchecking must not report, or the group would report the old value too.
	private void OnActivate(bool isChecked)
	{
		if (isChecked && eventReceiver != null)
			eventReceiver.SendMessage(functionName, value, SendMessageOptions.DontRequireReceiver);
	}
}
