/*
 * On wake, scatters copies of effectObject around the object as its children, each with a random
 * scale and an outward ItemMotor velocity. It then destroys itself, pieces included, after
 * timeBeforeDestroy seconds, and DestroyLoot does the same at once.
 */
using UnityEngine;
using System.Collections;

public class BlockDestroyParticle : MonoBehaviour {
    public GameObject effectObject;
    public float detail = 1;
    public float startingRadius;
    public float size = 1;
    public int count = 10;
    [HideInInspector]public Vector3 startVelocity = Vector3.zero;
    public Vector3 velocity = Vector3.zero;
    private float _explodeDelay;
    private Vector3 _explosionPosition;
	public float timeBeforeDestroy = 1f;
	public float minScale = 1f;
	public float maxScale = 1f;
	private float _tmpScale;

    public void Awake() {
		// The piece count is truncated: detail 1.5 with count 10 gives 15 pieces, while detail
		// 0.05 gives 0.5 and so none.
		for(int j = (int)(detail * count), i = 0; i < j; i++)
		{
            Vector3 randVect = Random.onUnitSphere * startingRadius*size;
            Vector3 effectVelocity = new Vector3(velocity.x * size, velocity.y * size, velocity.z * size);
            GameObject clone = Instantiate(effectObject, transform.position + randVect + transform.localScale*0.5f, transform.rotation) as GameObject;            
            clone.transform.parent = transform;

            // Picks a scale between minScale and maxScale, then multiplies it by size: min 1, max
            // 3, Random.value 0.5 and size 2 give 4.
            _tmpScale = minScale + Random.value * (maxScale - minScale);
            _tmpScale *= size;
            clone.transform.localScale = new Vector3(_tmpScale, _tmpScale, _tmpScale);
            ItemMotor motor = clone.GetComponent<ItemMotor>();
            // Each clone needs an ItemMotor; its velocity is the outward direction scaled axis by
            // axis by velocity times size.
            motor.velocity = Vector3.Scale(randVect.normalized, effectVelocity);
			StartCoroutine(Kill());
		}
    }

	private IEnumerator Kill()
	{
		yield return new WaitForSeconds(timeBeforeDestroy);
		Destroy(gameObject);
	}

	public void DestroyLoot()
	{
		Destroy(gameObject);
	}
}
