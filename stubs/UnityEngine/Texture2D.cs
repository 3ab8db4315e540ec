// Stand-in for Unity's Texture2D (engine, not rebuilt): keeps its size; pixel writes and uploads draw nothing.
namespace UnityEngine
{
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
			: this(width, height)
		{
		}

		public void SetPixel(int x, int y, Color color)
		{
		}

		public void SetPixels(Color[] colors, int miplevel)
		{
		}

		public void ReadPixels(Rect source, int destX, int destY)
		{
		}

		public void Apply()
		{
		}

		public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
		{
		}
	}
}
