using System;

namespace UnityEngine.AnimBehaviours
{
	// Loads a model from Resources when the object first starts and keeps it as a child, then tells
	// its listeners (the sword hooks its weapon this way).
	public class AutoLoadResource : MonoBehaviour
	{
		public event Action OnResourceLoaded;
		public string path;
		[NonSerialized]
		public GameObject child;

		private void Start()
		{
			child = (GameObject)Instantiate(Resources.Load(path), transform.position, transform.rotation);
			child.transform.parent = transform;
			if (OnResourceLoaded != null)
				OnResourceLoaded();
		}
	}
}
