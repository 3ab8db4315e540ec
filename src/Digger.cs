using System;
using System.Collections;
using UnityEngine;
using Blocksters.MathLib;
using Blocksters.Terrain.chunk;
using Blocksters.Terrain.RayTracer;

// Base of the tools that take blocks out of the world, driven like Placer by "Pressed"(Ray) and
// "Releasing": a short press digs the first block within reach that the tool can dig, at the end of the
// frame, unless a use of a block or object took the press.
public class Digger : MonoBehaviour
{
	public static event Action<byte> OnDestroyBlock;
	public static ItemDropLoot dropChance;

	public TerrainLoader terrain;
	public InventoryCollector inventoryCollector;
	public int reach = 5;
	// Left at a dug block while GameSettings.enableDigParticles is on; a tool without one leaves none.
	public BlockDestroyParticle destroyParticle;

	float pressStart;
	Ray lastRay;

	void OnEnable()
	{
		terrain = terrain ?? MasterDatabase.instance.terrain;
	}

	void Pressed(Ray ray)
	{
		pressStart = Time.time;
		lastRay = ray;
	}

	void Releasing()
	{
		StartCoroutine(AttemptDig());
	}

	IEnumerator AttemptDig()
	{
		yield return new WaitForEndOfFrame();
		if (Placer.isUsing || Time.time - pressStart > 1f)
			yield break;
		IWorld world = terrain.world;
		foreach (Hit hit in RayTracer.trace(lastRay.origin, lastRay.direction)) {
			float x = hit.x + 0.5f - lastRay.origin.x, y = hit.y + 0.5f - lastRay.origin.y, z = hit.z + 0.5f - lastRay.origin.z;
			if (x * x + y * y + z * z > reach * reach)
				break;
			Block block = world[hit.x, hit.y, hit.z];
			if (CanDig(block)) {
				PlaySound(block);
				DestroyBlock(world, new Vector3i(hit.x, hit.y, hit.z), block);
				// At the cell's corner: the particle centres its pieces from there.
				if (GameSettings.enableDigParticles && destroyParticle != null)
					Instantiate(destroyParticle, new Vector3(hit.x, hit.y, hit.z), Quaternion.identity);
				world[hit.x, hit.y, hit.z] = new Block(BlockTypes.None);
				if (OnDestroyBlock != null)
					OnDestroyBlock(block.id);
				break;
			}
			if (!ContinueRay(block))
				break;
		}
	}

	protected virtual void PlaySound(Block block)
	{
	}

	// The block goes to the inventory, or drops where it was when the inventory is full; mining may
	// also drop the scene's chance loot (diamonds).
	protected virtual void DestroyBlock(IWorld world, Vector3i position, Block block)
	{
		if (inventoryCollector.CanCollect(block.type.name, block.data, 1))
			inventoryCollector.Collect(block.type.name, block.data, 1);
		else
			inventoryCollector.DropLoot(position, block.type.name, block.data, 1, true);
		if (dropChance != null)
			dropChance.AttemptDrop(new Vector3(position.X + 0.5f, position.Y + 0.5f, position.Z + 0.5f), Quaternion.identity);
	}

	protected virtual bool ContinueRay(Block block)
	{
		return !block.type.diggable;
	}

	protected virtual bool CanDig(Block block)
	{
		return block.type.diggable;
	}
}
