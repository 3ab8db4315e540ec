using System;
using UnityEngine;

// Fills a sprite from startTime to finalTime by the clock, shows the time left, and reports once
// when finalTime is reached while enabled.
public class UITimedFill : MonoBehaviour
{
	public UIFilledSprite fill;
	public UILabel timeLabel;

	[NonSerialized]
	public DateTime startTime;
	[NonSerialized]
	public DateTime finalTime;

	public event Action OnComplete;

	private void Update()
	{
		DateTime now = DateTime.Now;
		if (fill != null)
		{
			double total = (finalTime - startTime).TotalSeconds;
			fill.fillAmount = total > 0 ? Mathf.Clamp01((float)((now - startTime).TotalSeconds / total)) : 1f;
		}
		if (timeLabel != null)
		{
			TimeSpan left = finalTime > now ? finalTime - now : TimeSpan.Zero;
			timeLabel.text = string.Format("{0}:{1:00}", (int)left.TotalMinutes, left.Seconds);
		}
		if (now >= finalTime)
		{
			enabled = false;
			if (OnComplete != null)
				OnComplete();
		}
	}
}
