using UnityEngine;
using Blocksters.MathLib;

// The player's inventory: its storages, filled in order, and the equipment that uses items up.
// Counts are in durability units (see InvGameItem).
public class InventoryCollector : MonoBehaviour
{
	public ItemStorage[] storage = new ItemStorage[0];
	public InvEquipment equipment;
	// Items a slot holds, unless the item always combines.
	public int maxStack = 64;

	public int Count(string name, byte data)
	{
		int count = 0;
		foreach (ItemStorage store in this.storage)
			foreach (ItemSlot slot in store)
				if (slot.item != null && slot.item.name == name && slot.item.data == data)
					count += slot.item.count;
		return count;
	}

	// Units that one slot can take on top of what it holds, for the named item.
	private int Room(ItemSlot slot, InvBaseItem baseItem, byte data)
	{
		if (slot.Locked)
			return 0;
		if (slot.item != null && (slot.item.baseItem != baseItem || slot.item.data != data))
			return 0;
		if (baseItem.alwaysCombine)
			return int.MaxValue;
		return this.maxStack * Mathf.Max(baseItem.durability, 1) - (slot.item == null ? 0 : slot.item.count);
	}

	public bool CanCollect(string name, byte data, int count)
	{
		InvBaseItem baseItem = InvDatabase.FindByName(name);
		if (baseItem == null)
			return false;
		foreach (ItemStorage store in this.storage)
			foreach (ItemSlot slot in store)
			{
				count -= Mathf.Min(this.Room(slot, baseItem, data), count);
				if (count <= 0)
					return true;
			}
		return false;
	}

	public bool CanCollect(InvGameItem item)
	{
		return this.CanCollect(item.name, item.data, item.count);
	}

	// Stacks already held are topped up first, then empty slots are filled; what finds no room is
	// not taken.
	public void Collect(string name, byte data, int count)
	{
		InvBaseItem baseItem = InvDatabase.FindByName(name);
		if (baseItem == null)
			return;
		for (int pass = 0; pass < 2 && count > 0; ++pass)
			foreach (ItemStorage store in this.storage)
				foreach (ItemSlot slot in store)
				{
					if (count <= 0 || (slot.item == null) != (pass == 1))
						continue;
					int added = Mathf.Min(this.Room(slot, baseItem, data), count);
					if (added <= 0)
						continue;
					InvGameItem item = slot.item == null ? new InvGameItem(baseItem, data, 0) : slot.item;
					item.count += added;
					count -= added;
					slot.item = item;
				}
	}

	public void Collect(InvGameItem item)
	{
		this.Collect(item.name, item.data, item.count);
	}

	// Uses up one unit of the held item: one block, or one point of a tool's durability.
	public void Consume()
	{
		this.Consume(InvBaseItem.Slot.Weapon);
	}

	public void ConsumeLeftHand()
	{
		this.Consume(InvBaseItem.Slot.LeftHand);
	}

	private void Consume(InvBaseItem.Slot kind)
	{
		ItemSlot slot = this.equipment.GetSlot(kind);
		if (slot == null || slot.item == null)
			return;
		InvGameItem item = slot.item;
		item.count -= 1;
		slot.item = item.count > 0 ? item : null;
	}

	// Puts the item's loot model into the world; a template without one drops nothing.
	public void DropLoot(Vector3 position, string name, byte data, int count, bool pickup)
	{
		InvBaseItem baseItem = InvDatabase.FindByName(name);
		if (baseItem == null || baseItem.loot == null)
			return;
		GameObject loot = Instantiate(baseItem.loot, position, Quaternion.identity) as GameObject;
		loot.SendMessage("SetData", data, SendMessageOptions.DontRequireReceiver);
		loot.SendMessage("SetCount", count, SendMessageOptions.DontRequireReceiver);
		loot.SendMessage("SetPickup", pickup, SendMessageOptions.DontRequireReceiver);
	}

	// A block cell drops its loot at the cell's centre.
	public void DropLoot(Vector3i cell, string name, byte data, int count, bool pickup)
	{
		this.DropLoot(new Vector3(cell.X + 0.5f, cell.Y + 0.5f, cell.Z + 0.5f), name, data, count, pickup);
	}
}
