// Storage kept with the character: slot i is the character value "<storageName> <i>", holding
// "<item name>\n<data>\n<count>", or "" when empty.
public class InventoryStorage : ItemStorage
{
	public string storageName;

	private string Key(int index)
	{
		return this.storageName + " " + index;
	}

	protected override void Load()
	{
		for (int i = 0; i < this.slots.Count; ++i)
		{
			string[] saved = CharPrefs.Current().GetString(this.Key(i), string.Empty).Split('\n');
			if (saved.Length == 3)
				this.slots[i].item = InvDatabase.CreateItem(saved[0], byte.Parse(saved[1]), int.Parse(saved[2]));
		}
	}

	protected override void ItemChanged(ItemSlot slot)
	{
		InvGameItem item = slot.item;
		string saved = item == null ? string.Empty : item.name + "\n" + item.data + "\n" + item.count;
		CharPrefs.Current().SetString(this.Key(this.slots.IndexOf(slot)), saved);
	}
}
