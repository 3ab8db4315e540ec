/*
 * Regenerates a scaled attribute every tick seconds by basis.maxValue times tick, capped at the
 * attribute's maxValue. tick is static, so one setting governs every instance, and a tick of zero
 * or less starts nothing.
 */
using System.Collections;
using UnityEngine;

public class ModifyAttributeRegenBasis : CharacterAttributeModifierBasis
{
	public static float tick = 1;
	IEnumerator running;

	public override void Activate()
	{
        if (tick > 0)
			StartCoroutine(running = Apply());
	}
	
	private IEnumerator Apply()
	{
		CharacterAttributeScaled attr = attribute as CharacterAttributeScaled;
		while(true)
		{
			yield return new WaitForSeconds(tick);
			float result = attr.value + basis.maxValue * tick;
			if (result < attr.maxValue)
				attr.value = result;
			else
                attr.value = attr.maxValue;
		}
	}
	
	public override void Deactivate()
	{
		StopCoroutine(running);
	}
}
