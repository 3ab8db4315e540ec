using Blocksters.MathLib;
using UnityEngine;

namespace Blocksters.Terrain.chunk
{
	public interface IWorldPersistence
	{
		string seed { get; }
		WorldMode Mode { get; }

		void Save(string key, string value);
		void Save(string key, Vector3 value);
		// Throws KeyNotFoundException for a key never saved.
		Vector3 Load(string key);
		// Null for a key never saved.
		string LoadString(string key);

		void SaveChunk(Vector3i origin, byte[] edits);
		byte[] LoadChunk(Vector3i origin);
	}
}
