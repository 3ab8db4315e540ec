using Blocksters.Terrain.chunk;
using Blocksters.MathLib;

using UnityEngine;

using Vector3 = UnityEngine.Vector3;

/// <summary>
/// Placer that tells the hand tool which block, with data, the equipped weapon slot holds.
/// </summary>
public class BlockPlacer : Placer
{
	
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
}
