// Stand-in for Unity's ResourceRequest (engine, not rebuilt): an asset load that completes on the next frame.
namespace UnityEngine
{
	public class ResourceRequest : YieldInstruction
	{
		readonly Object m_Asset;
		readonly int startFrame = Engine.frame;

		internal ResourceRequest(Object asset)
		{
			m_Asset = asset;
		}

		internal bool isDone { get { return Engine.frame > startFrame; } }

		public Object asset { get { return m_Asset; } }
	}
}
