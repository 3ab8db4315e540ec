/*
 * A rideable vehicle. OnMount, also reached through OnClick, points the player's three input
 * controllers at this vehicle's motor and the Tools camera pivot, disables the player's motor,
 * records the vehicle in PlayerMounted, starts the swim sound loop and subscribes to player
 * health; UnMount undoes each step. mounted is read from PlayerMounted, so it is true only for the
 * vehicle being ridden. While ridden, LateUpdate keeps the player on the saddle and, once turning
 * input has paused, eases the player's facing toward the vehicle's.
 */
using System.Collections;
using UnityEngine;

public class Vehicle : MonoBehaviour
{
    public Transform saddlePivot;
    public float smoothRotationDelay = 2f;
    public float smoothRotationSpeed;

    /// <summary>
    /// Seconds left before the player is turned to face the vehicle's way; reset to
    /// smoothRotationDelay on mount or while turning, and floored at 0.
    /// </summary>
    protected float time;
    protected GameObject player;
    protected CharacterAttributeScaled health;
    protected CharacterMotor playerMotor;
    protected CharacterMotor vehicleMotor;
    protected FPSInputController fpsController;
    protected TouchControl touchControl;
    protected MOGAInput mogaControl;
    protected Transform cameraPivot;
    protected Transform cameraPivotTransform;
	public bool mounted { get { return PlayerMounted.mounted == gameObject; } }

    protected virtual void Start() {
		player = GameObject.FindGameObjectWithTag("Player");
		health = GameObject.FindGameObjectWithTag("PlayerHealth").GetComponent<CharacterAttributeScaled>();
		playerMotor = player.GetComponent<CharacterMotor>();
		vehicleMotor = GetComponent<CharacterMotor>();
		fpsController = player.GetComponent<FPSInputController>();
		touchControl = player.GetComponent<TouchControl>();
		mogaControl = player.GetComponent<MOGAInput>();
		cameraPivot = GameObject.FindGameObjectWithTag("Tools").GetComponent<Transform>();
		cameraPivotTransform = Camera.mainCamera.transform;
	}
	
	private void OnClick()
	{
	    OnMount();
	}
	
    protected virtual void OnMount()
    {
        // Refuses while anything, vehicle or creature, is ridden.
        if(PlayerMounted.isMounted)
			return;
        fpsController.motor = vehicleMotor;
        touchControl.motor = vehicleMotor;
        mogaControl.motor = vehicleMotor;
        touchControl.cameraPivot = cameraPivot;
        fpsController.playerCamera = cameraPivot;
        mogaControl.playerCamera = cameraPivot;
        playerMotor.enabled = false;
        PlayerMounted.mounted = gameObject;
        time = smoothRotationDelay;
        StartCoroutine(UpdateAudio());
        // OnMount runs once per ride, so exactly one CheckHealth handler is attached until UnMount
        // removes it.
        health.OnValueChanged += CheckHealth;
    }

    protected virtual void UnMount()
    {
        if (!mounted)
			return;
        fpsController.motor = playerMotor;
        touchControl.motor = playerMotor;
        mogaControl.motor = playerMotor;
        touchControl.cameraPivot = cameraPivotTransform;
        fpsController.playerCamera = cameraPivotTransform;
        mogaControl.playerCamera = cameraPivotTransform;
        playerMotor.enabled = true;
        PlayerMounted.mounted = null;
        StopAllCoroutines();
        // UpdateAudio is stopped above, so the swim sound it started is stopped here.
        audio.Stop();
        health.OnValueChanged -= CheckHealth;
    }

	/// <summary>
	/// Dismounts at 0 health or less; the change amount is not used.
	/// </summary>
	private void CheckHealth(float adj)
	{
		if (health.value <= 0)
			UnMount();
	}

    /// <summary>
    /// Checks once a second, playing the clip while the vehicle swims, is ridden and sound is
    /// unmuted, and stopping it otherwise.
    /// </summary>
    protected virtual IEnumerator UpdateAudio()
    {
        while (true)
        {
            if (vehicleMotor.swimming.swimming && mounted && !NGUITools.mute)
            {
                if (!audio.isPlaying)
                    audio.Play();
            }
            else if (audio.isPlaying)
            {
                audio.Stop();
            }
            yield return new WaitForSeconds(1f);
        }
    }

    protected virtual void LateUpdate()
    {
        if (!mounted)
			return;
		//player
		player.transform.position = Vector3.Slerp(player.transform.position, saddlePivot.position, Time.time);
		
		if (InputLook.turning || touchControl.joystickRotation.turning)
		    time = smoothRotationDelay;
		else if (!InputLook.turning || !touchControl.joystickRotation.turning) {
			time -= Time.deltaTime;
			// With a delay of 2, two seconds without turning bring time down to 0.
			if (time < 0)
				time = 0;
		}
        // time is clamped to exactly 0 above, so this equality is reached; the player then turns
        // only while the vehicle moves.
        if (time == 0)
			if (vehicleMotor.GetDirection().sqrMagnitude >= 0.1f)
				player.transform.rotation = Quaternion.Slerp(player.transform.rotation,transform.rotation, Time.deltaTime * smoothRotationSpeed);
    }
}
