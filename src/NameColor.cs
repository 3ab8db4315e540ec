using UnityEngine;

public class NameColor : MonoBehaviour {

	/// <summary>
	/// Hides Component.name inside this class.
	/// </summary>
	private UILabel name;
	public Color angryNameColor;

	void Start() {
		name = GetComponent<UILabel>();
	}

	private void ChangeNameColor() {
		name.color = angryNameColor;
	}
}
