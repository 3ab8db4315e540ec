// Stand-in for Unity's Component (engine, not rebuilt): a part of a GameObject, with the lookups and shortcuts the game calls on it.
namespace UnityEngine
{
	/// <summary>
	/// Forwards every lookup, message and shortcut to the owning GameObject, so each needs go set
	/// by GameObject.Attach; without a GameObject, only name still works. SendMessageUpwards has
	/// only the three-argument form here.
	/// </summary>
	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject { get { return go; } }

		public Transform transform { get { return go.transform; } }

		public override string name {
			get { return go != null ? go.name : base.name; }
			set {
				if (go != null)
					go.name = value;
				else
					base.name = value;
			}
		}

		public string tag {
			get { return go.tag; }
			set { go.tag = value; }
		}

		public T GetComponent<T>() where T : Component
		{
			return go.GetComponent<T>();
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			return go.GetComponentInChildren<T>();
		}

		public void SendMessage(string methodName)
		{
			go.SendMessage(methodName);
		}

		public void SendMessage(string methodName, object value)
		{
			go.SendMessage(methodName, value);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			go.SendMessage(methodName, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			go.SendMessage(methodName, value, options);
		}

		public void BroadcastMessage(string methodName)
		{
			go.BroadcastMessage(methodName);
		}

		public void BroadcastMessage(string methodName, object value)
		{
			go.BroadcastMessage(methodName, value);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			go.BroadcastMessage(methodName, options);
		}

		public void BroadcastMessage(string methodName, object value, SendMessageOptions options)
		{
			go.BroadcastMessage(methodName, value, options);
		}

		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			go.SendMessageUpwards(methodName, value, options);
		}

		public AudioSource audio { get { return go.GetComponent<AudioSource>(); } }

		public Renderer renderer { get { return go.GetComponent<Renderer>(); } }

		public Collider collider { get { return go.GetComponent<Collider>(); } }

		public GUITexture guiTexture { get { return go.GetComponent<GUITexture>(); } }
	}
}
