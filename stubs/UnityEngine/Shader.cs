// Stand-in for Unity's Shader (engine, not rebuilt): nothing is drawn; the level of detail is only kept.
namespace UnityEngine
{
	public class Shader : Object
	{
		public int maximumLOD { get; set; }
	}
}
