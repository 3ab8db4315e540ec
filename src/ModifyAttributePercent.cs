/// <summary>
/// Raises maxValue by value times baseMaxValue while active, so 0.1 of 200 adds 20.
/// </summary>
public class ModifyAttributePercent : CharacterAttributeModifier
{
	public override void Activate()
	{
		attribute.maxValue += attribute.baseMaxValue * value;
	}
	
	public override void Deactivate()
	{
		attribute.maxValue -= attribute.baseMaxValue * value;
	}
}
