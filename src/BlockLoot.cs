/*
 * Loot holding one block: the inventory item is found by the block type's name, and the count and
 * block data are copied.
 */
using UnityEngine;
using Blocksters.Terrain.chunk;

public class BlockLoot : Loot {
	public Block lootBlock;

	public void SelectBlock (Block block) {
		SelectBlock(block, 1);
	}

	public void SelectBlock (Block block, int count) {
		lootBlock = block;
		item = InvDatabase.FindByName(block.type.name);
		SetCount(count);
		SetData(block.data);
	}
}
