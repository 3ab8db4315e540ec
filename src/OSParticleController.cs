/*
 * Moves and colors one spawned particle. InitParticleSettings must be called before Start, because
 * it caches the transform, material and emitter and draws a random size, velocity and life from
 * OSParticleSettings. Start applies the size, begins color animation if enabled and schedules
 * destruction. Update then moves the particle through its AABBCharacterController along the
 * velocity rotated by the emitter.
 */
using UnityEngine;
using System.Collections;

public class OSParticleController : MonoBehaviour {

	private Transform _transform;
	private Camera mainCamera;
	private Transform emitter;
	private Vector3 particleSize;
	
	private Vector3 particleDir;
	private float particleLife;
	
	private bool animateColor;
	private Color[] animationColor;
	private float angularVelocity;
	private float myAngular;
	
	private bool billboard = true;
	private Material _material;

	private AABBCharacterController controller;

	void Start ()
	{
		_transform.localScale = particleSize;
		controller = GetComponent<AABBCharacterController>();
		
		if(animateColor)
		{
			StartCoroutine(InitiateAnimation());
		}
		
		Destroy(_transform.gameObject, particleLife);
	}

	void Update ()
	{
		myAngular += angularVelocity * Time.deltaTime;
		
		// Moves once, through the controller, in the emitter's axes.
		CollisionFlags cols = controller.Move(emitter.rotation * particleDir * Time.deltaTime);
		// Only contact below ends the particle early; hits to the side or above leave it moving.
		if((cols & CollisionFlags.Below) != 0)
		{
			Destroy(gameObject);
		}
	}
	
	IEnumerator InitiateAnimation()
	{
		// Each color gets an equal slice of the life span, so a life of 2 with 5 colors gives 0.4
		// seconds per slice.
		float timeStep = particleLife / animationColor.Length;
		
		for(int i = 0; i < animationColor.Length; ++i)
		{
			// Every slice except the last blends toward the next color; the last color is held for
			// its own slice.
			if(i < animationColor.Length - 1)
			{
				float thisStep = 0f;
				while(thisStep < timeStep)
				{
					// Sets both the _TintColor property and the main color, so materials that read
					// either one show the blend.
					_material.SetColor("_TintColor", Color.Lerp(animationColor[i], animationColor[i + 1], thisStep / timeStep));
					_material.color = Color.Lerp(animationColor[i], animationColor[i + 1], thisStep / timeStep);
					thisStep += Time.deltaTime;
					yield return null;
				}
				
			}
			else
			{
				yield return new WaitForSeconds(timeStep);
			}
		}
	}

	public void InitParticleSettings(OSParticleSettings particleSettings, Transform _emitter)
	{
		emitter = _emitter;
		_material = renderer.material;
		_transform = transform;
		mainCamera = Camera.main;
		particleSize = _transform.localScale;
		
		float rndSize = Random.Range(particleSettings.particleMinSize, particleSettings.particleMaxSize);
		particleSize *= rndSize;
		
		Vector3 maxDirVariation = particleSettings.rndVelocity;
		Vector3 localDirModify = particleSettings.localVelocity;
		
		// Each axis is drawn around localVelocity by up to rndVelocity, so local 2 with rnd 1
		// gives a value from 1 to 3.
		particleDir.x = Random.Range(-maxDirVariation.x + localDirModify.x, maxDirVariation.x + localDirModify.x);
		particleDir.y = Random.Range(-maxDirVariation.y + localDirModify.y, maxDirVariation.y + localDirModify.y);
		particleDir.z = Random.Range(-maxDirVariation.z + localDirModify.z, maxDirVariation.z + localDirModify.z);
		
		particleLife = Random.Range(particleSettings.lifeMin, particleSettings.lifeMax);
		
		animateColor = particleSettings.animateColor;
		animationColor = particleSettings.animationColor;
		billboard = particleSettings.billboard;
		angularVelocity = particleSettings.angularVelocity;
		
		gameObject.hideFlags = HideFlags.HideInHierarchy;
	}
}
