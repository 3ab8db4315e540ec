using Blocksters.Terrain.chunk;

namespace Blocksters.Terrain.generator
{
	// A flat world: grass at height 0 over three cells of dirt over stone, air above.
	public class ChunkGeneratorFlat : IChunkGenerator
	{
		public ChunkGeneratorFlat(string seed)
		{
		}

		public float GetTerrainHeight(int x, int z)
		{
			return 0f;
		}

		public Block get(int x, int y, int z)
		{
			if (y > 0)
				return new Block(BlockTypes.None);
			return new Block(y == 0 ? BlockTypes.Grass : y > -4 ? BlockTypes.Dirt : BlockTypes.Stone);
		}
	}
}
