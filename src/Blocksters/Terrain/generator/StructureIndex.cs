using System.Collections.Generic;

namespace Blocksters.Terrain.generator
{
	// The structures that may stand in each biome, by layer. Each layer has its own grid of sites; a
	// structure's probability is the percent of its biome's sites in that layer that get it.
	public class StructureIndex
	{
		public class Placement
		{
			public byte probability;
			public CompressedStructure structure;
		}

		public const int Layers = 4;

		readonly Dictionary<int, List<Placement>> placements = new Dictionary<int, List<Placement>>();
		public int maxSize;

		public void Add(Biome biome, byte layer, byte probability, CompressedStructure structure)
		{
			List<Placement> list;
			if (!placements.TryGetValue(Key(biome, layer), out list))
				placements[Key(biome, layer)] = list = new List<Placement>();
			list.Add(new Placement { probability = probability, structure = structure });
			maxSize = System.Math.Max(maxSize, System.Math.Max(structure.width, structure.depth));
		}

		public List<Placement> Get(Biome biome, int layer)
		{
			List<Placement> list;
			placements.TryGetValue(Key(biome, layer), out list);
			return list;
		}

		static int Key(Biome biome, int layer)
		{
			return (int)biome * Layers + layer;
		}
	}
}
