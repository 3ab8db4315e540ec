using UnityEngine;

// A clickable cell of a recipe card; it keeps the item it shows, its tint and its price experiment.
public class RecipeItemClick : MonoBehaviour
{
	[System.NonSerialized]
	public InvGameItem item;
	public Color color = Color.white;
	public NumberExperiment number;

	public void PassItem(InvGameItem item, Color color, NumberExperiment number)
	{
		this.item = item;
		this.color = color;
		this.number = number;
	}
}
