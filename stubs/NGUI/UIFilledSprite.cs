// Stand-in for NGUI's UIFilledSprite (UI kit, not rebuilt): a sprite shown filled to a share in [0, 1], which is kept.
using UnityEngine;

public class UIFilledSprite : UISprite
{
	float mFillAmount = 1f;

	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); }
	}
}
