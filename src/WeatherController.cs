using UnityEngine;

// Rain and clouds; GameSettings sets how wet the weather is and switches it through enabled. The effects are rendering, not rebuilt.
public class WeatherController : MonoBehaviour
{
	public float humidity;
}
