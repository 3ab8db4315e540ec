using Blocksters.Terrain.chunk;

namespace Blocksters.Terrain.generator
{
	// Deterministic for a seed and safe to call from any thread.
	public interface IChunkGenerator
	{
		float GetTerrainHeight(int x, int z);
		Block get(int x, int y, int z);
	}
}
