/*
 * Scales a mob by its distance from the world origin, one frame after it starts. The distance sets
 * a level, and the level sets geometric multipliers for health, attack damage, experience gained
 * and size. The name label shows the level, tinted by comparison with the player's level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MobLvl : MonoBehaviour {
	Health health;
	BehaviourController behave;

	public int lvl = 1;

	public int minLvl = 1;
	public int maxLvl = 50;
	public float minLvlDistance = 200;
	public float maxLvlDistance = 2000;

	public float minStrModifier=0.1f;
	public float maxStrModifier=2;
	public float minExpModifier=1;
	public float maxExpModifier=4;
	public float minSizeModifier=0.5f;
	public float maxSizeModifier=2;

	float lvlStrModifier=1, lvlExpModifier=1, sizeModifier=1;

	string color = string.Empty;
	int playerLvl;

	IEnumerator Start() {
		yield return new WaitForEndOfFrame();
		Calculate();
	}

	void Calculate() {
		var distance = Vector3.Distance(gameObject.transform.position, Vector3.zero);

		if (distance<minLvlDistance) {
			lvl = minLvl;
		} else if (distance>maxLvlDistance) {
			lvl = maxLvl;
		} else {
			// Linear between the distance bounds: with the defaults, distance 1100 gives
			// (900/1800)*49+1 = 25.5, truncated to 25.
			lvl = (int) ((distance-minLvlDistance)/(maxLvlDistance-minLvlDistance)*(maxLvl-minLvl)+minLvl);
		}

		if (lvl > maxLvl) lvl = maxLvl;
		if (lvl < minLvl) lvl = minLvl;

		// The per-level ratio makes the modifier reach its maximum when lvl equals maxLvl: with
		// the defaults the ratio is 20^(1/50), and lvl 50 gives 0.1*20 = 2.
		var strFactor = Mathf.Pow( maxStrModifier/minStrModifier, 1f/maxLvl );
		var expFactor = Mathf.Pow( maxExpModifier/minExpModifier, 1f/maxLvl );

		lvlStrModifier = minStrModifier*Mathf.Pow( strFactor, lvl );
		// The extra 0.1 scales experience to roughly 0.1 to 0.4 over the default range, and the
		// gain below is floored at 1.
		lvlExpModifier = minExpModifier*Mathf.Pow( expFactor, lvl )*0.1f;

		playerLvl = GameObject.FindGameObjectWithTag("Player").GetComponent<Experience>().curLvl;

		// Green when the mob is more than 5 levels below the player, amber within 5 levels either
		// way, red when more than 5 above.
		if (playerLvl-5 > lvl) {
			color = "[00FF00]";
		} else if ((playerLvl-5 <= lvl) && (playerLvl+5 >= lvl)) {
			color = "[FFCC00]";
		} else if (playerLvl+5 < lvl) {
			color = "[FF0000]";
		}

		health = gameObject.GetComponent<Health>();
		behave = gameObject.GetComponent<BehaviourController>();

		health.NameLabel.pivot = UIWidget.Pivot.Bottom;
		health.NameLabel.text = health.GetName()+"\n"+color+lvl+" lvl";
		health.maxHealth = health.maxHealth*lvlStrModifier;
		health.curHealth = health.maxHealth;
		health.UpdateBars();
		behave.attackDamage = behave.attackDamage*lvlStrModifier;
		behave.experienceGain = Mathf.Max((int)(behave.experienceGain*lvlExpModifier), 1);

		var sizeModFactor = Mathf.Pow( maxSizeModifier/minSizeModifier, 1f/maxLvl );
		sizeModifier = minSizeModifier*Mathf.Pow( sizeModFactor, lvl );
		var newSize = transform.localScale.x * sizeModifier;
		transform.localScale = new Vector3(newSize, newSize, newSize);
	}
}
