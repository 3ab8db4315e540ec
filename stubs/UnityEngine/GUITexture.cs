// Stand-in for Unity's GUITexture (engine, not rebuilt): a screen overlay that draws nothing; keeps texture and colour and hit-tests its screen rectangle.
namespace UnityEngine
{
	public class GUITexture : Behaviour
	{
		public Texture texture { get; set; }
		public Color color { get; set; }

		// Unity places the overlay by the transform: position in viewport units, scale as the share of the screen.
		public bool HitTest(Vector3 screenPosition)
		{
			Vector3 p = transform.position, s = transform.localScale;
			float w = Screen.width, h = Screen.height;
			float halfW = s.x * w * 0.5f, halfH = s.y * h * 0.5f;
			return screenPosition.x >= p.x * w - halfW && screenPosition.x <= p.x * w + halfW
				&& screenPosition.y >= p.y * h - halfH && screenPosition.y <= p.y * h + halfH;
		}
	}
}
