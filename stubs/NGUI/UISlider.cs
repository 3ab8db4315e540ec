// Stand-in for NGUI's UISlider (UI kit, not rebuilt): keeps a value in [0, 1], snapped to numberOfSteps when above 1, and sends functionName(value) to eventReceiver when it changes.
using UnityEngine;

public class UISlider : MonoBehaviour
{
	public GameObject eventReceiver;
	public string functionName = "OnSliderChange";
	public int numberOfSteps;

	float mValue = 1f;

	public float sliderValue
	{
		get
		{
			if (numberOfSteps > 1)
				return (float)System.Math.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1);
			return mValue;
		}
		set
		{
			float before = sliderValue;
			mValue = Mathf.Clamp01(value);
			float after = sliderValue;
			if (after != before && eventReceiver != null && !string.IsNullOrEmpty(functionName))
				eventReceiver.SendMessage(functionName, after, SendMessageOptions.DontRequireReceiver);
		}
	}
}
