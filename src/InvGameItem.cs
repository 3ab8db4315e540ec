using UnityEngine;

// A stack of one item template in an inventory. The count is in durability units: three hats of
// durability 50 make a count of 150, and a worn hat lowers it.
[System.Serializable]
public class InvGameItem
{
	public InvBaseItem baseItem;
	public byte data;
	public int count;

	public InvGameItem(InvBaseItem baseItem, byte data, int count)
	{
		this.baseItem = baseItem;
		this.data = data;
		this.count = count;
	}

	public string name { get { return this.baseItem.name; } }
	public int baseItemID { get { return this.baseItem.id16; } }
	public string itemName { get { return T.ItemNames(this.baseItem.name); } }
	public Color color { get { return this.baseItem.color; } }
	public UIAtlas iconAtlas { get { return this.baseItem.iconAtlas; } }
	public string iconName { get { return this.baseItem.iconName; } }
	public int price { get { return this.baseItem.price; } }
	public int durability { get { return Mathf.Max(this.baseItem.durability, 1); } }

	// Items in the stack, a worn one counting whole.
	public int stackCount { get { return (this.count + this.durability - 1) / this.durability; } }

	// Units missing to make every item of the stack whole.
	public int damage { get { return this.stackCount * this.durability - this.count; } }

	public bool filledStack { get { return this.count % this.durability == 0; } }
}
