using UnityEngine;

// Makes the inventory slot of its UI slot the equipment's slot of one kind (the weapon for a quick
// slot) when the slot is picked ("OnLeftClick").
public class UIEquip : MonoBehaviour
{
	public InvEquipment equipment;
	public InvBaseItem.Slot slot = InvBaseItem.Slot.Weapon;

	public bool IsEquipped()
	{
		ItemSlot itemSlot = this.GetComponent<UIStorageSlot>().slot;
		return itemSlot != null && this.equipment.GetSlot(this.slot) == itemSlot;
	}

	private void OnLeftClick()
	{
		this.equipment.Equip(this.slot, this.GetComponent<UIStorageSlot>().slot);
	}
}
