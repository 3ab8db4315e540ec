using System;
using UnityEngine;

// Finishes the anvil's running repair at once for diamonds: the price is the time left at
// costPerMinute, rounded up. Enabled while a repair runs; Activate/Deactivate follow the anvil window.
public class PurchaseSpeedUpRepair : MonoBehaviour
{
	public double costPerMinute = 1;
	public UITimedFill displayTime;
	public UILabel priceLabel;
	public GameObject button;

	public event Action OnPurchase;

	private bool active;

	private int Price
	{
		get
		{
			double minutes = (displayTime.finalTime - DateTime.Now).TotalMinutes;
			return minutes > 0 ? (int)Math.Ceiling(minutes * costPerMinute) : 0;
		}
	}

	public void Activate()
	{
		active = true;
		ShowButton();
	}

	public void Deactivate()
	{
		active = false;
		ShowButton();
	}

	private void OnEnable()
	{
		ShowButton();
	}

	private void OnDisable()
	{
		ShowButton();
	}

	private void ShowButton()
	{
		if (button != null)
			button.SetActive(active && enabled);
	}

	private void Update()
	{
		if (priceLabel != null)
			priceLabel.text = Price.ToString();
	}

	// Message of the buy button.
	private void Purchase()
	{
		if (!active || !enabled)
			return;
		int price = Price;
		if (price <= 0 || !DiamondManager.Spend(price))
		{
			Notify.Notification(T.UI("Not enough Diamonds..."), Color.red, 2);
			return;
		}
		if (OnPurchase != null)
			OnPurchase();
	}
}
