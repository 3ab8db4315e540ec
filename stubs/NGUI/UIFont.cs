// Stand-in for NGUI's UIFont (UI kit, not rebuilt): there are no glyphs, so printed sizes are estimated.
using UnityEngine;

public class UIFont : MonoBehaviour
{
	public enum SymbolStyle
	{
		Colored
	}

	// In units of the font size, on one line: every character counts half as wide as the font is high.
	public Vector2 CalculatePrintedSize(string text, bool encoding, SymbolStyle symbolStyle)
	{
		return new Vector2(text.Length * 0.5f, 1f);
	}
}
