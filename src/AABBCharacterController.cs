using UnityEngine;
using Blocksters.Terrain.chunk;

// Moves its object as a box, eRadius to each side of the position, through the world's cells: each
// axis of a move is undone where it would end inside a solid cell.
public class AABBCharacterController : MonoBehaviour
{
	public Vector3 eRadius = new Vector3(0.3f, 0.9f, 0.3f);

	public Bounds GetBounds()
	{
		return new Bounds(transform.position, eRadius * 2f);
	}

	public CollisionFlags Move(Vector3 motion)
	{
		IWorld world = MasterDatabase.instance.terrain.world;
		Vector3 p = transform.position;
		CollisionFlags flags = CollisionFlags.None;
		p.x += motion.x;
		if (Blocked(world, p)) {
			p.x -= motion.x;
			flags |= CollisionFlags.Sides;
		}
		p.y += motion.y;
		if (Blocked(world, p)) {
			p.y -= motion.y;
			flags |= motion.y < 0 ? CollisionFlags.Below : CollisionFlags.Above;
		}
		p.z += motion.z;
		if (Blocked(world, p)) {
			p.z -= motion.z;
			flags |= CollisionFlags.Sides;
		}
		transform.position = p;
		return flags;
	}

	bool Blocked(IWorld world, Vector3 p)
	{
		for (int x = Mathf.FloorToInt(p.x - eRadius.x); x <= Mathf.FloorToInt(p.x + eRadius.x); x++)
			for (int y = Mathf.FloorToInt(p.y - eRadius.y); y <= Mathf.FloorToInt(p.y + eRadius.y); y++)
				for (int z = Mathf.FloorToInt(p.z - eRadius.z); z <= Mathf.FloorToInt(p.z + eRadius.z); z++)
					if (world[x, y, z].IsSolid)
						return true;
		return false;
	}
}
