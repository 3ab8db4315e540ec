namespace Blocksters.Terrain.RayTracer
{
	// A cell on a ray, and the face (index in BlockFace.normal) the ray entered it by.
	public struct Hit
	{
		public int x, y, z, face;

		public Hit(int x, int y, int z, int face)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.face = face;
		}
	}
}
