using UnityEngine;

// HUD bar for a spell being cast: the fill shows the progress, the icon the item cast with.
public class Cooldown : MonoBehaviour
{
	public UIFilledSprite bar;
	public UISprite icon;

	public void UpdateIndicator(float percent, string iconName)
	{
		bar.fillAmount = percent;
		bar.enabled = percent > 0;
		if (icon != null)
		{
			icon.spriteName = iconName;
			icon.enabled = percent > 0;
		}
	}
}
