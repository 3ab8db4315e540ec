using Blocksters.MathLib;

namespace Blocksters.Terrain.chunk
{
	public static class BlockFace
	{
		// Outward normals of a cell's faces: -x, +x, -y, +y, -z, +z.
		public static readonly Vector3i[] normal = {
			new Vector3i(-1, 0, 0), new Vector3i(1, 0, 0),
			new Vector3i(0, -1, 0), new Vector3i(0, 1, 0),
			new Vector3i(0, 0, -1), new Vector3i(0, 0, 1)
		};
	}
}
