/*
 * A block kind whose shape fixes solid (Cube, Flat), scoopable (Liquid) and the default diggable
 * (neither Empty nor Liquid); diggable, spawner and light stay writable for later adjustment.
 */
namespace Blocksters.Terrain.chunk
{
	public class BlockType
	{
		public enum Shape { Empty, Cube, Flat, Cross, Liquid }

		public readonly byte id;
		public readonly string name;
		public readonly Shape shape;
		public readonly bool solid;
		public bool diggable;
		public readonly bool scoopable;
		public bool spawner;
		public BlockLight light;

		public BlockType(byte id, string name, Shape shape)
		{
			this.id = id;
			this.name = name;
			this.shape = shape;
			solid = shape == Shape.Cube || shape == Shape.Flat;
			diggable = shape != Shape.Empty && shape != Shape.Liquid;
			scoopable = shape == Shape.Liquid;
		}
	}
}
