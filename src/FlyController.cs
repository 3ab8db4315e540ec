using UnityEngine;

// On the player: the fly switch. It turns the player's flight on or off and passes it on to the
// creature being ridden.
public class FlyController : MonoBehaviour
{
	public void OnFly(bool fly)
	{
		GetComponent<CharacterMotor>().flying.flying = fly;
		if (PlayerMounted.isMounted)
			PlayerMounted.mounted.SendMessage("MountFly", fly, SendMessageOptions.DontRequireReceiver);
	}
}
