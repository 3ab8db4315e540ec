// Stand-in for Unity's Vector2 (engine, not rebuilt): a mutable struct.
namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public float SqrMagnitude()
		{
			return x * x + y * y;
		}
	}
}
