using UnityEngine;
using Blocksters.Terrain.chunk;

public class IfTouch : MonoBehaviour {

	public GameObject target;
	public TerrainCharacterController controller;
	float delta = 0;

	void Start() {
		controller.OnTouching+=OnFire;
	}

	void Update() {
		// Countdown clamps at zero; each acid or lava touch restarts it at 5 seconds.
		delta-=Time.deltaTime;
		if (delta<=0) delta=0;
		target.SetActive( (delta)>0 );
	}

	void OnFire( Block block ) {
		if (block.type==BlockTypes.Acid || block.type==BlockTypes.Lava) {
			delta = 5;
		}
	}
}
