// Stand-in for Unity's Standard Assets MouseLook, with the game's additions (toolsEffect, yfactor, smoother):
// there is no mouse here, so it turns nothing and keeps its settings.
using UnityEngine;

public class MouseLook : MonoBehaviour
{
	public bool toolsEffect;
	public int yfactor = 1;
	public LookSmoother smoother = new LookSmoother();
}
