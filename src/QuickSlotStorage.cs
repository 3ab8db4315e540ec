// The quick-slot bar's storage: only the first `unlocked` slots fit on the screen, the others are
// locked.
public class QuickSlotStorage : InventoryStorage
{
	public int unlocked
	{
		set
		{
			for (int i = 0; i < this.slots.Count; ++i)
				this.slots[i].Locked = i >= value;
		}
	}
}
