using System.IO;
using Blocksters.Terrain.chunk;

namespace Blocksters.Terrain.generator
{
	// A structure asset: width, height and depth (a byte each), then runs of (count, block id, data)
	// bytes over the cells, x fastest, then z, then y. Cells of id 0 leave the terrain as it is.
	public class CompressedStructure
	{
		public readonly int width, height, depth;
		readonly byte[] ids, data;

		public CompressedStructure(BinaryReader reader)
		{
			width = reader.ReadByte();
			height = reader.ReadByte();
			depth = reader.ReadByte();
			ids = new byte[width * height * depth];
			data = new byte[ids.Length];
			for (int i = 0; i < ids.Length;) {
				int count = reader.ReadByte();
				byte id = reader.ReadByte(), value = reader.ReadByte();
				for (; count > 0 && i < ids.Length; count--, i++) {
					ids[i] = id;
					data[i] = value;
				}
			}
		}

		// False outside the structure and in its empty cells.
		public bool TryGet(int x, int y, int z, out Block block)
		{
			block = new Block(BlockTypes.None);
			if (x < 0 || y < 0 || z < 0 || x >= width || y >= height || z >= depth)
				return false;
			int i = (y * depth + z) * width + x;
			if (ids[i] == 0)
				return false;
			block = new Block(BlockTypes.GetById(ids[i]), data[i]);
			return true;
		}
	}
}
