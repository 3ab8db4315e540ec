/// <summary>
/// Adds value to the current scaled value; Deactivate subtracts it again.
/// </summary>
public class ModifyAttributeScaledAdd : CharacterAttributeModifierScaled
{
	public override void Activate()
	{
		attribute.value += value;
	}

	public override void Deactivate()
	{
		attribute.value -= value;
	}
}
