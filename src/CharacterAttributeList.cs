using UnityEngine;

/// <summary>
/// The character's attributes; each is found by the stat it stands for, which is its object's name.
/// </summary>
public class CharacterAttributeList : MonoBehaviour
{
	public CharacterAttribute[] attributes;

	public CharacterAttribute this[InvStat.Identifier id]
	{
		get
		{
			string statName = id.ToString();
			foreach (CharacterAttribute attribute in attributes)
				if (attribute.name == statName)
					return attribute;
			return null;
		}
	}

	public CharacterAttributeScaled GetScaled(InvStat.Identifier id)
	{
		return this[id] as CharacterAttributeScaled;
	}

	public void Load()
	{
		foreach (CharacterAttribute attribute in attributes)
			attribute.Load();
	}

	public void Save()
	{
		foreach (CharacterAttribute attribute in attributes)
			attribute.Save();
	}

	/// <summary>
	/// Drops every modifier's share, so the talents can be activated afresh.
	/// </summary>
	public void Refresh()
	{
		foreach (CharacterAttribute attribute in attributes)
			attribute.maxValue = attribute.baseMaxValue;
	}
}
