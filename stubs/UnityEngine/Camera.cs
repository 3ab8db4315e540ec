// Stand-in for Unity's Camera (engine, not rebuilt): renders nothing; keeps its settings and finds the main camera by tag.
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
	}
}
