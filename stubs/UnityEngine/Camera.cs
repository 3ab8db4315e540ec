// Stand-in for Unity's Camera (engine, not rebuilt): renders nothing; keeps its settings, finds the main camera by tag and casts rays
// through screen points.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float orthographicSize = 5f;

		public static Camera main {
			get {
				foreach (GameObject go in Engine.SceneObjects())
					if (go.tag == "MainCamera" && go.activeInHierarchy) {
						Camera cam = go.GetComponent<Camera>();
						if (cam != null && cam.enabled)
							return cam;
					}
				return null;
			}
		}

		public static Camera mainCamera { get { return main; } }

		// The ray from the camera through a screen point (pixels from the bottom left) of a perspective view over the whole screen.
		public Ray ScreenPointToRay(Vector3 position)
		{
			float up = (float)System.Math.Tan(fieldOfView * System.Math.PI / 360.0);
			float right = up * Screen.width / Screen.height;
			Vector3 dir = new Vector3((2 * position.x / Screen.width - 1) * right, (2 * position.y / Screen.height - 1) * up, 1);
			return new Ray(transform.position, transform.rotation * dir);
		}
	}
}
