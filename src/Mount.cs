/*
 * Lets the player ride a creature. OnMount points the player's three input controllers at the
 * creature's CharacterMotor and the Tools camera pivot, switches off the player's motor, the
 * creature AI and its health bar, and raises the creature's speeds; UnMount puts each of these
 * back. Start must run first, since it caches the components and saves the creature's own speeds
 * for UnMount. While mounted, LateUpdate holds the player on the saddle, turns the creature toward
 * the camera and dismounts at low player health, and with attack set a coroutine seeks and strikes
 * targets every attackFrequency seconds.
 */
using UnityEngine;
using System.Collections;
using Blocksters.Terrain.chunk;

public class Mount : MonoBehaviour
{
	public Transform saddlePivot;
	public float mountMoveSpeed = 10f;
	public float mountSwimmingSpeed = 5f;
	public float mountFlySpeed = 10f;
	public float gravity = 40f;
	public float jumpHeight = 2f;
	public UIPanel healthBar;
	public float attackFrequency = 1f;
	public new Animation animation;

	public string walkAnimationName;
	public string flyAnimationName;
	public string idleAnimationName;
	public string idleFlyAnimationName;

	public string[] attackAnimationsName;
	public string[] flyAttackAnimationsName;

	public bool canFly;
	public bool flyAlways;
	public bool attack;

	private GameObject player;
	private GameObject target;
	private CharacterAttributeScaled health;
	private CharacterMotor playerMotor;
	private CharacterMotor mobMotor;
	private AICharacterMotor mobAiMotor;
	private BehaviourController ai;
	private FPSInputController fpsController;
	private TouchControl touchControl;
	private MOGAInput mogaControl;
	private MOBManagement manager;
	private TerrainLoader terrainLoader;
	private Hunger hunger;
	private Transform cameraPivot;
	private Transform cameraPivotTransform;
	private FlyController playerFlyController;

	/// <summary>
	/// Not serialized, so only Start, OnMount and UnMount set it.
	/// </summary>
	[System.NonSerialized]
	public bool mounted;
	private float speed;
	private float backSpeed;
	private float sidewaySpeed;
	private float flySpeed;
	private float swimSpeed;
	/// <summary>
	/// Smallest cosine between forward and the direction to a target that still allows an attack;
	/// 0.3 gives a cone of about 72.5 degrees either side of forward.
	/// </summary>
	private float attackForwardCosine = 0.3f;

	public void Start ()
	{
		player = GameObject.FindGameObjectWithTag("Player");
		playerFlyController = player.GetComponent<FlyController>();
		health = GameObject.FindGameObjectWithTag("PlayerHealth").GetComponent<CharacterAttributeScaled>();
		playerMotor = player.GetComponent<CharacterMotor>();
		mobMotor = gameObject.GetComponent<CharacterMotor>();
		mobAiMotor = gameObject.GetComponent<AICharacterMotor>();
		fpsController = player.GetComponent<FPSInputController>();
		touchControl = player.GetComponent<TouchControl>();
		mogaControl = player.GetComponent<MOGAInput>();
		ai = gameObject.GetComponent<BehaviourController>();
		hunger = gameObject.GetComponent<Hunger>();
		cameraPivot = GameObject.FindGameObjectWithTag("Tools").GetComponent<Transform>();
		cameraPivotTransform = Camera.mainCamera.transform;

		// The creature's own limits, saved before any mount so UnMount can restore them.
		speed = mobMotor.movement.maxForwardSpeed;
		backSpeed = mobMotor.movement.maxBackwardsSpeed;
		sidewaySpeed = mobMotor.movement.maxSidewaysSpeed;
		flySpeed = mobMotor.flying.flySpeed;
		swimSpeed = mobMotor.swimming.swimmingSpeed;
		// Gravity and jumps are set once here and UnMount leaves them alone; jumpHeight 2 gives an
		// extra height of 2.5 and a water jump of 4.
		mobMotor.movement.gravity = gravity;
		mobMotor.jumping.baseHeight = jumpHeight;
		mobMotor.jumping.extraHeight = jumpHeight + 0.5f;
		mobMotor.jumping.waterJumpHeight = jumpHeight * 2f;
		// The AI motor receives the creature's Health, the flyAlways flag and a reference back to
		// this Mount.
		mobAiMotor.health = gameObject.GetComponent<Health>();
		mobAiMotor.flyAlways = flyAlways;
		mobAiMotor.mount = this;
		manager = GameObject.FindGameObjectWithTag("MOBManager").GetComponent<MOBManagement>();
		terrainLoader = MasterDatabase.instance.terrain;
		mounted = false;
	}

