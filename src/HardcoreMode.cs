/*
 * Disables itself outside hardcore worlds. On a character's first start it grants nine Dragon
 * Heart and stores JustStarted as 0 in character prefs so the grant is not repeated. HardcoreReset
 * deletes the loaded world and resets the character prefs.
 */
using UnityEngine;

public class HardcoreMode : MonoBehaviour {

    private WorldManager worldManager;
    private InventoryCollector inventory;
    
    bool justStarted = true;
    
	void Start () {
        if (TerrainLoader.Mode != Blocksters.Terrain.chunk.WorldMode.hardcore) {
            enabled = false;
            return;
        }

        
        justStarted = CharPrefs.Current().GetInt("JustStarted", 1) == 1;
        

        inventory = GameObject.FindGameObjectWithTag("Inventory").GetComponent<InventoryCollector>();
        worldManager = GameObject.FindGameObjectWithTag("Terrain").GetComponent<WorldManager>();

        if(justStarted){
            justStarted = false;
            
            inventory.Collect ("Dragon Heart", 0, 9);
            
            // Always stores 0 here, because the flag was cleared just above.
            CharPrefs.Current().SetInt("JustStarted", justStarted ? 1 : 0);
        }
    }

    
    /// <summary>
    /// Depends on Start having found worldManager; outside hardcore mode it stays null.
    /// </summary>
    public void HardcoreReset() {
        worldManager.Delete(WorldManager.loadedWorldName);

        CharPrefs.Current().Reset();
    }
}
