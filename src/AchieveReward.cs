/*
 * Base of an achievement reward: Verify gates the grant, Activate grants it, CreateDrawable shows
 * it.
 */
using UnityEngine;

public abstract class AchieveReward
{
	public virtual bool Verify()
	{
		return true;
	}

	public abstract void Activate();

	public abstract void CreateDrawable(Transform parent);
}
