using Blocksters.MathLib;

// The storage of a block that keeps items (a craft table, a colouring block, a chest, an anvil):
// one window's storage, which LoadData points at a block, kept with the character under its kind,
// the world and the block's location, so each block keeps its own contents.
public class BlockStorage : InventoryStorage
{
	public string blockName;

	private bool loading;

	public virtual void LoadData(Vector3i location)
	{
		storageName = blockName + " " + WorldManager.loadedWorldName + " " + location;
		// The slots are emptied and refilled from this block's values without saving them back.
		loading = true;
		foreach (ItemSlot slot in slots)
			slot.item = null;
		Load();
		loading = false;
	}

	protected override void ItemChanged(ItemSlot slot)
	{
		if (!loading)
			base.ItemChanged(slot);
	}
}
