/*
 * Completes when the player's level reaches a target. It treats curLvl + 1 as the player's level,
 * so curLvl 4 counts as level 5. It keeps no saved tally and instead listens for level-up events.
 */
using UnityEngine;

public sealed class AchieveLevel : AchieveOption
{
	private int level;

	public AchieveLevel(AchieveXml.Player playerXml, Achievement achieve) : base(achieve)
	{
		this.level = playerXml.level;
	}

	public override string GetDesc()
	{
		return T.Achievements("Reach Level {0}.", this.level.ToString());
	}

	public override void SetBar(UIFilledSprite bar, UILabel count)
	{
		AchievementManager manager = AchievementManager.instance;
		// Example: a target of 10 and curLvl 4 give min 5, fill 0.5 and "5/10".
		int min = Mathf.Min(level, manager.playerExp.curLvl + 1);
		bar.fillAmount = (float) min / this.level;
		count.text = min + "/" + this.level;
	}

	public override void Start()
	{
		AchievementManager manager = AchievementManager.instance;
		manager.playerExp.OnLevelUp -= OnLevelUp;
		manager.playerExp.OnLevelUp += OnLevelUp;
	}

	public override void OnDestroy()
	{
		AchievementManager.instance.playerExp.OnLevelUp -= OnLevelUp;
	}

	/// <summary>
	/// Calls Activate on every level-up without comparing lvl; the level test lives in Verify.
	/// </summary>
	private void OnLevelUp(int lvl)
	{
		Activate();
	}

	public override bool Verify()
	{
		AchievementManager manager = AchievementManager.instance;
		bool verified = (manager.playerExp.curLvl + 1) >= level;
		// Once the level is met, the handler is removed so later level-ups stop calling Activate.
		if (verified) manager.playerExp.OnLevelUp -= OnLevelUp;
		return verified;
	}
}
