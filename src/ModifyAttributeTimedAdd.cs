/*
 * Spreads value over seconds instead of adding it at once: every tick it adds value / seconds *
 * tick until the elapsed total reaches seconds.
 */
using UnityEngine;
using System.Collections;

public class ModifyAttributeTimedAdd : ModifyAttributeScaledAdd
{
	public float seconds;
	public float tick = 1;
	IEnumerator running;
	
	public override void Activate()
	{
		if (tick > 0)
			StartCoroutine(running = Apply());
	}

	private IEnumerator Apply()
	{
		CharacterAttributeScaled attr = attribute;
		float timer = 0;
		while (timer < seconds)
		{
			yield return new WaitForSeconds(tick);			
			attr.value += value / seconds * tick;
			timer += tick;
		}
	}

	public override void Deactivate()
	{
		StopCoroutine(running);
	}
}
