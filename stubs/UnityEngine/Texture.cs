// Stand-in for Unity's Texture (engine, not rebuilt): no pixels on a graphics card; only the size is kept.
namespace UnityEngine
{
	public class Texture : Object
	{
		public int width { get; set; }
		public int height { get; set; }
		public TextureWrapMode wrapMode { get; set; }
	}
}
