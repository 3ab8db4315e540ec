// Stand-in for NGUI's UIPanel (UI kit, not rebuilt): groups widgets for drawing, which does nothing here.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
}
