// Stand-in for NGUI's UILabel (UI kit, not rebuilt): keeps its text and settings, draws nothing. `translate` is the game's own addition (a localisation flag).
public class UILabel : UIWidget
{
	public string text = "";
	public UIFont font;
	public int lineWidth;
	public bool translate;
}
