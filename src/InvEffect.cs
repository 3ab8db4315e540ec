/*
 * Describes one item effect as an identifier, a modifier, an amount and a duration, and applies it
 * to game objects. Apply switches on the identifier to run damage, attribute, hunger or time-slow
 * handlers; the overload with a location adds radial damage and block destruction and otherwise
 * falls back to it. Effects with a positive duration run as coroutines started on the target's
 * health component, and before adding one the code asks that component for a timed effect already
 * found for this effect, then resets or replaces it.
 */
using UnityEngine;
using System;
using MiniJSON;
using System.Linq;
using Blocksters.MathLib;
using Blocksters.Terrain;
using Blocksters.Terrain.chunk;
using System.Collections.Generic;
using System.Collections;

[System.Serializable]
public class InvEffect
{
	/// <summary>
	/// Values fall into ranges that start at the upper-case marker entries; the markers have no
	/// case in Apply.
	/// </summary>
	public enum Identifier : byte
	{
		None = 0,

		DAMAGE_TYPES = 1,
		NormalDamage = 2,
        FireMagic = 3,
        EarthMagic = 4,
        LightningMagic = 5,
        DarkMagic = 6,
		PoisonDamage = 7,
		AcidDamage = 8,
        HealingMagic = 9,
        SwordDamage = 10,
        BowDamage = 11,
        GunDamage = 12,
        Magic = 13,
		RadialDamage = 14,
		AllergyDamage = 15,
		Fire = 16,
		DragonWrath = 17,
		Mount = 18,
		Bleed = 19,

		ATTRIBUTE_TYPES = 25,
        HealthMagic = 26,
        HealthRegenMagic = 27,
        ManaMagic = 28,
        ManaRegenMagic = 29,
        BreathMagic = 30,
        HungerMagic = 31,
		Armor = 32,
		BreathRegenMagic = 33,

		SKILL_TYPES = 50,
		Speed = 51,
		FlySpeed = 52,
		SwimSpeed = 53,
        LootDistance = 54,
        JumpHeight = 55,

        ACTION_TYPES = 75,
        SlowTime = 76,
		Explode = 77,

        MISC_TYPES = 100,
        Energy = 101,
		Gravity = 102,
		WaterGravity = 103,

		/// <summary>
		/// Keeping every identifier at 127 or below leaves the top bit of a byte free for GetKey.
		/// </summary>
		MAX_TYPES = 127,
	}

	public enum Modifier : byte
	{
		Added = 0, // Absolute value added.
		Percent = 1, // Value will be a percentage relative to some global attribute such as character max damage.
		/// <summary>
		/// Constant and Value are other names for Added, so all three compare equal.
		/// </summary>
		Constant = Added,
		Value = Added,
	}

    public Identifier   id;
    public Modifier     modifier;
    public float        amount;
    public float        duration;

    /// <summary>
    /// Shared by every timed damage effect: each tick deals one share of the damage, then waits
    /// this many seconds.
    /// </summary>
    public static float tick = 1.0f; // How often timed damage is applied.

	/// <summary>
	/// Puts the identifier in the low seven bits and the modifier in the top bit, so FindEffect can
	/// match by one byte. FireMagic (3) gives 3 with Added and 131 with Percent.
	/// </summary>
	public static byte GetKey(Identifier id, Modifier mod)
	{
		return (byte)((byte)id + ((byte)mod << 7));
	}

    /// <summary>
    /// A sign of -1 turns the sum into damage and 1 into healing. For a player user, amount 5
    /// and a max stat of 10 give -15. Any other user gives -amount.
    /// </summary>
    private void ApplyDamageStat(GameObject user, GameObject target, InvStat.Identifier id, float sign = -1.0f)
    {
		PlayerHealth healthUser = user.GetComponent<PlayerHealth>();
		if (healthUser != null)
			ApplyDamage(user, target, sign * (amount + healthUser.attributes[id].maxValue), duration);
		else
			ApplyDamage(user, target, sign * amount, duration);
    }

