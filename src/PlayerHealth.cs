using UnityEngine;

/// <summary>
/// The player's health is the Health attribute of the character's attributes. Damage is ignored
/// while the player is unhittable (teleporting) or immortal for a while (mounting); an enemy's hit
/// goes to the equipped shield first. Death shows the die panel, costs half the experience and
/// resets a hardcore world; the die panel's button brings the player back, or leaves a hardcore
/// world for the menu.
/// </summary>
public class PlayerHealth : HealthBase
{
	public CharacterAttributeList attributes;
	public bool vibrateWhenHit;
	public bool hittable = true;
	public Shield equippedShield;

	float immortalUntil;
	bool dead;
	HardcoreMode hardcore;

	CharacterAttributeScaled health
	{
		get { return attributes.GetScaled(InvStat.Identifier.Health); }
	}

	protected override void Start()
	{
		base.Start();
		// Every change counts, also drowning and other direct changes of the attribute.
		health.OnValueChanged += CheckDeath;
		hardcore = gameObject.AddComponent<HardcoreMode>();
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
		if (adj < 0 && vibrateWhenHit)
			Handheld.Vibrate();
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
		if (dead && !wasDead) {
			ActivateOnDeath();
			GameObject.FindWithTag("Settings").SendMessage("DiePanel", string.Empty);
			GetComponent<Experience>().LostExp();
			// HardcoreMode turns itself off outside hardcore worlds. The world stops and the autosave
			// ends first, so nothing writes the deleted world back.
			if (hardcore.enabled) {
				GetComponent<PlayerStateSave>().autoSave = false;
				MasterDatabase.instance.terrain.world.Stop();
				hardcore.HardcoreReset();
			}
		}
	}

	// Sent by the die panel's button; a hardcore world is gone, so it leaves for the menu unsaved.
	void Revive()
	{
		if (hardcore.enabled) {
			GameObject.FindWithTag("Settings").SendMessage("ExitToMenuWithoutSaving");
			return;
		}
		health.value = health.maxValue;
		SendMessage("Respawn");
		GameObject.FindWithTag("Settings").GetComponent<Inventory>().GameMode();
		foreach (FadeDie fade in FindObjectsOfType(typeof(FadeDie)))
			fade.FadeBack(2);
	}
}
