/*
 * An item storage whose load and slot-change hooks do nothing.
 */
using UnityEngine;

public class BasicStorage : ItemStorage
{
	protected override void Load()
	{
	}

	protected override void ItemChanged(ItemSlot slot)
	{	
	}
}
