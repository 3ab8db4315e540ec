using UnityEngine;

// A mob's motor: the character motor plus the clips it plays as it walks, flies, stands still,
// attacks or runs scared, and the flight switch that a rider's mount turns.
public class AICharacterMotor : CharacterMotor
{
	public new Animation animation;
	public string walkAnimationName;
	public string flyAnimationName;
	public string idleAnimationName;
	public string idleFlyAnimationName;
	public string attackAnimationName;
	public Health health;
	public bool flyAlways;
	public Mount mount;

	public void OnFly(bool fly)
	{
		flying.flying = fly || flyAlways;
	}

	// Sent by EnemyAttack as it strikes; the attack plays on a layer above the walk.
	void AttackAnim()
	{
		if (animation == null || string.IsNullOrEmpty(attackAnimationName))
			return;
		animation[attackAnimationName].layer = 1;
		animation.CrossFade(attackAnimationName, 0.1f);
	}

	// Sent by FollowController each frame: a scared mob runs, its walk played at double speed.
	void Scared(bool scared)
	{
		if (animation != null && !string.IsNullOrEmpty(walkAnimationName))
			animation[walkAnimationName].speed = scared ? 2f : 1f;
	}

	private void LateUpdate()
	{
		if (animation == null || (health != null && health.IsDead()))
			return;
		bool moving = GetDirection().sqrMagnitude > 0.01f;
		string clip = flying.flying ? (moving ? flyAnimationName : idleFlyAnimationName) : (moving ? walkAnimationName : idleAnimationName);
		if (!string.IsNullOrEmpty(clip))
			animation.CrossFade(clip, 0.2f);
	}
}
