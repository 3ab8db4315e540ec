/*
 * Sets the x scale to the filled part of that segment count; the float cast avoids integer
 * division, so 45 of 90 with 3 segments gives 1.5.
 */
using UnityEngine;

public class ExpValueDisplay : MonoBehaviour 
{
	public Experience stat;
	public float adjust = 30.0f;
	
	public int maxCount = 10;
	void Start() 
	{
		stat.OnExperience += UpdateExp;
		UpdateExp(stat.curExp, stat.maxExp);
	}
	
	void UpdateExp(int curExp, int maxExp)
	{
		Vector3 scale = transform.localScale;
		int count = Mathf.FloorToInt(maxExp/adjust);
		count = Mathf.Clamp(count, 0, maxCount);
		scale.x = (float)curExp/maxExp*count;
		transform.localScale = scale;
	}
}
