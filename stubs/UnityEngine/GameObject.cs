// Stand-in for Unity's GameObject (engine, not rebuilt): components, activation, tags and messages, kept in the Engine's scene.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Keeps its components in attach order and registers itself in the Engine's scene on
	/// construction. Activation walks the active subtree to run Awake and OnEnable; deactivation
	/// runs OnDisable and stops coroutines. Lookups return the first match in attach or scene
	/// order. Unlike Unity, Find matches only a whole name, never a path, and FindGameObjectWithTag
	/// returns null for an undefined tag where Unity throws. A message reaches MonoBehaviours only
	/// on objects active in the hierarchy; with RequireReceiver and no receiver, it logs an error.
	/// </summary>
	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool isActive = true;
		Transform m_Transform;

		public string tag = "Untagged";
		public int layer;

		public GameObject(string name)
		{
			this.name = name;
			m_Transform = new Transform();
			Attach(m_Transform);
			Engine.Register(this);
		}

		internal void Attach(Component c)
		{
			c.go = this;
			components.Add(c);
			if (c is Transform)
				m_Transform = (Transform)c;
		}

		public Transform transform { get { return m_Transform; } }

		public bool activeSelf { get { return isActive; } }

		public bool activeInHierarchy {
			get { return isActive && !destroyed && (m_Transform.parent == null || m_Transform.parent.gameObject.activeInHierarchy); }
		}

		public bool active { set { SetActive(value); } }

		public void SetActive(bool value)
		{
			if (value == isActive)
				return;
			if (value) {
				isActive = true;
				if (activeInHierarchy)
					Activate();
			} else {
				List<GameObject> wasActive = ActiveTree();
				isActive = false;
				foreach (GameObject go in wasActive)
					go.Deactivated();
			}
		}

		public void SetActiveRecursively(bool value)
		{
			SetActive(value);
			foreach (Transform child in m_Transform.children.ToArray())
				child.gameObject.SetActiveRecursively(value);
		}

		internal List<GameObject> ActiveTree()
		{
			List<GameObject> list = new List<GameObject>();
			if (activeInHierarchy)
				CollectActive(list);
			return list;
		}

		void CollectActive(List<GameObject> list)
		{
			list.Add(this);
			foreach (Transform child in m_Transform.children)
				if (child.gameObject.isActive)
					child.gameObject.CollectActive(list);
		}

		// Awake and OnEnable for every behaviour of this object and its active children, once the object is active in the scene.
		internal void Activate()
		{
			foreach (GameObject go in ActiveTree())
				foreach (Component c in go.components.ToArray()) {
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && !mb.destroyed && go.activeInHierarchy)
						mb.Activate();
				}
		}

		internal void Deactivated()
		{
			foreach (Component c in components.ToArray()) {
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.destroyed)
					continue;
				Engine.StopCoroutines(mb, null, null);
				if (mb.awake && mb.isEnabled)
					mb.Call("OnDisable");
			}
		}

		public T GetComponent<T>() where T : Component
		{
			foreach (Component c in components)
				if (c is T)
					return (T)c;
			return null;
		}

		internal Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c))
					return c;
			return null;
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			if (!activeInHierarchy)
				return null;
			T found = GetComponent<T>();
			if (found != null)
				return found;
			foreach (Transform child in m_Transform.children) {
				found = child.gameObject.GetComponentInChildren<T>();
				if (found != null)
					return found;
			}
			return null;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		internal Component AddComponent(Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (req.m_Type0 != null && GetComponent(req.m_Type0) == null)
					AddComponent(req.m_Type0);
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && activeInHierarchy)
				mb.Activate();
			return c;
		}

		public AudioSource audio { get { return GetComponent<AudioSource>(); } }

		public Collider collider { get { return GetComponent<Collider>(); } }

		public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }

		public bool CompareTag(string tag)
		{
			return this.tag == tag;
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject go in Engine.SceneObjects())
				if (go.name == name && go.activeInHierarchy)
					return go;
			return null;
		}

		public static GameObject FindWithTag(string tag)
		{
			return FindGameObjectWithTag(tag);
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in Engine.SceneObjects())
				if (go.tag == tag && go.activeInHierarchy)
					return go;
			return null;
		}

		public void SendMessage(string methodName)
		{
			Send(methodName, null, false, SendMessageOptions.RequireReceiver, 0);
		}

		public void SendMessage(string methodName, object value)
		{
			Send(methodName, value, true, SendMessageOptions.RequireReceiver, 0);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			Send(methodName, null, false, options, 0);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			Send(methodName, value, true, options, 0);
		}

		public void BroadcastMessage(string methodName)
		{
			Send(methodName, null, false, SendMessageOptions.RequireReceiver, 1);
		}

		public void BroadcastMessage(string methodName, object value)
		{
			Send(methodName, value, true, SendMessageOptions.RequireReceiver, 1);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			Send(methodName, null, false, options, 1);
		}

		public void BroadcastMessage(string methodName, object value, SendMessageOptions options)
		{
			Send(methodName, value, true, options, 1);
		}

		internal void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			Send(methodName, value, true, options, -1);
		}

		// direction 0: this object; 1: this object and its children; -1: this object and its parents.
		void Send(string methodName, object value, bool hasValue, SendMessageOptions options, int direction)
		{
			List<GameObject> targets = new List<GameObject>();
			if (direction > 0)
				targets = ActiveTree();
			else
				for (Transform t = m_Transform; t != null; t = direction < 0 ? t.parent : null)
					targets.Add(t.gameObject);
			bool received = false;
			foreach (GameObject go in targets) {
				if (!go.activeInHierarchy)
					continue;
				foreach (Component c in go.components.ToArray()) {
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && !mb.destroyed && mb.Receive(methodName, value, hasValue))
						received = true;
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
	}
}
