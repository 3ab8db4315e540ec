/*
 * Tracks a quest step's kill objective. Start restores the saved count and, while unfinished,
 * subscribes to kill events. Each matching kill raises and saves the count and shows progress.
 * Activate unsubscribes and can zero the saved count.
 */
using UnityEngine;
using Blocksters.Terrain.chunk;

public class QuestKill : QuestOptionAction
{
	private byte mobID;
	private int count;
	private int killed = 0;

	public QuestKill(QuestXml.Kill killXml, Quest quest) : base(killXml, quest)
	{
		mobID = (byte)Helper.ParseEnum<MOBTypes>(killXml.enemy);
		count = killXml.count;
	}

	public override void Start()
	{
		// The saved count is per character and keyed by quest title, step and mob ID.
		killed = CharPrefs.Current().GetInt(PrefsKey(quest.title, quest.StepID, mobID), 0);
		MasterDatabase masterDB = MasterDatabase.instance;
		// Unsubscribing first keeps a repeated Start from adding a second handler.
		masterDB.OnKilledEvent -= OnKilled;
		if (killed < count)
		{
			masterDB.OnKilledEvent += OnKilled;
		}
	}

	public static string PrefsKey(string title, string step, byte mobID)
	{
		return "Quest: " + title + " " + step + " kill " + mobID;
	}
	
	public static string GetDesc(byte mobID, int killed, int count)
	{
		// The count shows red while unfinished and green once killed reaches count, so 3 of 5 is
		// red.
		return T.Quests(killed < count ? "Kill {0}: [FF0000]{1}/{2}[-]" : "Kill {0}: [00FF00]{1}/{2}[-]", T.Mobs(((MOBTypes)mobID).ToString()), killed, count);
	}

	public override bool Verify()
	{
		return ignore || !(killed < count);
	}
	
	public override void Activate()
	{
		MasterDatabase.instance.OnKilledEvent -= OnKilled;
		if (reset) CharPrefs.Current().SetInt(PrefsKey(quest.title, quest.StepID, mobID), 0);
	}
	
	public void OnKilled(byte mob)
	{
		// Kills of other mobs, or past the target, are ignored.
		if (killed < count && mobID == mob)
		{
			killed++;
			CharPrefs.Current().SetInt(PrefsKey(quest.title, quest.StepID, mobID), killed);
			Notify.Notification(GetDesc(mobID, killed, count), Color.white, 2f);
		}
	}
}
