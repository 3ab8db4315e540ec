using System;
using UnityEngine;
using Blocksters.Terrain.chunk;

/// <summary>
/// The effects that touching a block has on every creature (a creature's own allergies come first).
/// The scene's Allergy object holds them.
/// </summary>
public class Allergy : MonoBehaviour
{
	public enum BlockName { Water, Lava, Swamp, Acid }

	[Serializable]
	public class Effect
	{
		public BlockName type;
		public InvEffect[] effects;
	}

	public Effect[] effects;
	static Allergy current;

	void Awake()
	{
		current = this;
	}

	public static void ApplyEffects(byte blockId, GameObject user, GameObject target)
	{
		if (current == null)
			return;
		foreach (Effect effect in current.effects)
			if (BlockTypes.GetByName(effect.type.ToString()).id == blockId)
				foreach (InvEffect e in effect.effects)
					e.Apply(user, target);
	}
}
