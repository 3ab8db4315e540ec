using Blocksters.Terrain.chunk;
using Blocksters.MathLib;

using UnityEngine;

using Vector3 = UnityEngine.Vector3;

/// <summary>
/// Placer that tells the hand tool which block, with data, the equipped weapon slot holds.
/// </summary>
public class BlockPlacer : Placer
{
	// Given to the grower of a placed sapling: each this many seconds its tree grows a step.
	public float growEvery;
	
    protected override void ItemEquipped(ItemSlot obj)
    {
        var item = equipment.GetItem(InvBaseItem.Slot.Weapon);

        if (item != null)
        {
			// With no hand tool or no equipped item, nothing is sent.
			if(handTool != null)
			{
	            var newBlock = new Block(BlockTypes.GetByName(item.baseItem.name), item.data);

				handTool.BroadcastMessage("SelectBlock", newBlock, SendMessageOptions.DontRequireReceiver);
			}
        }
    }

    // A placed sapling gets its grower at its cell, as TntPlacer and AcidPlacer create theirs.
    protected override void PlaceBlock(IWorld world, Vector3i placePos, GameObject player)
    {
        base.PlaceBlock(world, placePos, player);
        switch (world[placePos.X, placePos.Y, placePos.Z].type.name)
        {
            case "Pine Plant": Grower(placePos).AddComponent<PinePlant>().growEvery = growEvery; break;
            case "Spruce Plant": Grower(placePos).AddComponent<SprucePlant>().growEvery = growEvery; break;
            case "Poplar Plant": Grower(placePos).AddComponent<PoplarPlant>().growEvery = growEvery; break;
            case "Palm Plant": Grower(placePos).AddComponent<PalmPlant>().growEvery = growEvery; break;
        }
    }

    // Positioned at the cell's corner; the grower floors this to get back the same cell.
    GameObject Grower(Vector3i placePos)
    {
        GameObject plant = new GameObject("Plant");
        plant.transform.position = new Vector3(placePos.X, placePos.Y, placePos.Z);
        return plant;
    }
}
