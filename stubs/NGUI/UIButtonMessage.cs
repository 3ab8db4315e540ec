// Stand-in for NGUI's UIButtonMessage (UI kit, not rebuilt): when its object is clicked (NGUI sends it "OnClick"), it sends functionName with the clicked GameObject to target (its own object when none).
using UnityEngine;

public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;

	void OnClick()
	{
		if (!enabled || string.IsNullOrEmpty(functionName))
			return;
		GameObject receiver = target != null ? target : gameObject;
		receiver.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}
