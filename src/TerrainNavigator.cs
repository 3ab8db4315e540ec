using System;
using UnityEngine;
using Blocksters.MathLib;
using Blocksters.Terrain.chunk;

// Follows the block at its object's position (the head) and reports it whenever another type of
// block is entered; cells not loaded yet are passed over.
public class TerrainNavigator : MonoBehaviour
{
	public event Action<Block> EnterBlock;
	BlockType current;

	void Update()
	{
		Block block = MasterDatabase.instance.terrain.world[Vector3i.Floor(transform.position)];
		if (block.type == current || block.type == BlockTypes.Unknown)
			return;
		current = block.type;
		if (EnterBlock != null)
			EnterBlock(block);
	}
}
