/// <summary>
/// Unlocks a recipe as an achievement reward. The constructor parses the XML type into a recipe
/// category, gets that category's RecipeManager from AchievementManager's static lookup, which must
/// already be filled, and searches it for the named recipe, logging a warning when none is found.
/// Activate unlocks the recipe and logs its name. CreateDrawable makes the recipe prefab under the
/// given parent, shows the recipe when a DisplayRecipe component is present, and removes the
/// prefab's UIPanel.
/// </summary>
public sealed class AchieveRewardRecipe : AchieveReward
{
	private Recipe recipe;

	public AchieveRewardRecipe(AchieveXml.Reward rewardXml)
	{
		RecipeManager.Category category = Helper.ParseEnum<RecipeManager.Category>(rewardXml.type);
		RecipeManager recipeManager = AchievementManager.FindRecipeManager(category);
		this.recipe = recipeManager.search(rewardXml.recipe, false);

		if (this.recipe == null)
			UnityEngine.Debug.LogWarning("ACHIEVE REWARD: Invalid recipe " + rewardXml.recipe + " in " + rewardXml.type);
	}

	public override void Activate()
	{
		this.recipe.Unlock();
		UnityEngine.Debug.Log("ACHIEVE REWARD: Recipe " + this.recipe.name);
	}

	public override void CreateDrawable(UnityEngine.Transform parent)
	{
		AchievementManager manager = AchievementManager.instance;
		UnityEngine.GameObject obj = UnityEngine.Object.Instantiate(manager.rewardRecipePrefab) as UnityEngine.GameObject;
		obj.transform.parent = parent;
		obj.transform.localScale = UnityEngine.Vector3.one;

		DisplayRecipe display = obj.GetComponent<DisplayRecipe>();
		if (display != null)
			display.ShowRecipe(this.recipe, null);
		UnityEngine.Object.Destroy(obj.GetComponent<UIPanel>());
	}
}
