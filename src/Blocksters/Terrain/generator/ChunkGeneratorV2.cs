/*
 * get asks each structure layer, from the top one down, for a block at the cell, then carves caves
 * more than five cells below the surface, and otherwise falls back to ChunkGenerator, whose Ground
 * it overrides to lay desert sand. Site spots and structure picks come from a salted hash of site
 * cell and layer, so one seed always gives the same structures.
 */
using System;
using Blocksters.MathLib;
using Blocksters.Terrain.chunk;
using UnityEngine;

namespace Blocksters.Terrain.generator
{
	// The hills of ChunkGenerator with biomes (sand in the desert), caves under the dirt, and the
	// index's structures: each layer has one site at a seeded spot in every 32x32 column area, and a
	// structure picked there stands centred on the site, on the ground. Higher layers cover lower ones.
	public class ChunkGeneratorV2 : ChunkGenerator
	{
		const int Site = 32;

		readonly StructureIndex index;
		readonly uint salt;

		public ChunkGeneratorV2(string seed, StructureIndex index) : base(seed)
		{
			this.index = index;
			// The salt changes with the seed, so site spots and rolls change with it.
			salt = (uint)new Prng(seed).Next(int.MaxValue);
		}

		Biome GetBiome(int x, int z)
		{
			float t = noise.Noise(x * 0.004f, 20.5f, z * 0.004f);
			return t < -0.15f ? Biome.Desert : t > 0.15f ? Biome.Forest : Biome.Plains;
		}

		public override Block get(int x, int y, int z)
		{
			Block block;
			for (int layer = StructureIndex.Layers - 1; layer >= 0 && index.maxSize > 0; layer--)
				if (Structure(layer, x, y, z, out block))
					return block;
			if (y < GetTerrainHeight(x, z) - 5 && noise.Noise(x * 0.07f, y * 0.07f, z * 0.07f) > 0.45f)
				return new Block(BlockTypes.None);
			return base.get(x, y, z);
		}

		protected override BlockType Ground(int x, int z, int height, int depth)
		{
			if (depth <= 3 && GetBiome(x, z) == Biome.Desert)
				return BlockTypes.Sand;
			return base.Ground(x, z, height, depth);
		}

		bool Structure(int layer, int x, int y, int z, out Block block)
		{
			block = new Block(BlockTypes.None);
			// Only sites within reach in X and Z can cover this cell; reach is half the widest
			// structure plus one.
			int reach = index.maxSize / 2 + 1;
			for (int sx = FloorDiv(x - reach); sx <= FloorDiv(x + reach); sx++) {
				for (int sz = FloorDiv(z - reach); sz <= FloorDiv(z + reach); sz++) {
					uint hash = Hash((uint)sx, (uint)sz, (uint)layer);
					// The hash's low bits place the site in X, the bits from 8 place it in Z, and
					// the bits from 16 give the roll.
					int px = sx * Site + (int)(hash % Site), pz = sz * Site + (int)((hash >> 8) % Site);
					if (Math.Abs(x - px) > reach || Math.Abs(z - pz) > reach)
						continue;
					var placements = index.Get(GetBiome(px, pz), layer);
					if (placements == null)
						continue;
					// Probabilities add up as percents: with 30 and 50, rolls 0 to 29 pick the
					// first, 30 to 79 the second, and 80 to 99 place nothing.
					int roll = (int)((hash >> 16) % 100), sum = 0;
					foreach (var placement in placements) {
						sum += placement.probability;
						if (roll >= sum)
							continue;
						var s = placement.structure;
						int ground = Mathf.FloorToInt(GetTerrainHeight(px, pz)) + 1;
						// The cell is taken relative to the structure's middle, with its bottom
						// row one above the ground at the site.
						if (s.TryGet(x - px + s.width / 2, y - ground, z - pz + s.depth / 2, out block))
							return true;
						// If the chosen structure has an empty cell here, this site adds nothing.
						break;
					}
				}
			}
			return false;
		}

		uint Hash(uint a, uint b, uint c)
		{
			uint h = salt ^ (a * 0x9E3779B1u) ^ (b * 0x85EBCA77u) ^ (c * 0xC2B2AE3Du);
			h ^= h >> 16;
			h *= 0x7FEB352Du;
			h ^= h >> 15;
			h *= 0x846CA68Bu;
			return h ^ (h >> 16);
		}

		static int FloorDiv(int cell)
		{
			return cell >= 0 ? cell / Site : (cell + 1) / Site - 1;
		}
	}
}
