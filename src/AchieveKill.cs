/*
 * Counts kills of one mob type, or of any mob when the XML enemy is "Any", toward a target count.
 * Progress is saved in character prefs under the title and mob ID. The kill handler is registered
 * only while the count is unmet, and reaching it unsubscribes and activates the achievement.
 */
using Blocksters.Terrain.chunk;

public class AchieveKill : AchieveOption
{
	protected byte		mobID;
	protected int		count;
	protected int		killed;

	public AchieveKill(AchieveXml.Kill killXml, Achievement achieve) : base(achieve)
	{
		// 255 is the any-enemy marker that GetDesc and OnKilled test for.
		mobID = (byte) (killXml.enemy == "Any" ? 255 : (byte) Helper.ParseEnum<MOBTypes>(killXml.enemy));
		count = killXml.count;
	}

	public string PrefsKey()
	{
		return "Achieve: " + achieve.title + " kill " + mobID;
	}
	
	public override string GetDesc()
	{
		// For a count of 1 the number is left out, while a count of 3 puts "3 " before the mob
		// name.
		return string.Format(T.Achievements("Kill {0}{1}."), 
			count > 1 ? count.ToString() + " " : string.Empty,
			mobID != 255 ? T.Mobs(((MOBTypes) mobID).ToString()) : T.Mobs("Enemy"));
	}

	public override void SetBar(UIFilledSprite bar, UILabel count)
	{
		// Clamped, so 12 kills toward 10 still show "10/10" and a full bar.
		int min = UnityEngine.Mathf.Min(killed, this.count);
		bar.fillAmount = (float) min / this.count;
		count.text = min + "/" + this.count;
	}

	public override void Start()
	{
		killed = CharPrefs.Current().GetInt(PrefsKey(), 0);
		MasterDatabase master = MasterDatabase.instance;
		master.OnKilledEvent -= OnKilled;
		if (killed < count)
			master.OnKilledEvent += OnKilled;
	}

	public override void OnDestroy()
	{
		MasterDatabase.instance.OnKilledEvent -= OnKilled;
	}

	public override bool Verify()
	{
		return killed >= count;
	}

	private void OnKilled(byte mob)
	{
		if (killed >= count)
			return;

		if (mobID == 255 || mobID == mob)
		{
			killed++;
			CharPrefs.Current().SetInt(PrefsKey(), killed);

			if (killed >= count)
			{
				OnDestroy();
				Activate();
			}
		}
	}
}