	public void OnMount()
	{
		// Ignores a second mount, and any mount before Start has found the player health.
		if (mounted || health == null)
			return;

		fpsController.motor = mobMotor;
		touchControl.motor = mobMotor;
		mogaControl.motor = mobMotor;
		touchControl.cameraPivot = cameraPivot;
		fpsController.playerCamera = cameraPivot;
		mogaControl.playerCamera = cameraPivot;
		playerMotor.enabled = false;
		mobMotor.movement.maxForwardSpeed = mountMoveSpeed;
		mobMotor.movement.maxBackwardsSpeed = mountMoveSpeed;
		// Sideways speed is half the mount speed, so 10 gives 5.
		mobMotor.movement.maxSidewaysSpeed = mountMoveSpeed * 0.5f;
		mobMotor.flying.flySpeed = mountFlySpeed;
		mobMotor.swimming.swimmingSpeed = mountSwimmingSpeed;
		ai.enabled = false;
		healthBar.enabled = false;
		SetUpAnimations();
		mounted = true;
		// Assigning this static also toggles the unmount button, calls ImmortalForSec and hides
		// the hand tools, as PlayerMounted shows.
		PlayerMounted.mounted = gameObject;

		if (attack)
			StartCoroutine(SearchForTarget());

		// Carries flight over both ways: a flying player lifts the mount, and a mount already in
		// the air turns on the player's fly controller.
		if (playerMotor.flying.flying)
			MountFly(true);

		if (mobAiMotor.flying.flying)
			playerFlyController.OnFly(true);
	}

	public void UnMount()
	{
		// Does nothing unless this creature is currently ridden.
		if (!mounted)
			return;

		fpsController.motor = playerMotor;
		touchControl.motor = playerMotor;
		mogaControl.motor = playerMotor;
		touchControl.cameraPivot = cameraPivotTransform;
		fpsController.playerCamera = cameraPivotTransform;
		mogaControl.playerCamera = cameraPivotTransform;
		playerMotor.enabled = true;
		mobMotor.movement.maxForwardSpeed = speed;
		mobMotor.movement.maxBackwardsSpeed = backSpeed;
		mobMotor.movement.maxSidewaysSpeed = sidewaySpeed;
		mobMotor.flying.flySpeed = flySpeed;
		mobMotor.swimming.swimmingSpeed = swimSpeed;
		ai.enabled = true;
		ai.RestartAI();
		healthBar.enabled = true;
		UnSetUpAnimations();
		mounted = false;
		PlayerMounted.mounted = null;
		// Stops SearchForTarget, whose loop never ends on its own.
		StopAllCoroutines();
	}

	/// <summary>
	/// Hands the animation names to the AI motor and moves movement clips to layer 1 and attack
	/// clips to layer 2, so an attack crossfade plays over walking or flying while ridden; empty
	/// movement names are skipped.
	/// </summary>
	private void SetUpAnimations()
	{
		mobAiMotor.animation = animation;
		mobAiMotor.walkAnimationName = walkAnimationName;
		mobAiMotor.flyAnimationName = flyAnimationName;
		mobAiMotor.idleAnimationName = idleAnimationName;
		mobAiMotor.idleFlyAnimationName = idleFlyAnimationName;

		if (walkAnimationName != string.Empty)
			animation[walkAnimationName].layer = 1;
		if (flyAnimationName != string.Empty)
			animation[flyAnimationName].layer = 1;
		if (idleAnimationName != string.Empty)
			animation[idleAnimationName].layer = 1;
		if (idleFlyAnimationName != string.Empty)
			animation[idleFlyAnimationName].layer = 1;
		if (attackAnimationsName.Length > 0)
			foreach (string attack in attackAnimationsName)
				animation[attack].layer = 2;
		if (flyAttackAnimationsName.Length > 0)
			foreach (string flyAttack in flyAttackAnimationsName)
				animation[flyAttack].layer = 2;
	}

	/// <summary>
	/// Returns every clip that SetUpAnimations touched to layer 0.
	/// </summary>
	private void UnSetUpAnimations()
	{
		if (walkAnimationName != string.Empty)
			animation[walkAnimationName].layer = 0;
		if (flyAnimationName != string.Empty)
			animation[flyAnimationName].layer = 0;
		if (idleAnimationName != string.Empty)
			animation[idleAnimationName].layer = 0;
		if (idleFlyAnimationName != string.Empty)
			animation[idleFlyAnimationName].layer = 0;
		if (attackAnimationsName.Length > 0)
			foreach (string attack in attackAnimationsName)
				animation[attack].layer = 0;
		if (flyAttackAnimationsName.Length > 0)
			foreach (string flyAttack in flyAttackAnimationsName)
				animation[flyAttack].layer = 0;
	}

