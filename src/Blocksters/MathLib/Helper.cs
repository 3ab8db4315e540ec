using UnityEngine;

namespace Blocksters.MathLib
{
	public static class Helper
	{
		// True when the box overlaps the unit cell of the voxel (touching faces do not count);
		// overlap is then the centre of the shared region.
		public static bool IntersectVoxel(this Bounds bounds, Vector3i voxel, out Vector3 overlap)
		{
			Vector3 min = bounds.min, max = bounds.max;
			float x0 = Mathf.Max(min.x, voxel.X), x1 = Mathf.Min(max.x, voxel.X + 1);
			float y0 = Mathf.Max(min.y, voxel.Y), y1 = Mathf.Min(max.y, voxel.Y + 1);
			float z0 = Mathf.Max(min.z, voxel.Z), z1 = Mathf.Min(max.z, voxel.Z + 1);
			overlap = new Vector3((x0 + x1) * 0.5f, (y0 + y1) * 0.5f, (z0 + z1) * 0.5f);
			return x0 < x1 && y0 < y1 && z0 < z1;
		}
	}
}
