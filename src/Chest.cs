using Blocksters.MathLib;
using UnityEngine;

// A chest in the world. A click (Use.ActivateObject) points the chest window's storage at this
// chest's place and opens the window on the Settings object (Inventory.ShowChest).
public class Chest : MonoBehaviour
{
	public BlockStorage storage;

	void OnClick()
	{
		storage.LoadData(Vector3i.Floor(transform.position));
		GameObject.FindWithTag("Settings").SendMessage("ShowChest", gameObject);
	}

	// Sent as the window closes (Inventory.GameMode). The storage saved each change as it was made,
	// so nothing is left to keep.
	void CloseChest()
	{
	}
}
