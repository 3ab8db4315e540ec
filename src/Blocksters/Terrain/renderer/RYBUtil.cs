using UnityEngine;

namespace Blocksters.Terrain.renderer
{
	// A colour's data byte holds red in its high nibble and yellow in its low one (0..15 each); blue
	// fills what the larger of them leaves, so 0 is blue. Colours mix as paints do (red, yellow, blue).
	public static class RYBUtil
	{
		// The colour wheel's twelve colours as (red, yellow).
		public static readonly Vector2[] RYBEnc = {
			new Vector2(15, 0), new Vector2(15, 7), new Vector2(15, 15), new Vector2(7, 15),
			new Vector2(0, 15), new Vector2(0, 11), new Vector2(0, 7), new Vector2(0, 3),
			new Vector2(0, 0), new Vector2(3, 0), new Vector2(7, 0), new Vector2(11, 0)
		};

		// The RYB cube's corners in RGB, index r + 2y + 4b.
		static readonly Color[] corners = {
			new Color(1f, 1f, 1f), new Color(1f, 0f, 0f), new Color(1f, 1f, 0f), new Color(1f, 0.5f, 0f),
			new Color(0.163f, 0.373f, 0.6f), new Color(0.5f, 0f, 0.5f), new Color(0f, 0.66f, 0.2f), new Color(0.2f, 0.094f, 0f)
		};

		public static Color ToColor(byte data)
		{
			int red = data >> 4, yellow = data & 15;
			float r = red / 15f, y = yellow / 15f, b = (15 - Mathf.Max(red, yellow)) / 15f;
			var color = new Color(0f, 0f, 0f);
			for (int i = 0; i < 8; i++) {
				float w = ((i & 1) != 0 ? r : 1f - r) * ((i & 2) != 0 ? y : 1f - y) * ((i & 4) != 0 ? b : 1f - b);
				color.r += corners[i].r * w;
				color.g += corners[i].g * w;
				color.b += corners[i].b * w;
			}
			color.a = 1f;
			return color;
		}
	}
}
