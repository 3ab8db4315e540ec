using UnityEngine;

// Item details of the recipe book, and buying an item with diamonds.
public class RecipeItemDescription : MonoBehaviour
{
	public static bool Purchase(InvGameItem item, InventoryCollector collector, int price, NumberExperiment number)
	{
		// A copy, so the recipe's own result item never ends up in the inventory.
		InvGameItem bought = InvDatabase.CreateItem(item.name, item.data, item.count);
		if (!collector.CanCollect(bought))
		{
			Notify.Notification(T.Items("Collect_Failed", new object[] { bought.stackCount.ToString(), bought.itemName }), Color.white, 2);
			return false;
		}
		if (price <= 0 || !DiamondManager.Spend(price))
		{
			Notify.Notification(T.UI("Not enough Diamonds..."), Color.red, 2);
			return false;
		}
		collector.Collect(bought);
		return true;
	}
}
