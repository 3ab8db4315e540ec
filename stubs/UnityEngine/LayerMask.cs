// Stand-in for Unity's LayerMask (engine, not rebuilt): a bit mask of layers, interchangeable with int.
namespace UnityEngine
{
	public struct LayerMask
	{
		int m_Mask;

		public static implicit operator int(LayerMask mask)
		{
			return mask.m_Mask;
		}

		public static implicit operator LayerMask(int mask)
		{
			LayerMask m;
			m.m_Mask = mask;
			return m;
		}
	}
}
