// Stand-in for NGUI's UITable (UI kit, not rebuilt): lays out its children; nothing is drawn, so Reposition (also received as a message) has no layout to do.
using UnityEngine;

public class UITable : MonoBehaviour
{
	public void Reposition()
	{
	}
}
