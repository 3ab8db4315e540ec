/*
 * Adds a weapon condition to the kill count. A kill counts only when the equipped weapon's name
 * matches the XML item, or, with nothing equipped, when that item is named "Hand". It reuses the
 * base's fields and prefs key, and it finds the equipment component in Start, so Start must run
 * before any kill arrives.
 */
using Blocksters.Terrain.chunk;
using UnityEngine;

public class AchieveKillItem : AchieveKill
{
	protected InvGameItem	item;
	protected InvEquipment	equipment;

	public AchieveKillItem(AchieveXml.Kill killXml, Achievement achieve) : base(killXml, achieve)
	{
		item = InvDatabase.CreateItem(killXml.item, 255, 0);
	}

	public override string GetDesc()
	{
		return string.Format(T.Achievements("Kill {0}{1} with the {2}."),
			count > 1 ? count.ToString() + " " : string.Empty,
			mobID != 255 ? T.Mobs(((MOBTypes) mobID).ToString()) : T.Mobs("Enemy"),
			item.itemName);
	}

	public override void Start()
	{
		killed = CharPrefs.Current().GetInt(PrefsKey(), 0);
		MasterDatabase master = MasterDatabase.instance;
		master.OnKilledEvent -= OnKilled;
		if (killed < count)
			master.OnKilledEvent += OnKilled;
		// Found by the "Inventory" tag on each Start, and OnKilled relies on it being set.
		equipment = GameObject.FindWithTag("Inventory").GetComponent<InvEquipment>();
	}

	public override void OnDestroy()
	{
		MasterDatabase.instance.OnKilledEvent -= OnKilled;
	}

	private void OnKilled(byte mob)
	{
		InvGameItem weapon = equipment.GetItem(InvBaseItem.Slot.Weapon);

		if (killed >= count)
			return;

		if (mobID == 255 || mobID == mob)
		{
			// Names are compared rather than IDs, so a bare-handed kill counts only toward an item
			// named "Hand".
			if ((weapon != null && item.name == weapon.name) ||
				(weapon == null && item.name == "Hand"))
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
}
