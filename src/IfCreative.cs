/*
 * Destroys its GameObject unless the world mode is creative, checked at Start and on every enable.
 */
using UnityEngine;

public class IfCreative : MonoBehaviour {

	void Start () {
        if(TerrainLoader.Mode != Blocksters.Terrain.chunk.WorldMode.creative){
            Destroy(gameObject);
        }
	}
    
    private void OnEnable()
    {
        if (TerrainLoader.Mode != Blocksters.Terrain.chunk.WorldMode.creative)
        {
            Destroy(gameObject);
        }
	}
}
