/*
 * Keeps target active for five seconds after the controller reports touching acid or lava. Each
 * new touch restarts the countdown, which Update runs down every frame.
 */
using UnityEngine;
using Blocksters.Terrain.chunk;

public class IfTouch : MonoBehaviour {

	public GameObject target;
	public TerrainCharacterController controller;
	float timeLeft = 0;

	void Start() {
		controller.OnTouching+=OnFire;
	}

	void Update() {
		timeLeft-=Time.deltaTime;
		if (timeLeft<=0) timeLeft=0;
		target.SetActive( timeLeft>0 );
	}

	void OnFire( Block block ) {
		if (block.type==BlockTypes.Acid || block.type==BlockTypes.Lava) {
			timeLeft = 5;
		}
	}
}
