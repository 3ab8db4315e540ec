namespace Blocksters.Terrain.chunk
{
	// Light levels 0..15: R, G, B from glowing blocks, S from the sky.
	public struct BlockLight
	{
		public byte R, G, B, S;

		public BlockLight(int r, int g, int b, int s)
		{
			R = (byte)r;
			G = (byte)g;
			B = (byte)b;
			S = (byte)s;
		}
	}
}
