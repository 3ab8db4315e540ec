using UnityEngine;

// Settings of the touch controls on the player (move joystick or cross; look by drag, joystick or
// tilt). The touch input itself is a device's.
public class TouchControl : MonoBehaviour
{
	[System.Serializable]
	public class Tilt
	{
		public Vector3 calibrate;
		public float sensitivity = 1;
		public float tiltTurnSpeed = 1;
	}

	[System.Serializable]
	public class JoystickRotation
	{
		public float joySensivity = 1;
		public bool turning;
	}

	public CharacterMotor motor;
	public Transform cameraPivot;
	public bool joyMove = true;
	public bool joyRotation;
	public bool tiltRotation;
	public bool enableToolsEffect;
	public Tilt tilt = new Tilt();
	public JoystickRotation joystickRotation = new JoystickRotation();
}
