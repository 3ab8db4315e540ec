using UnityEngine;

// Rows after the first of a storage are bought one by one (the A/B tested offers beside it). The
// purchase goes through a store that is not part of the game's files, so those rows stay locked.
public class StorageLockedRows : MonoBehaviour
{
	public InventoryStorage storage;
	public int rowLength = 8;

	private InventoryStorage lockedStorage;

	private void Update()
	{
		if (this.storage == this.lockedStorage)
			return;
		this.lockedStorage = this.storage;
		if (this.storage == null)
			return;
		int index = 0;
		foreach (ItemSlot slot in this.storage)
			slot.Locked = index++ >= this.rowLength;
	}
}
