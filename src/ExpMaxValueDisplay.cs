/*
 * Sets the x scale to the segment count for the experience cap: maxExp over adjust, floored and
 * clamped to 0..maxCount, so 95 over 30 gives 3.
 */
using UnityEngine;

public class ExpMaxValueDisplay : MonoBehaviour {

	public Experience stat;
	public float adjust = 30.0f;

	public int maxCount = 10;
	void Start() 
	{
		stat.OnExperience += UpdateWidth;
		UpdateWidth(stat.curExp, stat.maxExp);
	}
	
	void UpdateWidth(int curExp, int max)
	{
		Vector3 scale = transform.localScale;
		int count = Mathf.FloorToInt(max/adjust);
		count = Mathf.Clamp(count, 0, maxCount);
		scale.x = count;
		transform.localScale = scale;
	}
}
