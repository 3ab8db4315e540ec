using UnityEngine;

// A/B test of a trade: the item offered and the item asked for it.
public class ItemExperiment : MonoBehaviour
{
	public InvDatabase.GameItem offer = new InvDatabase.GameItem();
	public InvDatabase.GameItem ask = new InvDatabase.GameItem();

	public InvGameItem OfferItem
	{
		get { return InvDatabase.CreateItem(this.offer); }
	}

	public InvGameItem AskItem
	{
		get { return InvDatabase.CreateItem(this.ask); }
	}
}
