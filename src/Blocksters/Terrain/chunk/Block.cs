namespace Blocksters.Terrain.chunk
{
	public struct Block
	{
		public BlockType type;
		public byte data;
		public BlockLight light;

		public Block(BlockType type) : this(type, 0)
		{
		}

		public Block(BlockType type, byte data)
		{
			this.type = type;
			this.data = data;
			light = new BlockLight();
		}

		public byte id
		{
			get { return type.id; }
		}

		// A default Block (no type yet) counts as not solid.
		public bool IsSolid
		{
			get { return type != null && type.solid; }
		}
	}
}
