using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HealthChangeDisplay : MonoBehaviour {

	public CharacterAttributeScaled stat;
	public GameObject hitLable;
	public GameObject healLable;
	public Transform hitLablePos;
	public Color hitColor = Color.red;
	public Color healColor = Color.green;

	// Use this for initialization
	IEnumerator Start() {
		yield return new WaitForEndOfFrame();
		yield return new WaitForSeconds(1f);
#if UNITY_WP8 || UNITY_ANDROID
		if (TerrainLoader.Mode==Blocksters.Terrain.chunk.WorldMode.ClientServer) yield break;
#endif
		stat.OnValueChanged+=OnChanged;
	}

	void OnChanged( float adj ) {
		if (adj!=0 && hitLablePos.gameObject.activeInHierarchy) {
			if (adj>0) {
				var h = Instantiate(healLable, hitLablePos.position, hitLablePos.rotation) as GameObject;
				h.transform.parent = hitLablePos;
				h.SendMessage("SetLable", "+"+adj.ToString("F1"), SendMessageOptions.DontRequireReceiver);
				h.SendMessage("SetColor", healColor, SendMessageOptions.DontRequireReceiver);
			} else if (adj<0) {
				var h = Instantiate(hitLable, hitLablePos.position, hitLablePos.rotation) as GameObject;
				h.transform.parent = hitLablePos;
				h.SendMessage("SetLable", adj.ToString("F0"), SendMessageOptions.DontRequireReceiver);
				h.SendMessage("SetColor", hitColor, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
