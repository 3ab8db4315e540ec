/*
 * Shows the experience level, one-based, in the attached UILabel, refreshed at Start and on each
 * level-up.
 */
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class LvlValueDisplay : MonoBehaviour {

	public Experience stat;
	public float adjust = 30;
	public int maxCount = 10;
	UILabel label;

	// Use this for initialization
	void Start() {
		label = GetComponent<UILabel>();
		stat.OnLevelUp += UpdateLevel;
		UpdateLevel( stat.curLvl );
	}

	void OnDestroy() {
		stat.OnLevelUp -= UpdateLevel;
	}

	void UpdateLevel( int curLvl ) {
		// Single-digit levels get a leading space: curLvl 3 displays a space then 4, while curLvl
		// 9 displays 10 unpadded.
		label.text = (curLvl+1<10 ? " " : string.Empty)+(curLvl+1).ToString();
	}
}
