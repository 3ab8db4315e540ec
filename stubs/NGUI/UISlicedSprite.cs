// Stand-in for NGUI's UISlicedSprite (UI kit, not rebuilt): a UISprite drawn in nine slices, here nothing more.
public class UISlicedSprite : UISprite
{
}
