using UnityEngine;
using Blocksters.Terrain;

// Shows the name of a bed, as one is placed.
public class BedLocator : MonoBehaviour
{
	public UILabel bedName;

	public void ShowBedName(Bed bed)
	{
		bedName.text = bed.name;
	}
}
