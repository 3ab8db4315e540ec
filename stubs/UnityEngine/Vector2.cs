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

		public override string ToString()
		{
			return string.Format("({0:F1}, {1:F1})", x, y);
		}
	}
}
