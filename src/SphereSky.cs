/*
 * Moves a sky sphere toward the player's position, optionally easing each axis with SmoothDamp. It
 * also spins the sphere about its local x axis at rotationAmount degrees per second.
 */
using UnityEngine;

public class SphereSky : MonoBehaviour
{
	private const float SMOOTH_TIME = 0.3f;
	
	public bool useSmoothing;
	public Transform player;
	public float rotationAmount = 50.0f;
	
	private Vector3 velocity;
	private Transform t;

	private void Start ()
	{
		t = this.transform;
	}

	private void Awake()
	{
		// Starting per-axis speed for SmoothDamp, which updates it every frame through ref.
		velocity = new Vector3(0.5f, 0.5f, 0.5f);
	}
 
	private void LateUpdate()
	{
		Vector3 pos = Vector3.zero;
		if (useSmoothing)
		{
			pos.x = Mathf.SmoothDamp(t.position.x, player.position.x, ref velocity.x, SMOOTH_TIME);
			pos.y = Mathf.SmoothDamp(t.position.y, player.position.y, ref velocity.y, SMOOTH_TIME);
			pos.z = Mathf.SmoothDamp(t.position.z, player.position.z, ref velocity.z, SMOOTH_TIME);
		}
		else
		{
			pos.x = player.position.x;
			pos.y = player.position.y;
			pos.z = player.position.z;
		}

		transform.position = Vector3.Slerp(transform.position, pos, Time.time);
		this.transform.Rotate( rotationAmount * Time.deltaTime , 0 , 0 );
	}
}
