/*
 * Five seconds after start, this runs a one-time conversion per character that scales item counts
 * by durability. Each unlocked stored item in the Hat, Neck, Pants, Boots, Ring or Shirt slot has
 * its count multiplied by its base durability, and so does the item equipped in each of those
 * slots. A per-character preference flag, read with default 1, gates the pass.
 */
#region USINGS
using UnityEngine;
using System.Collections;
#endregion

public class UpdateItemsDurability : MonoBehaviour {
	
	#region PRIVATE VARIABLES
	private InventoryCollector inventory;
	private InvGameItem equipmentItem;
	private bool notUpdated = true;
	#endregion
	
	#region START
	private IEnumerator Start() {
		// The delay comes before both the flag and the InventoryCollector on this GameObject are
		// read.
		yield return new WaitForSeconds(5f);
		notUpdated = CharPrefs.Current().GetInt("InventoryUpdate",1) == 1;
		
		inventory = gameObject.GetComponent<InventoryCollector>();
		if (notUpdated) {
			// Cleared before the pass, so the value saved at the end is 0.
			notUpdated = false;
			foreach(ItemStorage store in inventory.storage)
			{
				foreach (ItemSlot slot in store)
				{
					InvGameItem item = slot.item;
					if (item != null && item.baseItem !=  null && (!slot.Locked))
					{
						if (item.baseItem.slot == InvBaseItem.Slot.Hat ||
							item.baseItem.slot == InvBaseItem.Slot.Neck ||
							item.baseItem.slot == InvBaseItem.Slot.Pants ||
							item.baseItem.slot == InvBaseItem.Slot.Boots ||
							item.baseItem.slot == InvBaseItem.Slot.Ring ||
							item.baseItem.slot == InvBaseItem.Slot.Shirt)
						{
							// For example, a count of 3 with durability 50 becomes 150.
							item.count = item.count * item.baseItem.durability;
						}
					}
				}
			}
			
			equipmentItem = inventory.equipment.GetItem(InvBaseItem.Slot.Hat);
			if (equipmentItem != null)
			{
				equipmentItem.count = equipmentItem.count * equipmentItem.baseItem.durability;
			}
			// Each equipped slot is handled on a later frame, one slot per yield.
			yield return new WaitForEndOfFrame();
			
			equipmentItem = inventory.equipment.GetItem(InvBaseItem.Slot.Neck);
			if (equipmentItem != null)
			{
				equipmentItem.count = equipmentItem.count * equipmentItem.baseItem.durability;
			}
			yield return new WaitForEndOfFrame();
			
			equipmentItem = inventory.equipment.GetItem(InvBaseItem.Slot.Pants);
			if (equipmentItem != null)
			{
				equipmentItem.count = equipmentItem.count * equipmentItem.baseItem.durability;
			}
			yield return new WaitForEndOfFrame();
			
			equipmentItem = inventory.equipment.GetItem(InvBaseItem.Slot.Boots);
			if (equipmentItem != null)
			{
				equipmentItem.count = equipmentItem.count * equipmentItem.baseItem.durability;
			}
			yield return new WaitForEndOfFrame();
			
			equipmentItem = inventory.equipment.GetItem(InvBaseItem.Slot.Ring);
			if (equipmentItem != null)
			{
				equipmentItem.count = equipmentItem.count * equipmentItem.baseItem.durability;
			}
			yield return new WaitForEndOfFrame();
			
			equipmentItem = inventory.equipment.GetItem(InvBaseItem.Slot.Shirt);
			if (equipmentItem != null)
			{
				equipmentItem.count = equipmentItem.count * equipmentItem.baseItem.durability;
			}
			
			// notUpdated is false here, so 0 is stored and later starts skip the conversion.
			CharPrefs.Current().SetInt("InventoryUpdate", (notUpdated ? 1 : 0));
		}
	}
	#endregion
}
