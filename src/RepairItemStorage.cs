using System;
using Blocksters.MathLib;

// The anvil's two slots (slot 0 the material, bound to the repair slot; slot 1 the item being
// repaired) with the repair's start and next tick, kept with the character for each anvil of the
// world.
public class RepairItemStorage : BlockStorage
{
	public RepairSlot repairSlot;
	public RepairItemSlot repairItemSlot;

	public DateTime start
	{
		get { return GetTime("start"); }
		set { SetTime("start", value); }
	}

	// Set when the anvil closes, so the slots' counts, which the repair changes in place, are saved
	// with it.
	public DateTime tick
	{
		get { return GetTime("tick"); }
		set
		{
			SetTime("tick", value);
			foreach (ItemSlot slot in slots)
				base.ItemChanged(slot);
		}
	}

	public override void LoadData(Vector3i location)
	{
		repairSlot.Bind(slots[0]);
		repairItemSlot.Bind(slots[1]);
		base.LoadData(location);
	}

	private DateTime GetTime(string name)
	{
		string saved = CharPrefs.Current().GetString(storageName + " " + name, string.Empty);
		return saved.Length == 0 ? DateTime.Now : new DateTime(long.Parse(saved));
	}

	private void SetTime(string name, DateTime time)
	{
		CharPrefs.Current().SetString(storageName + " " + name, time.Ticks.ToString());
	}
}
