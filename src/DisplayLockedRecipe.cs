using UnityEngine;

// Recipe book entry for a recipe not yet unlocked: only its title and result icon are shown.
public class DisplayLockedRecipe : MonoBehaviour
{
	public UILabel titleLabel;
	public UISprite resultIcon;

	public void ShowRecipe(Recipe recipe)
	{
		if (titleLabel != null)
			titleLabel.text = T.ItemNames(recipe.name);
		if (resultIcon != null)
		{
			resultIcon.atlas = recipe.result.baseItem.iconAtlas;
			resultIcon.spriteName = recipe.result.baseItem.iconName;
		}
	}
}
