/*
 * Modifier that, while active, adds value times tick to a scaled attribute every tick seconds,
 * which is a rate of value per second.
 */
using System.Collections;
using UnityEngine;

public class ModifyAttributeRegen : CharacterAttributeModifier
{
	public float tick = 1;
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
			attr.value += value * tick;
		}
	}
	
	public override void Deactivate()
	{
		StopCoroutine(running);
	}
}
