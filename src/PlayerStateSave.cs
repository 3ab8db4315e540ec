using UnityEngine;

// On the player: saves the world and the player's position when the character is saved
// ("SaveCharacterData"), and, while autoSave is on, saves the character every saveEvery seconds.
public class PlayerStateSave : MonoBehaviour
{
	public float saveEvery = 60f;
	public bool autoSave = true;
	public TerrainLoader terrain;
	float lastSave;

	void Update()
	{
		if (autoSave && Time.time - lastSave >= saveEvery)
			BroadcastMessage("SaveCharacterData", SendMessageOptions.DontRequireReceiver);
	}

	void SaveCharacterData()
	{
		lastSave = Time.time;
		if (terrain != null)
			terrain.Save();
		SendMessage("SaveLastPos", SendMessageOptions.DontRequireReceiver);
	}
}
