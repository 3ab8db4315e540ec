/*
 * Builds a StructureIndex from inspector-set specs. For each biome, every placement's TextAsset is
 * parsed into a CompressedStructure through a cache local to one build. Each placement is then
 * added with its layer and probability. The index is built lazily on the first read of the index
 * property and kept afterwards.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using Blocksters.Terrain.chunk;
using Blocksters.Terrain;
using Blocksters.Terrain.generator;

public class StructureLoader : MonoBehaviour
{
	[System.Serializable]
	public class StructurePlacement
	{
		public TextAsset structure;
		[Popup(0,1,2,3)]
		public byte layer;
		public byte Probability;
	}

	[System.Serializable]
	public class StructureSpec
	{
		public Biome biome;
		public StructurePlacement[] Placement;
	}

	public StructureSpec[] Structures;
	StructureIndex _index;

	CompressedStructure Load(Dictionary<TextAsset, CompressedStructure> loadedStructures, TextAsset asset)
	{
		CompressedStructure result;

		// An asset listed under several placements or biomes is parsed only once per build.
		if (loadedStructures.TryGetValue(asset, out result))
			return result;

		// Parses the asset's raw bytes; the reader and stream are disposed once the constructor
		// has read them.
		using (var stream = new MemoryStream (asset.bytes)) {
			using (var reader = new BinaryReader (stream)) {
				result = new CompressedStructure (reader);
				loadedStructures.Add (asset, result);
				return result;
			}
		}
	}

	StructureIndex LoadStructures()
	{
		var index = new StructureIndex();
		var loadedStructures = new Dictionary<TextAsset, CompressedStructure>();

		foreach (var structure in Structures) {
			var biome = structure.biome;

			foreach (var placement in structure.Placement) {
				var cstruct = Load(loadedStructures, placement.structure);
				
				index.Add(biome, placement.layer, placement.Probability, cstruct);
			}
		}
		return index;
	}
	
	public StructureIndex index 
	{
		get {
			if (_index == null) {
				_index = LoadStructures();
			}
			return _index;
		}
	}
}
