// Stand-in for NGUI's UIButtonTween (UI kit, not rebuilt): plays show/hide tweens, which move nothing here;
// the direction last played is kept.
using UnityEngine;

public class UIButtonTween : MonoBehaviour
{
	public bool playedForward;

	public void Play(bool forward)
	{
		playedForward = forward;
	}
}
