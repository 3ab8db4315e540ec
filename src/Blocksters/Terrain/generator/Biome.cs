/*
 * The three biomes, chosen by ChunkGeneratorV2 from bands of noise.
 */
namespace Blocksters.Terrain.generator
{
	public enum Biome
	{
		Plains, Forest, Desert
	}
}
