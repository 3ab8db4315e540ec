// The host's part of the engine stand-in (no Unity type): the scene, the frame loop and what a host would feed in; only the example and tests call it.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Runs the scene by hand. Each RunFrame advances the frame count and scaled time and feeds
	/// Input. It then calls Start on behaviours that are awake but not started, followed by
	/// FixedUpdate, Update, coroutines, LateUpdate, end-of-frame coroutines and due destroys, in
	/// that order. Unlike Unity, FixedUpdate runs exactly once per frame, whatever the delta time.
	/// Reset destroys root objects and resets the scene, the queues and the shared state of Time,
	/// Input, Screen, Application and PlayerPrefs. RegisterAsset turns a GameObject tree into a
	/// prefab by dropping it from the scene list.
	/// </summary>
	public static class Engine
	{
		static readonly List<GameObject> scene = new List<GameObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, double>> pendingDestroy = new List<KeyValuePair<Object, double>>();
		internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
		internal static readonly Dictionary<string, string> webAnswers = new Dictionary<string, string>();
		internal static int frame;
		internal static double time;
		internal static bool inFrame;
		internal static bool pastEndOfFrame;

		public static readonly List<string> OpenedUrls = new List<string>();
		public static readonly List<string> Log = new List<string>();

		public static void Reset()
		{
			for (int i = 0; i < 10 && scene.Count > 0; i++)
				foreach (GameObject go in scene.ToArray())
					if (!go.destroyed && go.transform.parent == null)
						DestroyNow(go);
			scene.Clear();
			coroutines.Clear();
			pendingDestroy.Clear();
			frame = 0;
			time = 0;
			inFrame = false;
			Time.m_DeltaTime = 0f;
			Time.m_TimeScale = 1f;
			Input.Reset();
			Screen.m_Width = 1024;
			Screen.m_Height = 768;
			Screen.m_FullScreen = false;
			Application.m_Platform = RuntimePlatform.WindowsPlayer;
			Application.m_LoadedLevelName = "";
			assets.Clear();
			webAnswers.Clear();
			PlayerPrefs.Clear();
			OpenedUrls.Clear();
			Log.Clear();
		}

		public static void RunFrames(int count, float deltaTime = 0.02f)
		{
			for (int i = 0; i < count; i++)
				RunFrame(deltaTime);
		}

		public static void RunFrame(float deltaTime = 0.02f)
		{
			frame++;
			inFrame = true;
			pastEndOfFrame = false;
			Time.m_DeltaTime = deltaTime * Time.m_TimeScale;
			time += Time.m_DeltaTime;
			Input.NextFrame();
			foreach (MonoBehaviour mb in Behaviours())
				if (!mb.started && mb.awake && Live(mb))
					mb.CallStart();
			CallAll("FixedUpdate");
			CallAll("Update");
			StepCoroutines(false);
			CallAll("LateUpdate");
			pastEndOfFrame = true;
			StepCoroutines(true);
			foreach (KeyValuePair<Object, double> pending in pendingDestroy.ToArray())
				if (time + 1e-5 >= pending.Value) {
					pendingDestroy.Remove(pending);
					DestroyNow(pending.Key);
				}
			inFrame = false;
		}

		public static void PressButton(string name)
		{
			Input.pressed.Add(name);
		}

		public static void ReleaseButton(string name)
		{
			Input.released.Add(name);
		}

		public static void SetPlatform(RuntimePlatform platform)
		{
			Application.m_Platform = platform;
		}

		// A GameObject registered here is a prefab: it leaves the scene (no frames, no Find), and Instantiate copies it in.
		public static void RegisterAsset(string resourcesPath, Object asset)
		{
			assets[resourcesPath] = asset;
			if (asset is GameObject) {
				List<GameObject> tree = new List<GameObject>();
				Collect((GameObject)asset, tree);
				foreach (GameObject go in tree)
					scene.Remove(go);
			}
		}

		public static void AnswerWebRequest(string url, string text)
		{
			webAnswers[url] = text;
		}

		internal static void Register(GameObject go)
		{
			scene.Add(go);
		}

		internal static List<GameObject> SceneObjects()
		{
			return scene;
		}

		static bool Live(MonoBehaviour mb)
		{
			return !mb.destroyed && mb.isEnabled && mb.gameObject.activeInHierarchy;
		}

		static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in scene.ToArray())
				foreach (Component c in go.components)
					if (c is MonoBehaviour)
						list.Add((MonoBehaviour)c);
			return list;
		}

		static void CallAll(string methodName)
		{
			foreach (MonoBehaviour mb in Behaviours())
				if (mb.started && Live(mb))
					mb.Call(methodName);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null)
				return null;
			if (!owner.gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(owner, routine, methodName);
			coroutines.Add(c);
			c.Step();
			return c;
		}

		// Stops the owner's coroutines started under that name, or with that very enumerator, or all of them when both are null.
		internal static void StopCoroutines(MonoBehaviour owner, string methodName, IEnumerator routine)
		{
			foreach (Coroutine c in coroutines)
				if (ReferenceEquals(c.owner, owner)
				    && ((methodName == null && routine == null) || (methodName != null && c.methodName == methodName) || (routine != null && ReferenceEquals(c.routine, routine))))
					c.done = true;
		}

		static void StepCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in coroutines.ToArray())
				if (c.Ready(endOfFrame))
					c.Step();
			coroutines.RemoveAll(delegate(Coroutine c) { return c.done; });
		}

		internal static void QueueDestroy(Object obj, double at)
		{
			pendingDestroy.Add(new KeyValuePair<Object, double>(obj, at));
		}

		// OnDisable and OnDestroy as Unity calls them, then the object is gone and equals null.
		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed)
				return;
			GameObject g = obj as GameObject;
			Component comp = obj as Component;
			if (g != null) {
				List<GameObject> tree = new List<GameObject>();
				Collect(g, tree);
				foreach (GameObject go in g.ActiveTree())
					go.Deactivated();
				foreach (GameObject go in tree)
					foreach (Component c in go.components.ToArray()) {
						MonoBehaviour mb = c as MonoBehaviour;
						if (mb != null && mb.awake && !mb.destroyed)
							mb.Call("OnDestroy");
					}
				g.transform.Detach();
				foreach (GameObject go in tree) {
					foreach (Component c in go.components)
						c.destroyed = true;
					go.destroyed = true;
					scene.Remove(go);
				}
			} else if (comp is Transform) {
				Debug.LogError("Can't destroy the Transform of '" + comp.name + "'; destroy the game object instead.");
			} else if (comp != null) {
				MonoBehaviour mb = comp as MonoBehaviour;
				if (mb != null) {
					StopCoroutines(mb, null, null);
					if (mb.awake && mb.isEnabled && mb.gameObject.activeInHierarchy)
						mb.Call("OnDisable");
					if (mb.awake)
						mb.Call("OnDestroy");
				}
				comp.gameObject.components.Remove(comp);
				comp.destroyed = true;
			} else {
				obj.destroyed = true;
			}
		}

		static void Collect(GameObject go, List<GameObject> tree)
		{
			tree.Add(go);
			foreach (Transform child in go.transform.children)
				Collect(child.gameObject, tree);
		}
	}
}
