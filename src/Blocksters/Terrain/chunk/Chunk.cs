using System.Collections.Generic;
using Blocksters.MathLib;

namespace Blocksters.Terrain.chunk
{
	// A 16x16x16 cube of blocks; Origin is its lowest corner in world cells.
	public class Chunk
	{
		public const int Size = 16;

		public readonly Vector3i Origin;
		readonly byte[] ids = new byte[Size * Size * Size];
		readonly byte[] data = new byte[Size * Size * Size];
		readonly BlockLight[] light = new BlockLight[Size * Size * Size];

		public Chunk(Vector3i origin)
		{
			Origin = origin;
		}

		public static int Index(int lx, int ly, int lz)
		{
			return (ly * Size + lz) * Size + lx;
		}

		public Block this[int index]
		{
			get {
				var block = new Block(BlockTypes.GetById(ids[index]), data[index]);
				block.light = light[index];
				return block;
			}
			set {
				ids[index] = value.id;
				data[index] = value.data;
			}
		}

		// Sky light falls straight down from the top while the chunk above lets it through (an unloaded
		// chunk above counts as open sky); glowing blocks spread their light, one level less a cell,
		// through the cells that are not solid.
		public void Light(Chunk above)
		{
			var queue = new Queue<int>();
			for (int lz = 0; lz < Size; lz++) {
				for (int lx = 0; lx < Size; lx++) {
					bool open = above == null || above.light[Index(lx, 0, lz)].S == 15;
					for (int ly = Size - 1; ly >= 0; ly--) {
						int i = Index(lx, ly, lz);
						var type = BlockTypes.GetById(ids[i]);
						if (type.solid)
							open = false;
						var glow = type.light;
						light[i] = new BlockLight(glow.R, glow.G, glow.B, open ? 15 : 0);
						if (glow.R > 0 || glow.G > 0 || glow.B > 0)
							queue.Enqueue(i);
					}
				}
			}
			while (queue.Count > 0) {
				int i = queue.Dequeue();
				var l = light[i];
				int lx = i % Size, lz = i / Size % Size, ly = i / (Size * Size);
				foreach (var n in BlockFace.normal) {
					int nx = lx + n.X, ny = ly + n.Y, nz = lz + n.Z;
					if (nx < 0 || ny < 0 || nz < 0 || nx >= Size || ny >= Size || nz >= Size)
						continue;
					int j = Index(nx, ny, nz);
					if (BlockTypes.GetById(ids[j]).solid)
						continue;
					var m = light[j];
					var spread = new BlockLight(System.Math.Max(m.R, l.R - 1), System.Math.Max(m.G, l.G - 1), System.Math.Max(m.B, l.B - 1), m.S);
					if (spread.R != m.R || spread.G != m.G || spread.B != m.B) {
						light[j] = spread;
						queue.Enqueue(j);
					}
				}
			}
		}
	}
}
