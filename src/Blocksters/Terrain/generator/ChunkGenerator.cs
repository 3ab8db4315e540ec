/*
 * Builds a Noise3D from the seed and, for each column, derives a height from two noise samples at
 * different scales. get compares y with that floored height to pick air, water or a ground block
 * from Ground. Subclasses can override the height, get and Ground.
 */
using Blocksters.MathLib;
using Blocksters.Terrain.chunk;
using UnityEngine;

namespace Blocksters.Terrain.generator
{
	// Rolling hills from the seed's noise: grass over three cells of dirt over stone, water up to sea level.
	public class ChunkGenerator : IChunkGenerator
	{
		const int SeaLevel = 0;

		protected readonly Noise3D noise;

		public ChunkGenerator(string seed)
		{
			noise = new Noise3D(new Prng(seed));
		}

		public virtual float GetTerrainHeight(int x, int z)
		{
			// Broad slow hills plus smaller bumps, offset upward by 4.
			return 4f + noise.Noise(x * 0.011f, 0.5f, z * 0.011f) * 24f + noise.Noise(x * 0.05f, 7.5f, z * 0.05f) * 4f;
		}

		public virtual Block get(int x, int y, int z)
		{
			int height = Mathf.FloorToInt(GetTerrainHeight(x, z));
			if (y > height)
				return new Block(y <= SeaLevel ? BlockTypes.Water : BlockTypes.None);
			return new Block(Ground(x, z, height, height - y));
		}

		protected virtual BlockType Ground(int x, int z, int height, int depth)
		{
			if (depth > 3)
				return BlockTypes.Stone;
			if (height < SeaLevel)
				return BlockTypes.Sand;
			return depth == 0 ? BlockTypes.Grass : BlockTypes.Dirt;
		}
	}
}
