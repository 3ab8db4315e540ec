using UnityEngine;
using System.Collections;

/// <summary>
/// A pet's speech bubble: shows a line for showTime seconds.
/// </summary>
public class SpeakBubbleControl : MonoBehaviour
{
	public GameObject bubble;
	public UILabel label;
	// One line per hunger severity, 0 (peckish) to 2 (starving).
	public string[] hungerLines = new string[3];
	public string lvlUpLine;
	public float showTime = 3f;

	public void HungerSpeak(int severity)
	{
		Speak(hungerLines[severity]);
	}

	public void LvlUpSpeak()
	{
		Speak(lvlUpLine);
	}

	void Speak(string line)
	{
		label.text = line;
		bubble.SetActive(true);
		StopCoroutine("Hide");
		StartCoroutine("Hide");
	}

	IEnumerator Hide()
	{
		yield return new WaitForSeconds(showTime);
		bubble.SetActive(false);
	}
}
