/// <summary>
/// Adds value times maxValue to the current value, so 0.25 with a max of 80 adds 20; Deactivate
/// subtracts it.
/// </summary>
public class ModifyAttributeScaledPercent : CharacterAttributeModifier
{
	public override void Activate()
	{
		CharacterAttributeScaled attr = attribute as CharacterAttributeScaled;
		attr.value += attr.maxValue * value;
	}
	
	public override void Deactivate()
	{
		CharacterAttributeScaled attr = attribute as CharacterAttributeScaled;
		attr.value -= attr.maxValue * value;
	}
}
