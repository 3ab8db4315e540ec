/*
 * Grants a fixed amount of experience read from the achievement XML, and shows that amount as a
 * labelled copy of the manager's exp prefab.
 */
using UnityEngine;

/// <summary>
/// Reward that grants the player experience (AchieveXml reward exp, shown with rewardExpPrefab).
/// </summary>
public sealed class AchieveRewardExp : AchieveReward
{
	private int exp;

	public AchieveRewardExp(AchieveXml.Reward rewardXml)
	{
		exp = rewardXml.exp;
	}

	public override void Activate()
	{
		AchievementManager.instance.playerExp.AddjustCurrentExperience(exp);
		Debug.Log("ACHIEVE REWARD: Exp " + exp);
	}

	public override void CreateDrawable(Transform parent)
	{
		GameObject obj = Object.Instantiate(AchievementManager.instance.rewardExpPrefab) as GameObject;
		obj.transform.parent = parent;
		// Setting the parent keeps the world scale, so the local scale is reset to one under the
		// new parent.
		obj.transform.localScale = Vector3.one;
		obj.GetComponentInChildren<UILabel>().text = exp.ToString();
		Object.Destroy(obj.GetComponent<UIPanel>());
	}
}
