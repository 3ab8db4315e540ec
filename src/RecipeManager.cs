using System.Collections.Generic;
using UnityEngine;

// Holds the recipes of one crafting station; the recipe book tabs follow the order of Category.
public class RecipeManager : MonoBehaviour
{
	public enum Category
	{
		Table,
		Furnace,
		Cauldron,
		Anvil,
		Coloring
	}

	public List<Recipe> recipes = new List<Recipe>();

	private void Awake()
	{
		foreach (Recipe recipe in recipes)
		{
			if (recipe.locked && recipe.IsUnlockedInPrefs())
				recipe.locked = false;
		}
	}

	public Recipe search(string name, bool unlockedOnly)
	{
		foreach (Recipe recipe in recipes)
		{
			if (recipe.name == name && !(unlockedOnly && recipe.locked))
				return recipe;
		}
		return null;
	}
}
