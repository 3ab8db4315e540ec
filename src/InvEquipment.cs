using System;
using UnityEngine;

// What the player wears and holds: for each kind of slot, the inventory slot equipped there (the
// chosen quick slot is the weapon). Equipped models hang on the attachment points of that kind.
public class InvEquipment : MonoBehaviour
{
	public InvAttachmentPoint[] attachments = new InvAttachmentPoint[0];

	// Raised when an equipped slot changes or its item does.
	public event Action<ItemSlot> OnItemEquipped;

	private ItemSlot[] slots = new ItemSlot[(int)InvBaseItem.Slot._LastDoNotUse];

	public void Equip(InvBaseItem.Slot kind, ItemSlot slot)
	{
		ItemSlot old = this.slots[(int)kind];
		if (old != null)
			old.OnItemChange -= this.ItemChanged;
		this.slots[(int)kind] = slot;
		if (slot != null)
			slot.OnItemChange += this.ItemChanged;
		this.Attach(kind);
		if (this.OnItemEquipped != null)
			this.OnItemEquipped(slot);
	}

	public ItemSlot GetSlot(InvBaseItem.Slot kind)
	{
		return this.slots[(int)kind];
	}

	public InvGameItem GetItem(InvBaseItem.Slot kind)
	{
		ItemSlot slot = this.slots[(int)kind];
		return slot == null ? null : slot.item;
	}

	private void ItemChanged(ItemSlot slot)
	{
		for (int i = 0; i < this.slots.Length; ++i)
			if (this.slots[i] == slot)
				this.Attach((InvBaseItem.Slot)i);
		if (this.OnItemEquipped != null)
			this.OnItemEquipped(slot);
	}

	private void Attach(InvBaseItem.Slot kind)
	{
		InvGameItem item = this.GetItem(kind);
		foreach (InvAttachmentPoint point in this.attachments)
			if (point.slot == kind)
				point.Attach(item == null ? null : item.baseItem.attachment);
	}
}
