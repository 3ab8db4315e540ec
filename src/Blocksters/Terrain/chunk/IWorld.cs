/*
 * The block store that game code reads and edits: block access by cell, bulk edits, chunk load and
 * drop events, loaded radii that follow the player, saving and stopping, and the world's beds.
 */
using System;
using System.Collections.Generic;
using Blocksters.MathLib;

namespace Blocksters.Terrain.chunk
{
	public interface IWorld
	{
		// Reads BlockTypes.Unknown where no chunk is loaded.
		Block this[int x, int y, int z] { get; set; }
		Block this[Vector3i p] { get; }
		void Modify(Dictionary<Vector3i, Block> delta);

		event Action<Chunk, int> ChunkLoadedEvent;
		event Action<Chunk> ChunkDroppedEvent;

		void SetVisibleRadii(Vector3i load, Vector3i keep);
		void FollowPlayer(Vector3i position);
		void Save();
		void Stop();

		IList<Bed> GetBeds();
		void AddBed(Bed bed);

		WorldMode Mode { get; }
		IWorldPersistence persistence { get; }
	}
}
