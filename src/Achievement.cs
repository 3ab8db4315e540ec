/*
 * Builds one achievement from its XML: a tracker (option) chosen by the kind of condition, the
 * rewards, and the notice texts. Start must run first; it reads the claimed flag from the
 * character's prefs and restores completion. Activate completes the achievement once, counts it in
 * the manager and lights the attention mark. ActivateRewards then grants all rewards once and
 * stores the claim.
 */
using System.Collections.Generic;
using UnityEngine;

public class Achievement
{
	public enum Category
	{
		General,
		Combat,
		Building,
		Hide
	}

	public string title;
	public bool rewardClaimed;

	/// <summary>
	/// Set by Start from the option's check and by Activate; once true, Activate returns early, so
	/// the manager's counter rises once per completion.
	/// </summary>
	private bool complete;
	private AchieveOption option;
	private List<AchieveReward> rewards = new List<AchieveReward>();
	private List<string> notifications = new List<string>();

	public Achievement(AchieveXml.Achievement achieveXml)
	{
		title = achieveXml.title;

		// A pet condition has nothing to track (AchievePet), so it leaves option null.
		if (achieveXml.option is AchieveXml.Player)
			option = AchievePlayer.Create((AchieveXml.Player) achieveXml.option, this);
		else if (achieveXml.option is AchieveXml.Kill)
		{
			AchieveXml.Kill kill = (AchieveXml.Kill) achieveXml.option;
			option = string.IsNullOrEmpty(kill.item) ? new AchieveKill(kill, this) : new AchieveKillItem(kill, this);
		}
		else if (achieveXml.option is AchieveXml.BreakBlock)
			option = new AchieveBreakBlock((AchieveXml.BreakBlock) achieveXml.option, this);

		if (achieveXml.rewards != null)
		{
			foreach (AchieveXml.Reward reward in achieveXml.rewards)
			{
				// Recipe wins over item, and item over exp: a reward naming both a recipe and an
				// item becomes only a recipe reward, and one with neither and exp 0 is dropped.
				if (!string.IsNullOrEmpty(reward.recipe))
					rewards.Add(new AchieveRewardRecipe(reward));
				else if (!string.IsNullOrEmpty(reward.item))
					rewards.Add(new AchieveRewardItem(reward));
				else if (reward.exp > 0)
					rewards.Add(new AchieveRewardExp(reward));
			}
		}

		if (achieveXml.actions != null)
		{
			foreach (AchieveXml.Action action in achieveXml.actions)
			{
				AchieveXml.Notify notify = action as AchieveXml.Notify;
				if (notify != null)
					notifications.Add(notify.text);
			}
		}
	}

	private string ClaimedKey()
	{
		// Keyed by title, so two achievements with the same title share one claimed flag.
		return "Achieve: " + title + " claimed";
	}

	public void Start()
	{
		rewardClaimed = CharPrefs.Current().GetInt(ClaimedKey(), 0) == 1;
		if (option == null)
			return;
		option.Start();
		// Met in an earlier session: complete again, without a new notice.
		complete = option.Verify();
	}

	public void OnDestroy()
	{
		if (option != null)
			option.OnDestroy();
	}

	public void Activate()
	{
		// The options call this on progress as well (AchieveLevel on every level-up), so it checks again.
		if (complete || option == null || !option.Verify())
			return;
		complete = true;

		AchievementManager manager = AchievementManager.instance;
		manager.complete++;
		manager.SetCount();
		manager.attention.enabled = true;
		foreach (string text in notifications)
			Notify.Notification(T.Achievements(text), Color.white, 2);
	}

	public string GetTitle()
	{
		return T.Achievements(title);
	}

	public string GetDesc()
	{
		return option != null ? option.GetDesc() : string.Empty;
	}

	public void SetBar(UIFilledSprite bar, UILabel count)
	{
		if (option != null)
			option.SetBar(bar, count);
	}

	public void CreateRewards(Transform parent)
	{
		foreach (AchieveReward reward in rewards)
			reward.CreateDrawable(parent);
	}

	/// <summary>
	/// Every reward is verified before any is activated, so one failing Verify leaves all rewards
	/// ungranted and the claim unset.
	/// </summary>
	public bool ActivateRewards()
	{
		if (!complete || rewardClaimed)
			return false;
		foreach (AchieveReward reward in rewards)
		{
			if (!reward.Verify())
				return false;
		}
		foreach (AchieveReward reward in rewards)
			reward.Activate();
		rewardClaimed = true;
		// Stored per character as 1, which Start reads back so the reward cannot be claimed twice
		// across sessions.
		CharPrefs.Current().SetInt(ClaimedKey(), 1);
		return true;
	}
}
