// Stand-in for Unity's MonoBehaviour (engine, not rebuilt): callbacks and messages found by name through reflection, and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Callbacks and messages are found by name through reflection over the script's own classes,
	/// skipping generic methods, and cached per type. Awake runs once on the first Activate;
	/// OnEnable and OnDisable need the script awake, not destroyed and active. An exception in a
	/// called method is logged and the call gives null; a returned enumerator runs as a coroutine.
	/// A message prefers a one-parameter method its value fits, else a parameterless one.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		static readonly Dictionary<Type, Dictionary<string, List<MethodInfo>>> methodCache = new Dictionary<Type, Dictionary<string, List<MethodInfo>>>();

		internal bool awake;
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Engine.StartCoroutine(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			MethodInfo m = FindMethod(methodName, 0);
			if (m == null) {
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return Engine.StartCoroutine(this, Invoke(m, null) as IEnumerator, methodName);
		}

		public void StopCoroutine(string methodName)
		{
			Engine.StopCoroutines(this, methodName, null);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			Engine.StopCoroutines(this, null, routine);
		}

		public void StopAllCoroutines()
		{
			Engine.StopCoroutines(this, null, null);
		}

		internal void Activate()
		{
			if (!awake) {
				awake = true;
				Call("Awake");
			}
			if (isEnabled && !destroyed && go.activeInHierarchy)
				Call("OnEnable");
		}

		internal override void EnabledChanged()
		{
			if (awake && !destroyed && go.activeInHierarchy)
				Call(isEnabled ? "OnEnable" : "OnDisable");
		}

		internal void CallStart()
		{
			started = true;
			IEnumerator routine = Call("Start") as IEnumerator;
			if (routine != null)
				StartCoroutine(routine);
		}

		internal object Call(string methodName)
		{
			MethodInfo m = FindMethod(methodName, 0);
			return m == null ? null : Invoke(m, null);
		}

		// A message reaches a method of that name taking the value, or taking nothing.
		internal bool Receive(string methodName, object value, bool hasValue)
		{
			List<MethodInfo> methods = Methods(methodName);
			if (methods == null)
				return false;
			MethodInfo pick = null;
			object[] args = null;
			foreach (MethodInfo m in methods) {
				ParameterInfo[] ps = m.GetParameters();
				if (hasValue && ps.Length == 1 && Fits(ps[0].ParameterType, value)) {
					pick = m;
					args = new object[] { value };
					break;
				}
				if (ps.Length == 0 && pick == null)
					pick = m;
			}
			if (pick == null)
				return false;
			IEnumerator routine = Invoke(pick, args) as IEnumerator;
			if (routine != null)
				StartCoroutine(routine);
			return true;
		}

		static bool Fits(Type type, object value)
		{
			if (value == null)
				return !type.IsValueType;
			return type.IsInstanceOfType(value);
		}

		object Invoke(MethodInfo m, object[] args)
		{
			try {
				return m.Invoke(this, args);
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		MethodInfo FindMethod(string methodName, int parameters)
		{
			List<MethodInfo> methods = Methods(methodName);
			if (methods != null)
				foreach (MethodInfo m in methods)
					if (m.GetParameters().Length == parameters)
						return m;
			return null;
		}

		// Methods of the script's own classes, most derived first, private ones of base classes included.
		List<MethodInfo> Methods(string methodName)
		{
			Dictionary<string, List<MethodInfo>> byName;
			lock (methodCache) {
				if (!methodCache.TryGetValue(GetType(), out byName)) {
					byName = new Dictionary<string, List<MethodInfo>>();
					for (Type t = GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
						foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
							if (m.ContainsGenericParameters)
								continue;
							List<MethodInfo> list;
							if (!byName.TryGetValue(m.Name, out list))
								byName[m.Name] = list = new List<MethodInfo>();
							list.Add(m);
						}
					methodCache[GetType()] = byName;
				}
			}
			List<MethodInfo> found;
			byName.TryGetValue(methodName, out found);
			return found;
		}
	}
}
