/*
 * Grants an item as an achievement reward. The constructor builds the item only when its name
 * exists in the item database. Verify checks there is room to collect it, Activate grants it, and
 * CreateDrawable shows it in a reward list. Items named "Diamond" skip the inventory collector and
 * go to the diamond award.
 */
using UnityEngine;

public sealed class AchieveRewardItem : AchieveReward
{
	private InvGameItem item;

	public AchieveRewardItem(AchieveXml.Reward rewardXml)
	{
		InvBaseItem baseItem = InvDatabase.FindByName(rewardXml.item);

		if (baseItem == null)
		{
			Debug.LogWarning("ACHIEVE REWARD: Invalid item " + rewardXml.item);
			// Returns before creating the item, so item stays null for an unknown name and the reward
			// grants and shows nothing.
			return;
		}
		item = InvDatabase.CreateItem(rewardXml.item, (byte) rewardXml.data, rewardXml.count);
	}

	public override bool Verify()
	{
		if (item == null)
			return true;
		if (item.name == "Diamond")
			return true;

		var collector = AchievementManager.instance.collector;
		// The amount asked for is count times durability, so 3 items of durability 10 ask for 30.
		// If the collector refuses, a notification names the item and Verify returns false.
		if (collector.CanCollect(item.name, item.data, item.count * item.durability))
			return true;
		Notify.Notification(T.Items("Collect_Failed", item.count.ToString(), item.itemName), Color.white, 2);
		return false;
	}

	public override void Activate()
	{
		if (item == null)
			return;
		if (item.name == "Diamond")
			DiamondManager.Award(item.count);
		else
			AchievementManager.instance.collector.Collect(item.name, item.data, item.count * item.durability);
		Debug.Log("ACHIEVE REWARD: Item " + item.count + "x " + item.itemName);
	}

	public override void CreateDrawable(Transform parent)
	{
		if (item == null)
			return;
		AchievementManager manager = AchievementManager.instance;
		// The row is parented with unit scale and its display is set up before the prefab's own
		// UIPanel is removed.
		GameObject obj = Object.Instantiate(manager.rewardItemPrefab) as GameObject;
		obj.transform.parent = parent;
		obj.transform.localScale = Vector3.one;

		QuestItemDisplay display = obj.GetComponent<QuestItemDisplay>();
		display.info = manager.itemDesc;
		display.item = item;
		display.color = Color.white;
		display.Activate();
		Object.Destroy(obj.GetComponent<UIPanel>());
	}
}
