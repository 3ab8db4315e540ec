using System;

// One place for an item stack in a storage; a locked slot is unusable until it is bought.
public class ItemSlot
{
	private InvGameItem mItem;
	private bool mLocked;

	public event Action<ItemSlot> OnItemChange;

	// Setting the item, even the same one after its count changed, tells the listeners.
	public InvGameItem item
	{
		get { return this.mItem; }
		set
		{
			this.mItem = value;
			if (this.OnItemChange != null)
				this.OnItemChange(this);
		}
	}

	public bool Locked
	{
		get { return this.mLocked; }
		set
		{
			if (this.mLocked == value)
				return;
			this.mLocked = value;
			if (this.OnItemChange != null)
				this.OnItemChange(this);
		}
	}
}
