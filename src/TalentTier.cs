/*
 * One tier in a chain, where level picks the single modifier that applies, so level 2 activates
 * modifiers[1]. Load, Save and Activate pass down nextTalent, and activation is passed on only
 * once level reaches nextLevel.
 */
using UnityEngine;

public class TalentTier : MonoBehaviour {
	public CharacterAttributeModifierBase[] modifiers;
	[SerializeField] private int _level;
	public TalentTier nextTalent;
	public int nextLevel;

	public int level
	{
		get
		{ 
			return _level;
		}
		set
		{
			_level = Mathf.Clamp(value, 0, modifiers.Length);
		}
	}
	
	public void Load()
	{
		_level = CharPrefs.Current().GetInt(name, _level);
		if (nextTalent != null)
			nextTalent.Load ();
	}
	
	public void Save()
	{
		CharPrefs.Current().SetInt(name, _level);
		if (nextTalent != null)
			nextTalent.Save ();
	}
	
	public void Activate()
	{
		if (_level > 0)
			modifiers[_level - 1].Activate ();
		if (nextTalent != null && _level >= nextLevel)
			nextTalent.Activate ();
    }
}
