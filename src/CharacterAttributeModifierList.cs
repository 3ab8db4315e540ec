/*
 * Groups attribute modifiers so that one Activate or Deactivate call is passed to each entry, in
 * array order.
 */
using UnityEngine;

public class CharacterAttributeModifierList : CharacterAttributeModifierBase
{
	public CharacterAttributeModifier[] modifiers;
	
	public override void Activate()
	{
		foreach (CharacterAttributeModifier modifier in modifiers)
			modifier.Activate();
	}
	
	public override void Deactivate()
	{
		foreach (CharacterAttributeModifier modifier in modifiers)
			modifier.Deactivate();
	}
}
