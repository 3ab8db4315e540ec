// Stand-in for the MOGA pad's look script (device, not rebuilt): no pad, so it turns nothing and keeps its settings.
using UnityEngine;

public class MOGALook : MonoBehaviour
{
	public bool toolsEffect;
	public int yfactor = 1;
	public LookSmoother smoother = new LookSmoother();
}
