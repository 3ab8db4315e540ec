// Stand-in for NGUI's UIButtonTween (UI kit, not rebuilt): plays show/hide tweens, which move nothing here.
using UnityEngine;

public class UIButtonTween : MonoBehaviour
{
	public void Play(bool forward)
	{
	}
}