	public void Apply(GameObject user, GameObject target)
	{
		// Identifiers with no case here, such as Bleed, Mount or Explode, do nothing.
		switch (id)
		{
        case Identifier.FireMagic:
        case Identifier.EarthMagic:
        case Identifier.LightningMagic:
        case Identifier.DarkMagic:
        case Identifier.Magic:
            ApplyDamageStat(user, target, InvStat.Identifier.MagicDamage);
                break;
		case Identifier.PoisonDamage:
			ApplyDamage(user, target, -amount, duration);
			break;
		case Identifier.NormalDamage:
		case Identifier.AcidDamage:
		case Identifier.AllergyDamage:
			ApplyDamage(user, target, -amount, duration);
			break;
        case Identifier.HealingMagic:
                ApplyDamageStat(user, target, InvStat.Identifier.MagicDamage, 1.0f);
			break;
        case Identifier.SwordDamage:
                ApplyDamageStat(user, target, InvStat.Identifier.SwordDamage);
            break;
        case Identifier.BowDamage:
                ApplyDamageStat(user, target, InvStat.Identifier.BowDamage);
                break;
        case Identifier.GunDamage:
                ApplyDamageStat(user, target, InvStat.Identifier.GunDamage);
            break;
        // Attributes
        case Identifier.HealthMagic:
			ApplyDamage(user, target, amount, duration);
			break;
		case Identifier.HealthRegenMagic:
			ApplyAttribute(user, target, InvStat.Identifier.HealthRegen, amount, duration);
			break;
        case Identifier.ManaMagic:
			ApplyAttributeScaled(user, target, InvStat.Identifier.Mana, amount, duration);
			break;
        case Identifier.ManaRegenMagic:
			ApplyAttribute(user, target, InvStat.Identifier.ManaRegen, amount, duration);
			break;
        case Identifier.BreathMagic:
			ApplyAttributeScaled(user, target, InvStat.Identifier.Breath, amount, duration);
			break;
        case Identifier.BreathRegenMagic:
			ApplyAttribute(user, target, InvStat.Identifier.BreathRegen, amount, duration);
			break;
        case Identifier.HungerMagic:
		
            // Hunger ignores duration and changes at once; with Percent, 0.25 against a maxHunger
            // of 100 adds 25.
            Hunger _hunger = target.GetComponent<Hunger>();
            if (_hunger != null)
            {
            	if (this.modifier == InvEffect.Modifier.Added)
            	{
            		_hunger.AddjustCurrentHunger(amount);
            	}
            	else
            	{
            		_hunger.AddjustCurrentHunger(_hunger.maxHunger * amount);
            	}
            }
            break;
		case Identifier.Armor:
			ApplyAttribute(user, target, InvStat.Identifier.Armor, amount, duration);
			break;
        // Skills things that can't be applied by CharacterBase
        case Identifier.Speed:
			break;
        case Identifier.FlySpeed:
			break;
        case Identifier.SwimSpeed:
			break;
        case Identifier.LootDistance:
			break;
        case Identifier.JumpHeight:
			break;
		
		// Time Slow
		case Identifier.SlowTime:
			// A running slow-time for this effect is told to stop, so its coroutine exits at its
			// next check and leaves the time scale to the new one.
			HealthBase health = target.GetComponent<HealthBase>();
			InvEffectTimed timedEffect = health.FindTimedEffect(this);
			if (timedEffect != null)
				(timedEffect as InvEffectSlowTime).Deactivate();
			health.AddTimedEffect(new InvEffectSlowTime(this, health));
			break;

		// Equipable attributes
		case Identifier.Energy:
			break;
		case Identifier.Gravity:
			break;
		case Identifier.WaterGravity:
			break;
		}
	}

	public void Apply(GameObject user, GameObject target, Vector3 location)
	{
		switch (id)
		{
		// Duration serves as the blast radius and the negated amount as the damage at its centre.
		case Identifier.RadialDamage:
			ApplyRadialDamage(user, location, duration, -amount);
			break;
		case Identifier.Explode:
			DestroyBlocks(location, Mathf.FloorToInt(duration));
			break;
		// Every other identifier goes through the two-argument Apply.
		default:
			Apply(user, target);
			break;
		}
	}

