using System;
using UnityEngine;

// One recipe of a RecipeManager: the ingredient grid, the result and the crafting time.
[Serializable]
public class Recipe
{
	public string name;
	public InvGameItem result;
	public InvGameItem[,] ingredients;
	public float minutes;
	public bool locked;

	public void Unlock()
	{
		locked = false;
		// Kept per character, so a recipe won by an achievement stays unlocked after a restart.
		CharPrefs.Current().SetInt(PrefsKey(), 1);
	}

	public bool IsUnlockedInPrefs()
	{
		return CharPrefs.Current().GetInt(PrefsKey(), 0) == 1;
	}

	private string PrefsKey()
	{
		return "Recipe " + name;
	}
}
