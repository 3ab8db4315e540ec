using UnityEngine;

// Stand-in for the window that confirms a purchase: the purchase goes through a store that is not
// part of the game's files, so the window shows the offer and no purchase ever completes (unpaid).
public class VerifyPurchase : MonoBehaviour
{
	public UILabel description;

	public void Activate(GameObject reference, InvGameItem offerItem, InvGameItem askItem, string desc)
	{
		if (this.description != null)
			this.description.text = desc;
		Debug.Log("VERIFY PURCHASE: " + desc + " (unpaid)");
	}
}
