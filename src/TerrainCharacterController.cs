using System;
using UnityEngine;
using Blocksters.Terrain.chunk;

// A creature's body against the world: every frame it reports each block that its box (eRadius to
// each side of the position) overlaps or stands on.
public class TerrainCharacterController : MonoBehaviour
{
	public Vector3 eRadius = new Vector3(0.3f, 0.9f, 0.3f);
	public event Action<Block> OnTouching;

	void Update()
	{
		if (OnTouching == null)
			return;
		IWorld world = MasterDatabase.instance.terrain.world;
		Vector3 p = transform.position;
		for (int x = Mathf.FloorToInt(p.x - eRadius.x); x <= Mathf.FloorToInt(p.x + eRadius.x); x++)
			for (int y = Mathf.FloorToInt(p.y - eRadius.y - 0.05f); y <= Mathf.FloorToInt(p.y + eRadius.y); y++)
				for (int z = Mathf.FloorToInt(p.z - eRadius.z); z <= Mathf.FloorToInt(p.z + eRadius.z); z++) {
					Block block = world[x, y, z];
					if (block.type != BlockTypes.None && block.type != BlockTypes.Unknown)
						OnTouching(block);
				}
	}
}
