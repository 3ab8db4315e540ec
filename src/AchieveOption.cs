/*
 * Base class for achievement conditions. Every hook does nothing, Verify reports the condition as
 * met, and Activate forwards to the owning achievement.
 */
using UnityEngine;

public class AchieveOption
{
	protected Achievement achieve;

	protected AchieveOption(Achievement achieve)
	{
		this.achieve = achieve;
	}
	
	public virtual string GetDesc()
	{
		return null;
	}

	public virtual void SetBar(UIFilledSprite bar, UILabel count)
	{
	}

	public virtual void Start()
	{
	}

	public virtual void OnDestroy()
	{
	}

	public virtual bool Verify()
	{
		// A subclass that does not override this counts as already satisfied.
		return true;
	}

	public void Activate()
	{
		achieve.Activate();
	}
}
