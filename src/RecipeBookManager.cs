using UnityEngine;

// The recipe book's tabs: tab i lists the recipes of managers[i] (0 table, 1 furnace, 2 cauldron,
// 3 anvil, 4 coloring, as RecipeManager.Category).
public class RecipeBookManager : MonoBehaviour
{
	public RecipeBook book;
	public RecipeManager[] managers = new RecipeManager[0];

	public void Set(int tab)
	{
		this.book.LoadRecipes(this.managers[tab].recipes);
	}
}
