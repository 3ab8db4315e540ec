using UnityEngine;
using Blocksters.MathLib;

// The speed-up purchase of a furnace or cauldron output; location is the station whose window is open.
public class CraftingOutputSlotSpeedUp : MonoBehaviour
{
	public static Vector3i location;
}
