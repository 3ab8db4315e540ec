// Stand-in for NGUI's UIDraggablePanel (UI kit, not rebuilt): a scrolled panel; nothing is drawn, so there is nothing to scroll.
using UnityEngine;

public class UIDraggablePanel : MonoBehaviour
{
	public UIScrollBar verticalScrollBar;

	public void UpdateScrollbars(bool recalculateBounds)
	{
	}
}
