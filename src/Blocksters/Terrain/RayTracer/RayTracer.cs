using System.Collections.Generic;
using UnityEngine;

namespace Blocksters.Terrain.RayTracer
{
	public static class RayTracer
	{
		// Every cell the ray crosses, in order, from the origin's cell on and without end (callers
		// stop by distance); a zero direction gives the origin's cell only.
		public static IEnumerable<Hit> trace(Vector3 origin, Vector3 dir)
		{
			int x = Mathf.FloorToInt(origin.x), y = Mathf.FloorToInt(origin.y), z = Mathf.FloorToInt(origin.z);
			float ax = System.Math.Abs(dir.x), ay = System.Math.Abs(dir.y), az = System.Math.Abs(dir.z);
			// The origin's cell counts as entered through the face the ray points away from.
			int face = ax >= ay && ax >= az ? (dir.x > 0 ? 0 : 1) : ay >= az ? (dir.y > 0 ? 2 : 3) : (dir.z > 0 ? 4 : 5);
			yield return new Hit(x, y, z, face);
			if (ax == 0 && ay == 0 && az == 0)
				yield break;
			int sx = dir.x > 0 ? 1 : -1, sy = dir.y > 0 ? 1 : -1, sz = dir.z > 0 ? 1 : -1;
			float dx = 1f / ax, dy = 1f / ay, dz = 1f / az;
			float tx = ax == 0 ? float.PositiveInfinity : (sx > 0 ? x + 1 - origin.x : origin.x - x) * dx;
			float ty = ay == 0 ? float.PositiveInfinity : (sy > 0 ? y + 1 - origin.y : origin.y - y) * dy;
			float tz = az == 0 ? float.PositiveInfinity : (sz > 0 ? z + 1 - origin.z : origin.z - z) * dz;
			while (true) {
				if (tx <= ty && tx <= tz) {
					x += sx;
					tx += dx;
					face = sx > 0 ? 0 : 1;
				} else if (ty <= tz) {
					y += sy;
					ty += dy;
					face = sy > 0 ? 2 : 3;
				} else {
					z += sz;
					tz += dz;
					face = sz > 0 ? 4 : 5;
				}
				yield return new Hit(x, y, z, face);
			}
		}
	}
}
