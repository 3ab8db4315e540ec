namespace Blocksters.Terrain.renderer
{
	// One visible block face: the block's id and data, and the face's index in BlockFace.normal.
	public struct SurfaceProperties
	{
		public byte id;
		public byte data;
		public byte face;
	}
}
