// Stand-in for NGUI's UIFont (UI kit, not rebuilt): there are no glyphs, so printed sizes are estimated.
using UnityEngine;

public class UIFont : MonoBehaviour
{
	public enum SymbolStyle
	{
		Colored
	}

	// In units of the font size: every visible character counts half as wide as the font is high;
	// with encoding, colour codes such as [ff0000] and [-] are not printed.
	public Vector2 CalculatePrintedSize(string text, bool encoding, SymbolStyle symbolStyle)
	{
		if (encoding)
			text = System.Text.RegularExpressions.Regex.Replace(text, @"\[([0-9a-fA-F]{6}|-)\]", "");
		int lines = 1, longest = 0, current = 0;
		foreach (char c in text) {
			if (c == '\n') {
				lines++;
				current = 0;
			} else if (++current > longest) {
				longest = current;
			}
		}
		return new Vector2(longest * 0.5f, lines);
	}
}
