/// <summary>
/// Adds a flat amount to the current value; Deactivate takes it back.
/// </summary>
public class ModifyAttributeScaledAdd : CharacterAttributeModifierScaled
{
	public override void Activate()
	{
		CharacterAttributeScaled attr = attribute;
		attr.value += value;
	}

	public override void Deactivate()
	{
		CharacterAttributeScaled attr = attribute;
		attr.value -= value;
	}
}
