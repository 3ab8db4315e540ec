/*
 * Registers every built-in block kind once, in a table by id and a map by name, as the static
 * fields are initialised. The static constructor then sets the extras that the shape does not
 * give. Lookups go through GetById for stored ids and through GetByName for text names.
 */
using System.Collections.Generic;

namespace Blocksters.Terrain.chunk
{
	public static class BlockTypes
	{
		/// <summary>
		/// One slot per possible byte id; ids that were never registered, such as 23, read back as
		/// null.
		/// </summary>
		static readonly BlockType[] byId = new BlockType[256];
		static readonly Dictionary<string, BlockType> byName = new Dictionary<string, BlockType>();

		/// <summary>
		/// These initialisers run in text order after byId and byName above, so moving the tables
		/// below them would make Add fail on null.
		/// </summary>
		public static readonly BlockType None = Add(0, "None", BlockType.Shape.Empty);
		public static readonly BlockType Stone = Add(1, "Stone", BlockType.Shape.Cube);
		public static readonly BlockType Dirt = Add(2, "Dirt", BlockType.Shape.Cube);
		public static readonly BlockType Grass = Add(3, "Grass", BlockType.Shape.Cube);
		public static readonly BlockType Sand = Add(4, "Sand", BlockType.Shape.Cube);
		public static readonly BlockType Water = Add(5, "Water", BlockType.Shape.Liquid);
		public static readonly BlockType Lava = Add(6, "Lava", BlockType.Shape.Liquid);
		public static readonly BlockType Swamp = Add(7, "Swamp", BlockType.Shape.Liquid);
		public static readonly BlockType Acid = Add(8, "Acid", BlockType.Shape.Liquid);
		public static readonly BlockType Glass = Add(9, "Glass", BlockType.Shape.Cube);
		public static readonly BlockType TNT = Add(10, "TNT", BlockType.Shape.Cube);
		public static readonly BlockType Bark = Add(11, "Bark", BlockType.Shape.Cube);
		public static readonly BlockType CocoBark = Add(12, "Coco Bark", BlockType.Shape.Cube);
		public static readonly BlockType CocoBean = Add(13, "Coco Bean", BlockType.Shape.Cube);
		public static readonly BlockType CocoLeaves = Add(14, "Coco Leaves", BlockType.Shape.Cube);
		public static readonly BlockType PineLeaves = Add(15, "Pine Leaves", BlockType.Shape.Cube);
		public static readonly BlockType PoplarLeaves = Add(16, "Poplar Leaves", BlockType.Shape.Cube);
		public static readonly BlockType PalmPlant = Add(17, "Palm Plant", BlockType.Shape.Cross);
		public static readonly BlockType PinePlant = Add(18, "Pine Plant", BlockType.Shape.Cross);
		public static readonly BlockType PoplarPlant = Add(19, "Poplar Plant", BlockType.Shape.Cross);
		public static readonly BlockType SprucePlant = Add(20, "Spruce Plant", BlockType.Shape.Cross);
		public static readonly BlockType Bed = Add(21, "Bed", BlockType.Shape.Flat);
		public static readonly BlockType AntiqueSpawner = Add(22, "Antique Spawner", BlockType.Shape.Cube);
		// Where no chunk is loaded; solid so nothing falls or builds into the unknown.
		public static readonly BlockType Unknown = Add(255, "Unknown", BlockType.Shape.Cube);

		/// <summary>
		/// Runs after all field initialisers, so every type it adjusts already exists.
		/// </summary>
		static BlockTypes()
		{
			Lava.light = new BlockLight(15, 6, 0, 0);
			AntiqueSpawner.spawner = true;
			// Unknown is a Cube and so counts as diggable by default; this turns it off.
			Unknown.diggable = false;
		}

		static BlockType Add(byte id, string name, BlockType.Shape shape)
		{
			var type = new BlockType(id, name, shape);
			// A repeated id or name overwrites the earlier entry without error.
			byId[id] = type;
			byName[name] = type;
			return type;
		}

		// None (air) for a name that is not a block, such as a tool's.
		public static BlockType GetByName(string name)
		{
			BlockType type;
			// Exact, case-sensitive match on the full name with spaces included, such as "Coco
			// Bark".
			return byName.TryGetValue(name, out type) ? type : None;
		}

		public static BlockType GetById(byte id)
		{
			return byId[id];
		}
	}
}
