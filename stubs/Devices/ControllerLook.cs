// Stand-in for the game pad look script (device, not rebuilt): no pad, so it turns nothing and keeps its setting.
using UnityEngine;

public class ControllerLook : MonoBehaviour
{
	public int yfactor = 1;
}
