// Stand-in for Unity's WaitForEndOfFrame (engine, not rebuilt): a coroutine resumes after LateUpdate of the frame.
namespace UnityEngine
{
	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}
}