	public void LateUpdate()
	{
		if (!mounted || health == null)
			return;

		// Dismounts once player health is 1 or below.
		if (health.value <= 1)
			UnMount();

		//player
		// Time.time grows past 1 within the first second of play, so this effectively snaps
		// straight to the saddle.
		player.transform.position = Vector3.Slerp(player.transform.position, saddlePivot.position, Time.time);

		//mount
		Quaternion rotation = cameraPivotTransform.rotation;
		// When flying or swimming with real input, a squared direction of at least 0.1 (a length
		// of about 0.32), the creature follows the full camera rotation, pitch included.
		if ((mobMotor.flying.flying || mobMotor.swimming.swimming) && mobMotor.GetDirection().sqrMagnitude >= 0.1f)
		{
			// Time.deltaTime times 3 eases the turn: at 60 frames per second each frame covers
			// 0.05 of the remaining rotation.
			gameObject.transform.rotation = Quaternion.Slerp(transform.rotation, rotation, Time.deltaTime * 3f);
		}
		else
		{
			// Keeping only the y and w parts leaves a turn about the vertical axis, so a walking
			// or idle mount never tilts.
			rotation.x = 0f;
			rotation.z = 0f;
			gameObject.transform.rotation = Quaternion.Slerp(transform.rotation, rotation, Time.deltaTime * 3f);
		}
	}

	/// <summary>
	/// Returns whichever of two objects is nearer pos by squared distance; a null yields the other,
	/// two nulls yield null and a tie yields mob2.
	/// </summary>
	private GameObject Closest(GameObject mob1, GameObject mob2, Vector3 pos)
	{
		if (mob1 == null) {
			return mob2;
		}
		if (mob2 == null) {
			return mob1;
		}

		float mob1sqr = (mob1.transform.position - pos).sqrMagnitude;
		float mob2sqr = (mob2.transform.position - pos).sqrMagnitude;
		return mob1sqr < mob2sqr ? mob1 : mob2;
	}

	/// <summary>
	/// Runs until UnMount stops it; if the manager was not found, the previous target is kept and
	/// retried on each pass.
	/// </summary>
	private IEnumerator SearchForTarget()
	{
	    while(true) {
		    if(manager!=null) {
    	        // The filter excludes this creature; && binds tighter than ||, so Animals and
    	        // Enemies always qualify while NPCs must also be angry.
    	        target = manager.closest(transform.position, (GameObject go)=> {
    	            return (go!=gameObject)
						&& (go.CompareTag("Animal") || go.CompareTag("Enemy") || go.CompareTag("NPC") && go.GetComponent<Health>().angry);
    	        });
            }
            if(CanAttack()) Attack();
            yield return new WaitForSeconds(attackFrequency);
	    }
	}
	
	/// <summary>
	/// True only when every check passes: a target exists, the world is not single player, the
	/// target is within the AI attack range, it lies inside the forward cone, and terrain does not
	/// block the line between them.
	/// </summary>
	public bool CanAttack() {
	    if (target == null)
			return false;
        if (TerrainLoader.Mode == WorldMode.SinglePlayer)
			return false;
        Vector3 toTarget = target.transform.position - transform.position;
        // Compares squares to avoid a root: range 3 admits a squared distance of up to 9.
        if(toTarget.sqrMagnitude > ai.attackRange*ai.attackRange)
			return false;
        float forwardCosine = Vector3.Dot(toTarget.normalized, transform.forward);
        // A target straight ahead gives 1 and one directly to the side gives 0, which is below 0.3
        // and refused.
        if(forwardCosine < attackForwardCosine)
			return false;
        if(terrainLoader.RayCastForSolid(target.transform.position, transform.position))
			return false;
	    return true;
	}

	/// <summary>
	/// Expects a live target, as CanAttack checks; damage is passed as a negative amount.
	/// </summary>
	public void Attack()
	{
		AttackAnimation();
		Health targetHealth = target.GetComponent<Health>();
		if (targetHealth != null)
		{
			// Hunger scales the AI damage: attackDamage 10 with hungerDamage 0.5 deals -5.
			if (hunger != null)
				targetHealth.Attacked(-ai.attackDamage * hunger.hungerDamage, false, InvEffect.Identifier.Mount);
			else
				targetHealth.Attacked(-ai.attackDamage, false, InvEffect.Identifier.Mount);
		}
	}

	/// <summary>
	/// Chooses a random clip from the ground or flying list with a 0.1 second crossfade; the int
	/// Random.Range excludes its upper bound, so the index stays in range, but the list in use must
	/// not be empty.
	/// </summary>
	private void AttackAnimation()
	{
		if (!mobMotor.flying.flying)
			animation.CrossFade(attackAnimationsName[Random.Range(0, attackAnimationsName.Length)], 0.1f);
		else
			animation.CrossFade(flyAttackAnimationsName[Random.Range(0, flyAttackAnimationsName.Length)], 0.1f);
	}

	/// <summary>
	/// Only a mounted flyer that is not fixed in the air can switch flight.
	/// </summary>
	public void MountFly(bool flying)
	{
		if (mounted && canFly && !flyAlways)
			mobAiMotor.OnFly(flying);
	}
}
