using UnityEngine;

/// <summary>
/// The player's health is the Health attribute of the character's attributes. Damage is ignored
/// while the player is unhittable (teleporting) or immortal for a while (mounting); an enemy's hit
/// goes to the equipped shield first.
/// </summary>
public class PlayerHealth : HealthBase
{
	public CharacterAttributeList attributes;
	public bool vibrateWhenHit;
	public bool hittable = true;
	public Shield equippedShield;

	float immortalUntil;
	bool dead;

	CharacterAttributeScaled health
	{
		get { return attributes.GetScaled(InvStat.Identifier.Health); }
	}

	protected override void Start()
	{
		base.Start();
		// Every change counts, also drowning and other direct changes of the attribute.
		health.OnValueChanged += CheckDeath;
	}

	public override float GetHealth()
	{
		return health.value;
	}

	public override float GetMaxHealth()
	{
		return health.maxValue;
	}

	public override bool IsDead()
	{
		return health.value <= 0;
	}

	public override void Attacked(float adj, bool player, InvEffect.Identifier type = InvEffect.Identifier.NormalDamage)
	{
		AddjustCurrentHealth(adj);
	}

	public override void AddjustCurrentHealth(float adj)
	{
		if (adj < 0 && (!hittable || Time.time < immortalUntil))
			return;
		health.value += adj;
	}

	public void GetAttacked(float adj, bool player)
	{
		Attacked(adj, player);
	}

	public void ImmortalForSec(float secs)
	{
		immortalUntil = Time.time + secs;
	}

	void Hittable()
	{
		hittable = true;
	}

	// Sent by EnemyAttack.
	void Attack(int adj)
	{
		if (equippedShield != null)
			equippedShield.Protect(adj);
		else
			GetAttacked(adj, false);
	}

	void CheckDeath(float adj)
	{
		bool wasDead = dead;
		dead = health.value <= 0;
		if (dead && !wasDead)
			ActivateOnDeath();
	}
}
