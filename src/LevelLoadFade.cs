using System.Collections;
using UnityEngine;

// Fades the screen to a colour with the progress bar shown, loads the level once it is covered, and
// fades back in.
public class LevelLoadFade : MonoBehaviour
{
	public static void FadeAndLoadLevel(string level, Color color, float fadeOutLength, float fadeInLength, GameObject progressBar)
	{
		Fade.DoFade(color, fadeOutLength, fadeInLength, 0, progressBar);
		LevelLoadFade loader = new GameObject("Level Load Fade").AddComponent<LevelLoadFade>();
		loader.StartCoroutine(loader.Load(level, fadeOutLength));
	}

	private IEnumerator Load(string level, float wait)
	{
		yield return new WaitForSeconds(wait);
		Destroy(this.gameObject);
		Application.LoadLevel(level);
	}
}
