/// <summary>
/// Attribute that runs its base load and then starts its regen modifier.
/// </summary>
public class CharacterAttributeRegen : CharacterAttribute {
	public ModifyAttributeRegenBasis regen;
	
	public override void Load()
	{
		base.Load();
		regen.Activate();
	}
}
