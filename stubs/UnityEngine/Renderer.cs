// Stand-in for Unity's Renderer (engine, not rebuilt): draws nothing; keeps enabled and its materials.
namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] m_Materials = new Material[0];
		bool m_Instanced;

		public bool enabled = true;

		// As in Unity, reading material gives this renderer its own copy of the shared one.
		public Material material
		{
			get
			{
				if (m_Materials.Length == 0)
					return null;
				if (!m_Instanced && m_Materials[0] != null) {
					m_Materials[0] = new Material(m_Materials[0]);
					m_Instanced = true;
				}
				return m_Materials[0];
			}
			set
			{
				m_Materials = new Material[] { value };
				m_Instanced = false;
			}
		}

		public Material[] materials
		{
			get { return m_Materials; }
			set
			{
				m_Materials = value;
				m_Instanced = false;
			}
		}
	}
}