	private void ApplyDamage(GameObject user, GameObject target, float damage, float duration = 0.0f)
	{
		// If either user or target lacks a health component, nothing happens.
		HealthBase userHealth = user.GetComponent<HealthBase>();
		
		if (userHealth == null)
			return;
		
		HealthBase targetHealth = target.GetComponent<HealthBase>();
		
		if (targetHealth == null)
			return;

		// A timed hit already running for this effect only has its timer reset; the timed path
		// passes damage without Percent scaling.
		if (duration > 0.0f)
		{
			InvEffectTimed timedEffect = targetHealth.FindTimedEffect(this);
			if (timedEffect != null)
				(timedEffect as InvEffectTimedDamage).ResetTimer();
			else
				targetHealth.AddTimedEffect(new InvEffectTimedDamage(this, damage, targetHealth, userHealth is PlayerHealth));
		}
		else 
		{
			// With Percent the amount is a fraction of the target's maximum health: -0.1 against
			// 200 deals -20.
			if (modifier == Modifier.Added)
				targetHealth.Attacked(damage, userHealth is PlayerHealth, id);
			else
				targetHealth.Attacked(damage * targetHealth.GetMaxHealth(), userHealth is PlayerHealth, id);
		}
	}

	void ApplyRadialDamage(GameObject user, Vector3 location, float radius, float damage)
	{
		HealthBase userHealth = user.GetComponent<HealthBase>();
		bool isUserPlayer = userHealth != null && (userHealth is PlayerHealth);

		// Distance is measured to the nearest point of each collider's bounds.
		Collider[] colliders = Physics.OverlapSphere(location, radius);
		foreach (var c in colliders) 
		{
			var closestPoint = c.ClosestPointOnBounds(location);
			var dist = Vector3.Distance(closestPoint, location);
			// Damage falls off linearly to zero at the edge: radius 4, distance 1 and damage -20
			// give (1 - 0.25) * -20 = -15.
			float falloffDamage = (1f - Mathf.Clamp01 (dist / radius)) * damage;

			HealthBase targetHealth = c.GetComponent<HealthBase>();
			if (targetHealth == null)
				continue;
			targetHealth.Attacked(falloffDamage, isUserPlayer, Identifier.NormalDamage);
		}
	}

	void ApplyAttributeScaled(GameObject user, GameObject target, InvStat.Identifier attribute, float amount, float duration)
	{
		PlayerHealth healthTarget = target.GetComponent<PlayerHealth>();
		if (healthTarget != null)
		{
			CharacterAttributeScaled attr = healthTarget.attributes.GetScaled(attribute);
			// Timed changes add the raw amount whatever the modifier; instant Percent changes
			// scale by the maximum, so 0.5 of 100 adds 50.
			if (duration > 0.0f)
			{
				healthTarget.StartCoroutine(ApplyAttributeScaledTimed(attr));
			}
			else
			{
				if (modifier == Modifier.Added)
					attr.value += amount;
				else
					attr.value += amount * attr.maxValue;
			}
		}
	}

	/// <summary>
	/// Adds the effect's own amount to the current value and takes the same amount back after
	/// duration seconds.
	/// </summary>
	IEnumerator ApplyAttributeScaledTimed(CharacterAttributeScaled attr)
	{
		attr.value += amount;
		yield return new WaitForSeconds(duration);
		attr.value -= amount;
	}

	void ApplyAttribute(GameObject user, GameObject target, InvStat.Identifier attribute, float amount, float duration)
	{
		PlayerHealth healthTarget = target.GetComponent<PlayerHealth>();
		if (healthTarget != null)
		{
			CharacterAttribute attr = healthTarget.attributes[attribute];
			if (duration > 0.0f)
			{
				healthTarget.StartCoroutine(ApplyAttributeTimed(attr));
			}
			else
			{
				// An instant change raises the base maximum for good, while a timed one raises the
				// maximum only until its coroutine undoes it.
				attr.baseMaxValue += amount;
			}
		}
	}

	IEnumerator ApplyAttributeTimed(CharacterAttribute attr)
	{
		attr.maxValue += amount;
		yield return new WaitForSeconds(duration);
		attr.maxValue -= amount;
	}

	void DestroyBlocks(Vector3 location, int radius)
	{
		int locX = Mathf.FloorToInt(location.x);
		int locY = Mathf.FloorToInt(location.y);
		int locZ = Mathf.FloorToInt(location.z);
		Dictionary<Vector3i, Block> results = new Dictionary<Vector3i, Block>(new Vector3iEqualityComparer());

		// Adding 2 rounds the sphere out: for radius 2 the limit is 6, so offset (2,1,0) at 5 is
		// cleared but (2,1,1) at 6 is not. Radius 0 clears only the centre block.
		int sqrRadius = radius * radius + 2;
		for (int i = -radius; i <= radius; ++i)
		{
			for (int j = -radius; j <= radius; ++j)
			{
				for (int k = -radius; k <= radius; ++k)
				{
					float sqrDist = new Vector3(i, j, k).sqrMagnitude;
					if(sqrDist < sqrRadius)
					{
						// Each offset is visited once, so Add never meets a duplicate key.
						results.Add(new Vector3i(i + locX, j + locY, k + locZ), new Block(BlockTypes.None));
					}
					
				}
			}
		}
		// All cells go to the world in one Modify call; a negative radius sends an empty
		// dictionary.
		MasterDatabase.instance.terrain.world.Modify(results);
	}

}

