using UnityEngine;

// Rain and clouds; GameSettings sets how wet the weather is and switches it through enabled.
public class WeatherController : MonoBehaviour
{
	public float humidity;
}
