/*
 * Tracks health for a character and reacts to the blocks it touches. Start subscribes to the
 * controller's touch event, turns the serialized allergy list into a lookup from block type id to
 * effects, and then drops the list. On a touch, at most once per second, the effects for that
 * block id are applied to this object; blocks not in the lookup go to the shared Allergy routine
 * instead. Either path resets the damage timestamp. Timed effects are kept in a set and remove
 * themselves when their OnComplete fires.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Blocksters.Terrain.chunk;

public abstract class HealthBase : MonoBehaviour {

	public TerrainCharacterController controller;
	public event Action OnDeath;

	public abstract float GetHealth();
	public abstract float GetMaxHealth();
	public abstract bool IsDead( );
    public abstract void Attacked(float adj, bool player, InvEffect.Identifier type = InvEffect.Identifier.NormalDamage );
	public abstract void AddjustCurrentHealth( float adj );

	public Allergy.Effect[] allergies;
	protected Dictionary<byte, InvEffect[]> allergyTable;
    private float lastDamage;

	protected virtual void Start() {
		// Uses a controller assigned in the inspector, else the one on this GameObject.
		controller = controller ?? GetComponent<TerrainCharacterController>();
		controller.OnTouching += OnTouch;

		if (allergies.Length>0) {
			allergyTable = new Dictionary<byte, InvEffect[]>();
			foreach (var a in allergies) {
				// Allergy types are matched to blocks by name, so a later entry for the same block
				// type overwrites an earlier one.
				allergyTable[BlockTypes.GetByName(a.type.ToString()).id] = a.effects;
			}
		}

		allergies = null;
	}

	protected void ActivateOnDeath() {
		if ( OnDeath != null ) {
			OnDeath();
		}
	}

	protected HashSet<InvEffectTimed> timedEffects = new HashSet<InvEffectTimed>();
    public InvEffectTimed FindTimedEffect(InvEffect effect) {
		foreach( var i in timedEffects ) {
			if ( i.effect==effect ) {
				return i;
			}
		}
		return null;
	}

	public InvEffectTimed FindTimedEffect(InvEffect.Identifier id, InvEffect.Modifier modifier) {
		foreach( var i in timedEffects ) {
			if ( i.effect.id==id && i.effect.modifier==modifier ) {
				return i;
			}
		}
		return null;
	}

	public void AddTimedEffect( InvEffectTimed effect ) {
		timedEffects.Add( effect );
		effect.OnComplete+=RemoveTimedEffect;
	}

	public void RemoveTimedEffect( InvEffectTimed effect ) {
		timedEffects.Remove( effect );
	}

	private void OnTouch( Block block ) {
		if (Time.time-lastDamage>1f) {
			if (allergyTable!=null) {
				InvEffect[] effects;
				if (allergyTable.TryGetValue(block.type.id, out effects)) {
					foreach (var e in effects) {
						e.Apply( gameObject, gameObject );
					}
					lastDamage = Time.time;
				} else {
					ApplyGlobalAllergy( block );
				}		
			} else {
				ApplyGlobalAllergy( block );
			}
		}
	}

	void ApplyGlobalAllergy(Block block) {
		Allergy.ApplyEffects( block.type.id, gameObject, gameObject );
    	lastDamage = Time.time;
	}
}
