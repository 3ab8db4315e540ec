using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// A fixed number of item slots. The slots are made, then loaded, on first use.
public abstract class ItemStorage : MonoBehaviour, IEnumerable<ItemSlot>
{
	public int size;

	private List<ItemSlot> mSlots;

	protected List<ItemSlot> slots
	{
		get
		{
			if (this.mSlots == null)
			{
				this.mSlots = new List<ItemSlot>();
				// size is read only on first use, so changing it later does not resize the slots.
				for (int i = 0; i < this.size; ++i)
					this.mSlots.Add(new ItemSlot());
				// Load runs before the handlers attach, so filling the slots from saved data does
				// not call ItemChanged.
				this.Load();
				foreach (ItemSlot slot in this.mSlots)
					slot.OnItemChange += this.ItemChanged;
			}
			return this.mSlots;
		}
	}

	protected abstract void Load();

	protected abstract void ItemChanged(ItemSlot slot);

	public IEnumerator<ItemSlot> GetEnumerator()
	{
		return this.slots.GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return this.GetEnumerator();
	}
}
