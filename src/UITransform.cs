using UnityEngine;

// The screen's width over its height, which sets how far the UI's side anchors are apart.
public static class UITransform
{
	public static float Ratio
	{
		get { return (float)Screen.width / Screen.height; }
	}
}
