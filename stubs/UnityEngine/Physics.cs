// Stand-in for Unity's Physics (engine, not rebuilt): ray and sphere queries against the boxes of enabled colliders on active objects.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Each enabled collider on an active object is tested by its axis-aligned bounds, not by its
	/// own shape as in Unity; Raycast keeps the nearest entry within the distance, a later collider
	/// winning ties, and OverlapSphere ignores layers.
	/// </summary>
	public static class Physics
	{
		static List<Collider> Colliders()
		{
			List<Collider> list = new List<Collider>();
			foreach (GameObject go in Engine.SceneObjects())
				if (go.activeInHierarchy)
					foreach (Component c in go.components)
						if (c is Collider && ((Collider)c).enabled)
							list.Add((Collider)c);
			return list;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			float nearest = distance;
			bool hit = false;
			foreach (Collider c in Colliders()) {
				if ((layerMask & (1 << c.gameObject.layer)) == 0)
					continue;
				float t;
				if (Enter(ray, c.bounds, out t) && t <= nearest) {
					nearest = t;
					hit = true;
					hitInfo.collider = c;
					hitInfo.distance = t;
					hitInfo.point = ray.origin + ray.direction * t;
				}
			}
			return hit;
		}

		// Where the ray enters the box; a ray starting inside a box does not hit it.
		static bool Enter(Ray ray, Bounds b, out float enter)
		{
			float tmin = 0f, tmax = float.MaxValue;
			Vector3 o = ray.origin, d = ray.direction, min = b.min, max = b.max;
			float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, mins = { min.x, min.y, min.z }, maxs = { max.x, max.y, max.z };
			enter = 0f;
			for (int i = 0; i < 3; i++) {
				if (ds[i] == 0f) {
					if (os[i] < mins[i] || os[i] > maxs[i])
						return false;
					continue;
				}
				float t1 = (mins[i] - os[i]) / ds[i], t2 = (maxs[i] - os[i]) / ds[i];
				if (t1 > t2) {
					float s = t1;
					t1 = t2;
					t2 = s;
				}
				tmin = Mathf.Max(tmin, t1);
				tmax = Mathf.Min(tmax, t2);
				if (tmin > tmax)
					return false;
			}
			if (b.Contains(o))
				return false;
			enter = tmin;
			return true;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius)
		{
			List<Collider> found = new List<Collider>();
			foreach (Collider c in Colliders())
				if ((c.ClosestPointOnBounds(position) - position).sqrMagnitude <= radius * radius)
					found.Add(c);
			return found.ToArray();
		}
	}
}
