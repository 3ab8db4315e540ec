/*
 * Keeps its object active only when multitouch input is off, checked once at start.
 */
using UnityEngine;

public class DesktopEnabler : MonoBehaviour
{

	private void Start()
	{
		this.gameObject.active = !Input.multiTouchEnabled;
	}
}
