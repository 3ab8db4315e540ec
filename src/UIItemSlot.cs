using UnityEngine;

// A UI slot showing one item stack. A click picks its stack up, or puts the stack being carried
// (draggedItem) down in exchange for what it holds.
public abstract class UIItemSlot : MonoBehaviour
{
	public UISprite icon;
	public UILabel countLabel;
	public GameObject durabilityBar;

	public static InvGameItem draggedItem;

	public abstract InvGameItem observedItem { get; }

	// Stores the item and returns the one held before.
	public abstract InvGameItem Replace(InvGameItem item);

	public virtual bool CanTake(InvGameItem item)
	{
		return true;
	}

	public virtual bool CanAccept(InvGameItem item)
	{
		return true;
	}

	public virtual void UpdateItem()
	{
		InvGameItem item = this.observedItem;
		if (this.icon != null)
		{
			this.icon.enabled = item != null;
			if (item != null)
			{
				this.icon.atlas = item.iconAtlas;
				this.icon.spriteName = item.iconName;
			}
		}
		if (this.countLabel != null)
			this.countLabel.text = item != null && item.stackCount > 1 ? item.stackCount.ToString() : string.Empty;
		if (this.durabilityBar != null)
			this.durabilityBar.SetActive(item != null && !item.filledStack);
	}

	private void OnClick()
	{
		if (draggedItem == null)
		{
			InvGameItem item = this.observedItem;
			if (item != null && this.CanTake(item))
				draggedItem = this.Replace(null);
		}
		else if (this.CanAccept(draggedItem))
		{
			draggedItem = this.Replace(draggedItem);
		}
	}
}
