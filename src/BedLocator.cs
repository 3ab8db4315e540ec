using UnityEngine;
using Blocksters.Terrain;

// Names a bed as it is placed: keeps the bed and opens the name window, whose OK (the Inventory's
// bedNameMessage, pointed here) names it from the typed text.
public class BedLocator : MonoBehaviour
{
	public UILabel bedName;
	public Inventory inventory;

	private Bed bed;

	public void ShowBedName(Bed bed)
	{
		this.bed = bed;
		inventory.ShowBedNamePanel();
		bedName.text = bed.name;
	}

	void OnChangeBedName()
	{
		// The world keeps its beds in one text, split at ';'.
		bed.name = bedName.text.Replace(";", string.Empty);
		// The world's list holds this bed; adding it again marks the list for the world's next save.
		MasterDatabase.instance.terrain.world.AddBed(bed);
		inventory.GameMode();
	}
}
