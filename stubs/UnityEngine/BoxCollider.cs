// Stand-in for Unity's BoxCollider (engine, not rebuilt): a box of the given size around its transform, turned and scaled with it.
using System;

namespace UnityEngine
{
	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;

		// The world box around the turned and scaled box.
		public override Bounds bounds {
			get {
				Quaternion rot = transform.rotation;
				Vector3 half = Vector3.Scale(size, transform.lossyScale) * 0.5f;
				Vector3 ax = rot * new Vector3(half.x, 0f, 0f), ay = rot * new Vector3(0f, half.y, 0f), az = rot * new Vector3(0f, 0f, half.z);
				Vector3 extents = new Vector3(
					Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
					Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
					Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
				return new Bounds(transform.position, extents * 2f);
			}
		}
	}
}
