/*
 * Common base of attribute modifiers, which implement Activate and Deactivate.
 */
using UnityEngine;

public abstract class CharacterAttributeModifierBase : MonoBehaviour
{
	public abstract void Activate();
	public abstract void Deactivate();
}
