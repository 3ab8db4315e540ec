/*
 * Start sets the lifetime and the first velocity along the arrow's facing. Each Update adds
 * gravity, then tests the frame's step first against physics colliders and then against the
 * terrain's solid cells, and moves the arrow only if both are clear. Subclasses override the two
 * hit methods.
 */
using UnityEngine;

// Projectile shot forward: it falls under gravity and stops at the first creature or solid ground
// on its way, handing the hit to StartHitEnemy or StartHitGround.
public class Arrow : MonoBehaviour
{
	public float speed = 30f;
	public float gravity = 9.81f;
	public float lifeTime = 10f;
	public LayerMask hitLayers = -68157441;
	public GameObject hitEffect;

	protected Transform player;
	private Vector3 velocity;
	/// <summary>
	/// Cleared on the first hit so Update stops moving the arrow; a ground hit in this class leaves
	/// the arrow in place until the destroy timer set in Start.
	/// </summary>
	private bool flying = true;

	protected virtual void Start()
	{
		player = GameObject.FindWithTag("Player").transform;
		velocity = transform.forward * speed;
		Destroy(gameObject, lifeTime);
	}

	private void Update()
	{
		if (!flying)
			return;
		velocity.y -= gravity * Time.deltaTime;
		Vector3 step = velocity * Time.deltaTime;
		RaycastHit hit;
		if (Physics.Raycast(new Ray(transform.position, step.normalized), out hit, step.magnitude, hitLayers))
		{
			flying = false;
			// Only a physics hit snaps the arrow onto the hit point.
			transform.position = hit.point;
			GameObject go = hit.collider.gameObject;
			if (go.CompareTag("Enemy") || go.CompareTag("NPC") || go.CompareTag("Animal") || go.CompareTag("Pet"))
				StartHitEnemy(go, transform);
			else
				StartHitGround(go, transform);
			return;
		}
		TerrainLoader terrain = MasterDatabase.instance.terrain;
		if (terrain.RayCastForSolid(transform.position, transform.position + step))
		{
			// Stops in front of the block it would enter.
			flying = false;
			StartHitGround(terrain.gameObject, transform);
			return;
		}
		transform.position += step;
		// Faces along the velocity, so the arrow tips downward as gravity bends its path.
		transform.rotation = Quaternion.LookRotation(velocity);
	}

	protected virtual void StartHitEnemy(GameObject target, Transform location)
	{
		if (!NGUITools.mute)
			AudioSource.PlayClipAtPoint(audio.clip, location.position);
		if (hitEffect != null)
			Instantiate(hitEffect, location.position, Quaternion.identity);
		Destroy(gameObject);
	}

	protected virtual void StartHitGround(GameObject target, Transform location)
	{
		if (!NGUITools.mute)
			AudioSource.PlayClipAtPoint(audio.clip, location.position);
	}
}
