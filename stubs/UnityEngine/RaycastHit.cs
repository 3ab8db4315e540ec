// Stand-in for Unity's RaycastHit (engine, not rebuilt): what Physics.Raycast fills in.
namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
	}
}
