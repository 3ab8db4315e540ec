using UnityEngine;

/// <summary>
/// Inventory slot using the ItemSlot class for storage.
/// </summary>

[AddComponentMenu("NGUI/Examples/UI Storage Slot")]
public class UIStorageSlot : UIItemSlot
{
	public ItemSlot slot;
	public UISprite LockedSprite;
	public UISprite UnlockedSprite;
	/// <summary>
	/// Item observed by this slot.
	/// </summary>

	public override InvGameItem observedItem
	{
		get { 
			// An item whose count is zero or below shows as an empty slot, even though the bound
			// slot still holds it.
			if(slot != null && slot.item != null && slot.item.count <= 0)
				return null;
			
			return slot == null ? null : slot.item; 
		}
	}

	/// <summary>
	/// Try to replace the item with another item.
	/// </summary>

	public override InvGameItem Replace (InvGameItem item)
	{
		// A zero or negative count is stored as null, so an emptied stack never stays in the slot.
		if (item != null && item.count <=0)
			item = null;
		
		if (slot != null)
		{
			InvGameItem retVal = slot.item;
			slot.item = item;
			return retVal;
		}
		// With no bound slot the incoming item is handed straight back, so nothing is lost.
		return item;
	}
	/// <summary>
	/// Called when an item in the slot has been changed
	/// </summary>
	protected virtual void OnItemChanged(ItemSlot slot)
	{
		UpdateItem();
	}
	/// <summary>
	/// Bind this storage slot to a new item slot.
	/// </summary>
	public void Bind(ItemSlot slot)
	{
		// Unsubscribe from the previous slot first, so its changes stop refreshing this display.
		if(this.slot != null)
		{
			this.slot.OnItemChange -= OnItemChanged;
		}
		
		this.slot = slot;

		if(slot != null)
		{
			slot.OnItemChange += OnItemChanged;
		}
		UpdateItem();
	}
	/// <summary>
	/// Can we accept this item
	/// </summary>
	public override bool CanTake(InvGameItem item)
	{
		if(slot == null || slot.Locked == true)
			return false;
		
		return base.CanTake(item);
	}
	/// <summary>
	/// Can we accept the replacement for the item
	/// </summary>
	public override bool CanAccept(InvGameItem item)
	{
		if(slot == null || slot.Locked == true)
			return false;
		
		return base.CanAccept(item);
	}
	/// <summary>
	/// Update the item display
	/// </summary>
	public override void UpdateItem ()
	{
		// An unbound slot shows as empty.
		if(slot == null)
		{
			base.UpdateItem();
			return;
		}
		if(LockedSprite != null)
			LockedSprite.gameObject.SetActive(slot.Locked);
		
		if(UnlockedSprite != null)
			UnlockedSprite.gameObject.SetActive(!slot.Locked);
		
		if (icon != null)
		{
			icon.enabled = !slot.Locked;
			if (slot.item != null)
				icon.color = slot.item.color;
		}
		
		if(countLabel != null)
		{
			countLabel.gameObject.SetActive(!slot.Locked);
		}
		
		// A locked slot takes no clicks or key presses.
		collider.enabled = !slot.Locked;
		var buttonKey = GetComponent<UIAutoButtonKey>();
		if(buttonKey != null)
			buttonKey.enabled = !slot.Locked;
		
		// Locked slots skip the base refresh and only hide the durability bar.
		if (!slot.Locked)
		{
			base.UpdateItem();
		}
		else
		{
			durabilityBar.SetActive(false);
		}
	}
	
	public void DisableUnlockedSprite()
	{
		LockedSprite.gameObject.SetActive(false);
	}
}
