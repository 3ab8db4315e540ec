// The anvil's slot for the item being repaired: each change of its item goes to the repair slot.
public class RepairItemSlot : UIStorageSlot
{
	public RepairSlot repairSlot;

	protected override void OnItemChanged(ItemSlot slot)
	{
		base.OnItemChanged(slot);
		repairSlot.repairItem = observedItem;
	}
}
