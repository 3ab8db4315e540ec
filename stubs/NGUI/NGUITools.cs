// Stand-in for NGUI's NGUITools (UI kit, not rebuilt): the mute switch is kept; sounds play nowhere.
using UnityEngine;

public static class NGUITools
{
	public static bool mute;

	public static void PlaySound(AudioClip clip)
	{
	}
}
