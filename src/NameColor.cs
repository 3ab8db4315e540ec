/*
 * Tints the attached UILabel with angryNameColor when ChangeNameColor runs; the label is fetched
 * at Start.
 */
using UnityEngine;

public class NameColor : MonoBehaviour {

	private UILabel label;
	public Color angryNameColor;

	void Start() {
		label = GetComponent<UILabel>();
	}

	private void ChangeNameColor() {
		label.color = angryNameColor;
	}
}
