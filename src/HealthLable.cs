/*
 * Floating label that rises at upSpeed units per second and, when rotate is set, turns to face the
 * object tagged Player that was found in Awake. SetLable and SetColor are reached by name through
 * SendMessage and do nothing if there is no UILabel child.
 */
using UnityEngine;

public class HealthLable : MonoBehaviour {

	public bool rotate = true;
	public float upSpeed;
	UILabel lable;
	Transform player;
	Transform tr;
	Vector3 trUp;

	// Use this for initialization
	void Awake() {
		var player = GameObject.FindGameObjectWithTag("Player");
		if (player!=null) {
			this.player = player.GetComponent<Transform>();
		}
	}

	void OnEnable() {
		tr = gameObject.transform;
		lable = gameObject.GetComponentInChildren<UILabel>();
		trUp = tr.position;
	}
	
	// Update is called once per frame
	void Update() {
		if (rotate && player!=null) tr.LookAt(player);
		trUp.y += Time.deltaTime*upSpeed;
		tr.position = trUp;
	}

	void SetLable( string text ) {
		if (lable!=null) {
			lable.text = text;
		}
	}

	void SetColor( Color color ) {
		if (lable!=null) {
			lable.color = color;
		}
	}

	void Destroy() {
		Destroy(gameObject);
	}
}
