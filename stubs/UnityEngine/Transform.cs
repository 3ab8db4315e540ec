// Stand-in for Unity's Transform (engine, not rebuilt): local pose composed with the parent chain into the world pose.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Keeps a local position, rotation and scale with a parent link, and composes world values up
	/// the chain on each read. Unlike Unity, lossyScale, TransformPoint and InverseTransformPoint
	/// are internal here. Scale is also applied per axis before rotation, so under a rotated parent
	/// with uneven scale the world values differ from Unity's matrix-based ones.
	/// </summary>
	public class Transform : Component, IEnumerable
	{
		Vector3 m_LocalPosition;
		Quaternion m_LocalRotation = Quaternion.identity;
		Vector3 m_LocalScale = Vector3.one;
		Transform m_Parent;
		internal List<Transform> children = new List<Transform>();

		public Vector3 localPosition {
			get { return m_LocalPosition; }
			set { m_LocalPosition = value; }
		}

		public Quaternion localRotation {
			get { return m_LocalRotation; }
			set { m_LocalRotation = value; }
		}

		public Vector3 localScale {
			get { return m_LocalScale; }
			set { m_LocalScale = value; }
		}

		internal Vector3 lossyScale {
			get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
		}

		public Vector3 position {
			get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation {
			get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}

		public Vector3 eulerAngles {
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 forward {
			get { return rotation * Vector3.forward; }
		}

		internal Vector3 TransformPoint(Vector3 point)
		{
			return position + rotation * Vector3.Scale(lossyScale, point);
		}

		internal Vector3 InverseTransformPoint(Vector3 point)
		{
			return Divide(Quaternion.Inverse(rotation) * (point - position), lossyScale);
		}

		static Vector3 Divide(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
		}

		// Setting the parent keeps the world pose and fires OnEnable/OnDisable when the object's activity changes with it.
		public Transform parent {
			get { return m_Parent; }
			set {
				if (ReferenceEquals(value, m_Parent))
					return;
				for (Transform t = value; t != null; t = t.m_Parent)
					if (ReferenceEquals(t, this))
						return;
				Vector3 pos = position;
				Quaternion rot = rotation;
				Vector3 scale = lossyScale;
				List<GameObject> wasActive = gameObject.ActiveTree();
				if (m_Parent != null)
					m_Parent.children.Remove(this);
				m_Parent = value;
				if (value != null)
					value.children.Add(this);
				position = pos;
				rotation = rot;
				m_LocalScale = value == null ? scale : Divide(scale, value.lossyScale);
				if (wasActive.Count > 0 && !gameObject.activeInHierarchy)
					foreach (GameObject go in wasActive)
						go.Deactivated();
				else if (wasActive.Count == 0 && gameObject.activeInHierarchy)
					gameObject.Activate();
			}
		}

		internal void Adopt(Transform child)
		{
			child.m_Parent = this;
			children.Add(child);
		}

		internal void Detach()
		{
			if (m_Parent != null)
				m_Parent.children.Remove(this);
			m_Parent = null;
		}

		public int childCount {
			get { return children.Count; }
		}

		public Transform GetChild(int index)
		{
			return children[index];
		}

		public void Translate(Vector3 translation)
		{
			position += rotation * translation;
		}

		public void Translate(Vector3 translation, Transform relativeTo)
		{
			position += relativeTo == null ? translation : relativeTo.rotation * translation;
		}

		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			m_LocalRotation = m_LocalRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
		}

		public void LookAt(Transform target)
		{
			Vector3 direction = target.position - position;
			if (direction.sqrMagnitude > 0f)
				rotation = Quaternion.LookRotation(direction, Vector3.up);
		}

		public IEnumerator GetEnumerator()
		{
			return children.ToArray().GetEnumerator();
		}
	}
}
