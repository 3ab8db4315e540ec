using UnityEngine;

// A mob's motor: the character motor plus the clips it plays as it walks, flies or stands still,
// and the flight switch that a rider's mount turns.
public class AICharacterMotor : CharacterMotor
{
	public new Animation animation;
	public string walkAnimationName;
	public string flyAnimationName;
	public string idleAnimationName;
	public string idleFlyAnimationName;
	public Health health;
	public bool flyAlways;
	public Mount mount;

	public void OnFly(bool fly)
	{
		flying.flying = fly || flyAlways;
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
