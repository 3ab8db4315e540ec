using UnityEngine;

/// <summary>
/// Base for modifiers acting on a CharacterAttributeScaled set in the inspector.
/// </summary>
public abstract class CharacterAttributeModifierScaled : MonoBehaviour {
	public CharacterAttributeScaled attribute;
	public float value;
	
	public abstract void Activate();
	public abstract void Deactivate();
}
