/*
 * A usable item for mounting creatures. ActivateObject refuses vehicles, low-level pets, enemies
 * above half health and animals without a Mount, each with a red warning, and passes any other tag
 * to the base Use handling. A target that clears its check while nothing is ridden triggers the
 * collector's Consume, a green notice and OnMount.
 */
using UnityEngine;

public class Saddle : Use
{
	public InventoryCollector collector;
	public GameObject handTool;

	#region implementation
	private static Notify.TimedMessage vehicleWarning;
	private static Notify.TimedMessage petWarning;
	private static Notify.TimedMessage mobWarning;
	private static Notify.TimedMessage enemyWarning;

	private void OnEnable()
	{
		handTool.SetActiveRecursively(true);
		handTool.SendMessage("Enable", SendMessageOptions.DontRequireReceiver);

		// The warnings are static and built on the first enable only, then shared by every Saddle.
		vehicleWarning = vehicleWarning ?? new Notify.TimedMessage(T.UI("Can't mount a vehicle with the Saddle!"), Color.red, 2f);
		petWarning = petWarning ?? new Notify.TimedMessage(T.UI("Can't mount this pet until it reaches lvl 30!"), Color.red, 2f);
		mobWarning = mobWarning ?? new Notify.TimedMessage(T.UI("Can't mount this creature!"), Color.red, 2f);
		enemyWarning = enemyWarning ?? new Notify.TimedMessage(T.UI("Can't mount enemy creature with less than 50% health!"), Color.red, 2f);
	}

	private void OnDisable()
	{
		if (handTool != null)
			handTool.SendMessage("Disable", SendMessageOptions.DontRequireReceiver);
	}

	protected override void ActivateObject(GameObject go)
	{
		if (go.CompareTag("Vehicle"))
		{
			vehicleWarning.Send();
			return;
		}
		if (go.CompareTag("Pet"))
		{
			PetExperience exp = go.GetComponent<PetExperience>();
			// curLvl counts from 0 and the pet's label shows curLvl + 1, so 29 is the shown level 30.
			if (exp.curLvl < 29)
			{
				petWarning.Send();
				return;
			}
		}
		else if (go.CompareTag("Enemy"))
		{
			Health health = go.GetComponent<Health>();
			// An enemy without Health is dropped with no warning.
			if (health == null)
				return;
			float lifePercent = (100f * (health.curHealth / health.maxHealth));
			// Only above 50 percent is refused, so an enemy at exactly half health can be mounted.
			if (lifePercent > 50f)
			{
				enemyWarning.Send();
				return;
			} 
		}
		else if (go.CompareTag("Animal"))
		{
			if (go.GetComponent<Mount>() == null)
			{
				mobWarning.Send();
				return;
			} 
		}
		else
		{
			base.ActivateObject(go);
			return;
		}
		// An already-ridden player gets no message and nothing is consumed.
		if (!PlayerMounted.isMounted)
		{
			if (collector != null)
				collector.Consume();
			Notify.Notification(T.UI("Сreature mounted"), Color.green, 2f);
			// SendMessage reaches Mount.OnMount if the target has one; otherwise nothing happens.
			go.SendMessage("OnMount", SendMessageOptions.DontRequireReceiver);
		}
	}
	#endregion
}
