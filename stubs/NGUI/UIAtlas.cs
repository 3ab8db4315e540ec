// Stand-in for NGUI's UIAtlas (UI kit, not rebuilt): a sprite sheet, here only a reference that items hold.
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
}
