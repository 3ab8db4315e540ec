using UnityEngine;

// The touch controls on the player: the move joystick moves the motor, the view turns by joystick or
// tilt (drag is TouchLook's), and the presses on the world reach the held tool.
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

	// Degrees a second that a full push or tilt turns the view at speed 1.
	const float turnSpeed = 90f;

	public CharacterMotor motor;
	public Transform cameraPivot;
	public InvEquipment equipment;
	public UIJoystick moveJoystick;
	public UIJoystick rotationJoystick;
	public bool joyMove = true;
	public bool joyRotation;
	public bool tiltRotation;
	public bool enableToolsEffect;
	public Tilt tilt = new Tilt();
	public JoystickRotation joystickRotation = new JoystickRotation();

	UICamera.MouseOrTouch press;
	CharacterMotor moved;

	void Start()
	{
		UICamera.fallThrough = gameObject;
	}

	// NGUI hands the presses of the mouse button or a touch that hit no widget to its fall-through
	// object, this one, with UICamera.currentTouch set to the press.
	void OnPress(bool isPressed)
	{
		press = isPressed ? UICamera.currentTouch : null;
		if (!isPressed)
			SendToTool("Releasing", null);
	}

	void Update()
	{
		if (press != null)
			SendToTool("Pressed", Camera.main.ScreenPointToRay(press.pos));
		if (joyMove && moveJoystick != null) {
			// A motor handed back (by a mount or vehicle) is left at rest.
			if (moved != null && moved != motor)
				moved.SetInputMoveDirection(1, Vector3.zero);
			moved = motor;
			motor.SetInputMoveDirection(1, Quaternion.Euler(0, cameraPivot.eulerAngles.y, 0) * new Vector3(moveJoystick.position.x, 0, moveJoystick.position.y));
		}
		joystickRotation.turning = joyRotation && rotationJoystick != null && rotationJoystick.position.SqrMagnitude() > 0;
		float step = turnSpeed * Time.deltaTime;
		if (joystickRotation.turning)
			Turn(rotationJoystick.position.x * joystickRotation.joySensivity * step, rotationJoystick.position.y * joystickRotation.joySensivity * step);
		if (tiltRotation) {
			// The tilt from the calibrated rest, as the settings' tilt dot shows it.
			Vector3 drift = (Input.acceleration - tilt.calibrate) * tilt.sensitivity;
			drift.z = 0;
			if (drift.sqrMagnitude > 1)
				drift.Normalize();
			Turn(-drift.y * tilt.tiltTurnSpeed * step, drift.x * tilt.tiltTurnSpeed * step);
		}
	}

	// Turns the view right and up by these degrees, up no farther than straight up or down.
	public void Turn(float right, float up)
	{
		float elevation = Mathf.Asin(Mathf.Clamp(cameraPivot.forward.y, -1, 1)) * Mathf.Rad2Deg;
		cameraPivot.Rotate(-Mathf.Clamp(up, -90 - elevation, 90 - elevation), 0, 0);
		cameraPivot.rotation = Quaternion.AngleAxis(right, Vector3.up) * cameraPivot.rotation;
	}

	// The held tool hangs on the weapon attachment points.
	void SendToTool(string message, object value)
	{
		foreach (InvAttachmentPoint point in equipment.attachments)
			if (point.slot == InvBaseItem.Slot.Weapon)
				point.BroadcastMessage(message, value, SendMessageOptions.DontRequireReceiver);
	}
}
