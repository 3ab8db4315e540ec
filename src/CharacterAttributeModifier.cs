/// <summary>
/// Base for modifiers that change an attribute by a value set in the inspector.
/// </summary>
public abstract class CharacterAttributeModifier : CharacterAttributeModifierBase
{
	public CharacterAttribute attribute;
	public float value;
}
