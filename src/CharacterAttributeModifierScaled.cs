/*
 * Abstract modifier base that pairs a scaled attribute with a float amount.
 */
using UnityEngine;

public abstract class CharacterAttributeModifierScaled : CharacterAttributeModifierBase {
	public CharacterAttributeScaled attribute;
	public float value;
}
