/*
 * An immutable integer cell coordinate with addition, subtraction and value equality, usable as a
 * key for cells and chunks.
 */
using UnityEngine;

namespace Blocksters.MathLib
{
	public struct Vector3i
	{
		public readonly int X, Y, Z;

		public Vector3i(int x, int y, int z)
		{
			X = x;
			Y = y;
			Z = z;
		}

		public static Vector3i operator +(Vector3i a, Vector3i b)
		{
			return new Vector3i(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
		}

		public static Vector3i operator -(Vector3i a, Vector3i b)
		{
			return new Vector3i(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
		}

		public int LengthSquared()
		{
			return X * X + Y * Y + Z * Z;
		}

		/// <summary>
		/// Rounds down, not toward zero: (-0.5, 1.5, 2) gives (-1, 1, 2).
		/// </summary>
		public static Vector3i Floor(Vector3 v)
		{
			return new Vector3i(Mathf.FloorToInt(v.x), Mathf.FloorToInt(v.y), Mathf.FloorToInt(v.z));
		}

		public override bool Equals(object obj)
		{
			if (!(obj is Vector3i))
				return false;
			var v = (Vector3i)obj;
			return X == v.X && Y == v.Y && Z == v.Z;
		}

		public override int GetHashCode()
		{
			// Each coordinate is scaled by its own constant and the three are XORed; overflow
			// wraps in the default unchecked context.
			return (X * 73856093) ^ (Y * 19349663) ^ (Z * 83492791);
		}

		public override string ToString()
		{
			return "(" + X + ", " + Y + ", " + Z + ")";
		}
	}
}
