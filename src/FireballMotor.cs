using UnityEngine;
using Blocksters.Terrain.chunk;

// Drops a fireball by its gravity (waterGravity in water) until it meets a solid block; Homing
// steers it and reads grounded and inWater.
public class FireballMotor : MonoBehaviour
{
	public float gravity;
	public float waterGravity;
	[System.NonSerialized]
	public bool grounded;
	[System.NonSerialized]
	public bool inWater;
	private float fallSpeed;

	private void Update()
	{
		IWorld world = MasterDatabase.instance.terrain.world;
		Vector3 pos = transform.position;
		inWater = world[Mathf.FloorToInt(pos.x), Mathf.FloorToInt(pos.y), Mathf.FloorToInt(pos.z)].type == BlockTypes.Water;
		fallSpeed += (inWater ? waterGravity : gravity) * Time.deltaTime;
		pos.y -= fallSpeed * Time.deltaTime;
		grounded = world[Mathf.FloorToInt(pos.x), Mathf.FloorToInt(pos.y), Mathf.FloorToInt(pos.z)].IsSolid;
		if (!grounded)
			transform.position = pos;
	}
}
