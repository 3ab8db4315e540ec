/*
 * Component holding a storage slot, an sku string, and a price label and icon.
 */
using UnityEngine;

public class UnlockSlot : MonoBehaviour
{

	public UIStorageSlot uiSlot;
	public string sku;
	public UILabel priceLabel;
	public UISprite priceIcon;
	
	
	void OnEnable()
	{
	}

	void OnDisable()
	{

	}


	public void OnClicked(UIItemSlot uislot)
	{
	}
}
