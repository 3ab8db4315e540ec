/*
 * Tracks progress toward breaking a target number of blocks, optionally counting only breaks made
 * while a given tool is the equipped weapon. Start loads the saved tally from character prefs and
 * subscribes to the block-destroyed event only while the target is unmet. Each qualifying break
 * increments and saves the tally, and reaching the target unsubscribes and activates the
 * achievement.
 */
using UnityEngine;

public class AchieveBreakBlock : AchieveOption
{
	/// <summary>
	/// Null when the XML names no tool, which makes every break count.
	/// </summary>
	private InvGameItem tool;
	private int count;
	private int broken;

	public AchieveBreakBlock(AchieveXml.BreakBlock breakblockXml, Achievement achieve) : base(achieve)
	{
		if (!string.IsNullOrEmpty(breakblockXml.tool))
			tool = InvDatabase.CreateItem(breakblockXml.tool, 0, 1);
		count = breakblockXml.count;
	}

	public string PrefsKey()
	{
		// The key ends with the tool's base item ID, or with "break " when there is no tool, so
		// progress is stored per title and tool.
		return "Achieve: " + achieve.title + " break " + (tool != null ? tool.baseItemID.ToString() : string.Empty);
	}

	public override string GetDesc()
	{
		if (tool != null)
			return T.Achievements("Break {0} blocks with the {1}.", count.ToString(), T.ItemNames(tool.name));
		return T.Achievements("Break {0} blocks.", count.ToString());
	}

	public override void SetBar(UIFilledSprite bar, UILabel count)
	{
		// Example: 20 of 50 broken gives fill 0.4 and "20/50".
		bar.fillAmount = (float) broken / this.count;
		count.text = broken + "/" + this.count;
	}

	public override void Start()
	{
		broken = CharPrefs.Current().GetInt(PrefsKey(), 0);
		// Removing first keeps a repeated Start from registering the handler twice.
		Digger.OnDestroyBlock -= OnDestroyBlock;
		if (broken < count)
			Digger.OnDestroyBlock += OnDestroyBlock;
	}

	public override void OnDestroy()
	{
		Digger.OnDestroyBlock -= OnDestroyBlock;
	}

	private void OnDestroyBlock(byte id)
	{
		AchievementManager manager = AchievementManager.instance;

		if (tool != null)
		{
			InvGameItem weapon = manager.equipment.GetItem(InvBaseItem.Slot.Weapon);
			// The comparison is by base item ID, so any instance of the same base item counts.
			if (weapon != null && broken < count && tool.baseItemID == weapon.baseItemID)
			{
				AddDestroyedBlock(manager);
			}
		}
		else AddDestroyedBlock(manager);
	}

	private void AddDestroyedBlock(AchievementManager manager)
	{
		broken++;
		CharPrefs.Current().SetInt(PrefsKey(), broken);

		if (broken >= count)
		{
			OnDestroy();
			Activate();
		}
	}

	public override bool Verify()
	{
		bool verified = broken >= count;
		if (verified) OnDestroy();
		return verified;
	}
}
