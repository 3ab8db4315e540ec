// A stat that an item gives (armor, damage...); the identifiers are also the character's attributes.
[System.Serializable]
public class InvStat
{
	public enum Identifier
	{
		Health,
		HealthRegen,
		Mana,
		ManaRegen,
		Breath,
		BreathRegen,
		Armor,
		MagicDamage,
		SwordDamage,
		BowDamage,
		BowForce,
		GunDamage,
		LootDistance,
		Speed,
		FlySpeed,
		DigSpeed,
	}
}
