// Stand-in for Unity's YieldInstruction (engine, not rebuilt): the base of what a coroutine may wait on.
namespace UnityEngine
{
	public class YieldInstruction
	{
	}
}
