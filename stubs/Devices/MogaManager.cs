// Stand-in for the MOGA game pad manager (device, not rebuilt): no pad is connected, so no button is ever down or up.
using UnityEngine;

public class MogaManager : MonoBehaviour
{
	public int version;

	public bool GetButtonDown(int keyCode)
	{
		return false;
	}

	public bool GetButtonUp(int keyCode)
	{
		return false;
	}
}
