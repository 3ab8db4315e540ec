// Stand-in for NGUI's UICheckbox (UI kit, not rebuilt): a check state; boxes sharing a radioButtonRoot keep one of them checked;
// startsChecked applies in Start; every change (and Start) sends functionName (state) to eventReceiver, by default "OnActivate" to its
// own object, as NGUI does.
using UnityEngine;

public class UICheckbox : MonoBehaviour
{
	public bool startsChecked;
	public Transform radioButtonRoot;
	public GameObject eventReceiver;
	public string functionName = "OnActivate";

	bool mChecked;
	bool mStarted;

	public bool isChecked
	{
		get { return mChecked; }
		set
		{
			if (!mStarted) {
				if (value)
					UncheckOthers();
				startsChecked = value;
				mChecked = value;
			} else {
				Set(value, false);
			}
		}
	}

	void Start()
	{
		mStarted = true;
		if (eventReceiver == null)
			eventReceiver = gameObject;
		Set(startsChecked, true);
	}

	// A click toggles the box, but a checked radio button stays checked.
	void OnClick()
	{
		if (enabled && !(mChecked && radioButtonRoot != null))
			isChecked = !mChecked;
	}

	void Set(bool state, bool force)
	{
		if (!force && state == mChecked)
			return;
		if (state)
			UncheckOthers();
		mChecked = state;
		if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
			eventReceiver.SendMessage(functionName, state, SendMessageOptions.DontRequireReceiver);
	}

	void UncheckOthers()
	{
		if (radioButtonRoot != null)
			UncheckUnder(radioButtonRoot);
	}

	void UncheckUnder(Transform t)
	{
		UICheckbox box = t.GetComponent<UICheckbox>();
		if (box != null && box != this && box.radioButtonRoot == radioButtonRoot && box.isChecked)
			box.isChecked = false;
		for (int i = 0; i < t.childCount; i++)
			UncheckUnder(t.GetChild(i));
	}
}
