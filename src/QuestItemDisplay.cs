/*
 * Draws one quest item: Activate copies the item's icon atlas, sprite name and the tint onto the
 * icon, so item must be set before it is called.
 */
using UnityEngine;

public class QuestItemDisplay : MonoBehaviour
{
	public UISprite icon;
	public UILabel countLabel;

	[HideInInspector]
	public RecipeItemDescription info;
	[HideInInspector]
	public InvGameItem item;
	[HideInInspector]
	public Color color = Color.white;

	public void Activate()
	{
		icon.atlas = item.baseItem.iconAtlas;
		icon.spriteName = item.baseItem.iconName;
		icon.color = color;
		// A single item shows no count, as in DisplayRecipe.
		countLabel.text = item.count > 1 ? item.count.ToString() : string.Empty;
	}
}
