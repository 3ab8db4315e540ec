// Stand-in for Unity's MeshRenderer (engine, not rebuilt): a Renderer that draws nothing.
namespace UnityEngine
{
	public class MeshRenderer : Renderer
	{
	}
}
