/*
 * Shows this object and its children only while the stat is below its maximum, and rechecks this
 * each time the stat changes.
 */
using UnityEngine;

public class IfNotFull : MonoBehaviour {

	public CharacterAttributeScaled stat;

	// Use this for initialization
	void Start() {
		stat.OnValueChanged += OnChanged;
	}

	void OnDestroy() {
		stat.OnValueChanged -=OnChanged;
	}
	
	void OnChanged(float adj) {
		gameObject.SetActiveRecursively(stat.value<stat.maxValue);
	}
}
