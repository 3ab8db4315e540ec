using UnityEngine;

// On the unmount button (Inventory.UnmountButton, PlayerMounted.unmountButton): the button's
// OnClick dismounts whatever the player rides, a Vehicle or a Mount.
public class UnmountButton : MonoBehaviour
{
	private void OnClick()
	{
		if (PlayerMounted.isMounted)
			PlayerMounted.mounted.SendMessage("UnMount", SendMessageOptions.DontRequireReceiver);
	}
}
