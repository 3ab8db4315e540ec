/*
 * Forwards Load, Save and Activate to each tier in talents, and each tier then follows its own
 * nextTalent chain.
 */
using UnityEngine;

public class TalentTree : MonoBehaviour {
	public TalentTier[] talents;
	
	public void Load()
	{
		foreach (TalentTier talent in talents)
			talent.Load ();
	}
	
	public void Save()
	{
		foreach (TalentTier talent in talents)
			talent.Save();
	}
	
	public void Activate()
	{
		foreach (TalentTier talent in talents)
			talent.Activate ();
	}
}
