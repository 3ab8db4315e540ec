/*
 * A bed's cell and name; both fields stay writable, so a bed can be renamed in place.
 */
using Blocksters.MathLib;

namespace Blocksters.Terrain
{
	public class Bed
	{
		public Vector3i coord;
		public string name;

		public Bed(Vector3i coord, string name)
		{
			this.coord = coord;
			this.name = name;
		}
	}
}
