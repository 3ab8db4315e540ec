/// <summary>
/// Modifier that raises an attribute's maxValue by a flat amount while active.
/// </summary>
public class ModifyAttributeAdd : CharacterAttributeModifier
{
	public override void Activate()
	{
		attribute.maxValue += value;
	}

	public override void Deactivate()
	{
		attribute.maxValue -= value;
	}
}
