/*
 * Static record of the ridden object. Assigning mounted shows or hides the unmount button, calls
 * ImmortalForSec with 2, and zeroes the hand tool scales while mounted or restores their default
 * sizes afterwards; OnMounted fires only for a non-null mount. Start must run before any
 * assignment, as the setter uses the statics it fills.
 */
using UnityEngine;

public class PlayerMounted : MonoBehaviour
{
	public static event System.Action<GameObject> OnMounted;
	public static bool isMounted { get { return mounted != null; } }

	#region implementation
	[System.Serializable]
	public class HandTools
	{
		public GameObject visuals;
		public Vector3 defaultSize;
	}

	private static PlayerMounted player;
	private static PlayerHealth healthController;
	public static GameObject unmountButton;
	
	public GameObject button;
	public HandTools[] tools;

	private static GameObject _mounted;
	public static GameObject mounted
	{
		get
		{
			return _mounted;
		}
		set
		{
			_mounted = value;
			unmountButton.SetActive(isMounted);
			healthController.ImmortalForSec(2);
			if (isMounted)
			{
				foreach (HandTools tool in player.tools)
				{
					tool.visuals.transform.localScale = Vector3.zero;
				}
				if(OnMounted != null) OnMounted(_mounted);
			}
			else
			{
				foreach (HandTools tool in player.tools)
				{
					tool.visuals.transform.localScale = tool.defaultSize;
				}
			}
		}
	}

	private void Start()
	{
		player = this;
		unmountButton = button;
		healthController = gameObject.GetComponent<PlayerHealth>();
	}
	#endregion
}