/// <summary>
/// Base for effects that run over time: holds the effect, an active flag and a stop request that a
/// subclass coroutine reads after each wait.
/// </summary>
public class InvEffectTimed
{
	public InvEffect effect;

	protected bool _isActive = false;
	protected bool _stopEffect = false;

	public bool isActive { get {return _isActive; } }

	public event Action<InvEffectTimed> OnComplete;

	public InvEffectTimed(InvEffect effect)
	{
		this.effect = effect;
	}

	public void Deactivate()
	{
		_stopEffect = true;
	}

	/// <summary>
	/// Raises OnComplete with the given effect; subclasses pass themselves when they finish or
	/// stop.
	/// </summary>
	public void ActivateComplete(InvEffectTimed effect)
	{
		if (this.OnComplete != null)
			this.OnComplete(effect);
	}
}

public class InvEffectTimedDamage : InvEffectTimed
{
	protected float timer;
	
	public InvEffectTimedDamage(InvEffect effect, float damage, HealthBase health, bool player)
	: base(effect)
	{
		timer = effect.duration;
		// Total damage is split per tick: -10 over 5 seconds with a tick of 1 gives -2 per tick.
		health.StartCoroutine(ApplyTimedDamage(damage / effect.duration * InvEffect.tick, health, player)); // Some effects tick rate
	}

	public void ResetTimer()
	{
		// Brings a running effect back to its full duration without restarting the coroutine.
		timer = effect.duration;
	}
	
	/// <summary>
	/// Hits once before the first wait, so the -2 example hits at timer 5, 4, 3, 2 and 1, totalling
	/// -10.
	/// </summary>
	private IEnumerator ApplyTimedDamage(float damage, HealthBase health, bool player)
	{
		_isActive = true;

		while (health != null && 
		       !health.IsDead() &&
		       timer > 0.0f )
		{
			health.Attacked (damage, player, effect.id);
			
			yield return new WaitForSeconds(InvEffect.tick);
			
			// A stop request is cleared and ends the loop; OnComplete is still raised.
			if (_stopEffect)
			{
				_stopEffect = false;
				break;
			}
			
			timer -= InvEffect.tick;
		}

		_isActive = false;

		ActivateComplete(this);
	}
}

public class InvEffectSlowTime : InvEffectTimed
{
	public InvEffectSlowTime(InvEffect effect, HealthBase health)
		: base(effect)
	{
		health.StartCoroutine(SlowTime());
	}

	/// <summary>
	/// Lowers the time scale by amount per step down to 0.5, holds for duration, then raises it the
	/// same way back to 1; amount is also the wait between steps. An amount of 0.1 from 1.0 takes
	/// five steps to reach 0.5.
	/// </summary>
	private IEnumerator SlowTime()
	{
		while (Time.timeScale > 0.5f)
		{
			Time.timeScale = Mathf.Max(Time.timeScale - effect.amount, 0.5f);
			yield return new WaitForSeconds(effect.amount);

			if (_stopEffect)
			{
				StopEffect();
				yield break;
			}
		}
		yield return new WaitForSeconds(effect.duration);
		if (_stopEffect)
		{
			StopEffect();
			yield break;
		}
		while (Time.timeScale < 1)
		{
			Time.timeScale = Mathf.Min(Time.timeScale + effect.amount, 1);
			yield return new WaitForSeconds(effect.amount);

			if (_stopEffect)
			{
				StopEffect();
				yield break;
			}
		}
		Time.timeScale = 1.0f;

		ActivateComplete(this);
	}


	private void StopEffect()
	{
		_stopEffect = false;
		// A stop comes from a newer slow-time, which holds the time scale from then on, so it is
		// left as it is. OnComplete is still raised.
		ActivateComplete(this);
	}
}
