// Stand-in for NGUI's UISprite (UI kit, not rebuilt): keeps its atlas and sprite name, draws nothing.
public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName;
}
