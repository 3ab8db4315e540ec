// Stand-in for NGUI's UIScrollBar (UI kit, not rebuilt): keeps its scroll value, draws nothing.
using UnityEngine;

public class UIScrollBar : MonoBehaviour
{
	public float scrollValue;

	public void ForceUpdate()
	{
	}
}
