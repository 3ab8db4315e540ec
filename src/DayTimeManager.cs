using System;
using UnityEngine;

// The clock of day and night: time counts days from dayStart (its fraction is the time of day, 0 at
// midnight, 0.5 at noon, a day lasting dayLength seconds), and realSun is the sunlight at that time,
// none from before 4 am to after 8 pm.
public class DayTimeManager : MonoBehaviour
{
	public float dayLength = 1200f;
	public float dayStart = 0.3f;
	public float fogDensity;
	public float time;
	public Color realSun;
	float elapsed;

	void Update()
	{
		elapsed += Time.deltaTime;
		time = dayStart + elapsed / dayLength;
		float sun = Mathf.Clamp01(0.5f - (float)Math.Cos(time * 2.0 * Math.PI));
		realSun = new Color(sun, sun, sun);
	}
}
