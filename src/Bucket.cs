/*
 * Scoops scoopable blocks with the digger's ray, which stops at the first diggable block. A
 * scooped block whose inventory item is collectable goes into the inventory, or is dropped as loot
 * at its cell when the inventory has no room; other blocks yield nothing.
 */
using Blocksters.MathLib;
using Blocksters.Terrain;
using Blocksters.Terrain.chunk;
using UnityEngine;

public class Bucket : Digger
{
    protected override void PlaySound(Block block)
    {
        audio.Play();
    }

    protected override void DestroyBlock(IWorld world, Vector3i position, Block block)
    {
		var item = InvDatabase.FindByName(block.type.name);
		
		if(item != null && item.collectable)
		{
	        if (inventoryCollector.CanCollect(block.type.name, block.data, 1))
	        {
	            inventoryCollector.Collect(block.type.name, block.data, 1);
	        }
	        else
	        {
	            inventoryCollector.DropLoot(position, block.type.name, block.data, 1, true);
	        }
		}
    }

    protected override bool ContinueRay(Block block)
    {
        return !block.type.diggable;
    }

    protected override bool CanDig(Block block)
    {
        return block.type.scoopable;
    }

}
