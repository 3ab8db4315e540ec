/// <summary>
/// Base for modifiers whose amount is another attribute's maxValue (the basis).
/// </summary>
public abstract class CharacterAttributeModifierBasis : CharacterAttributeModifierBase
{
	public CharacterAttribute attribute;
	public CharacterAttribute basis;
}
