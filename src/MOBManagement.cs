using System;
using UnityEngine;
using Blocksters.MathLib;
using Blocksters.Terrain.chunk;

// The object tagged MOBManager: the live mobs are its children.
public class MOBManagement : MonoBehaviour
{
	// The nearest active mob to pos that passes the filter, or null.
	public GameObject closest(Vector3 pos, Func<GameObject, bool> filter)
	{
		GameObject best = null;
		float bestSqr = float.MaxValue;
		foreach (Transform child in transform) {
			float sqr = (child.position - pos).sqrMagnitude;
			if (child.gameObject.activeSelf && sqr < bestSqr && filter(child.gameObject)) {
				best = child.gameObject;
				bestSqr = sqr;
			}
		}
		return best;
	}

	// Broadcast by TerrainLoader: the mobs whose cell lies in the dropped chunk go with it.
	void OnChunkDropped(Chunk chunk)
	{
		foreach (Transform child in transform) {
			Vector3i cell = Vector3i.Floor(child.position) - chunk.Origin;
			if (cell.X >= 0 && cell.X < Chunk.Size && cell.Y >= 0 && cell.Y < Chunk.Size && cell.Z >= 0 && cell.Z < Chunk.Size)
				Destroy(child.gameObject);
		}
	}

	// Sent by TerrainLoader on a world switch: the mobs of the old world go.
	void OnReloadWorld()
	{
		foreach (Transform child in transform)
			Destroy(child.gameObject);
	}
}
