/*
 * Activates this object while the block the navigator most recently entered is water, and
 * deactivates it otherwise.
 */
using UnityEngine;
using Blocksters.Terrain.chunk;

public class IfUnderwater : MonoBehaviour {

	public TerrainNavigator motor;

	// Use this for initialization
	void Start() {
		motor.EnterBlock+=HeadEnterBlock;
	}
	
	void HeadEnterBlock( Block block ) {
		gameObject.SetActiveRecursively(block.type==BlockTypes.Water);
	}
}
