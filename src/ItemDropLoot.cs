/*
 * Wraps a LootDrop whose chance can come from a NumberExperiment. On enable it activates the
 * experiment right away, or, if ABTestingManager reports disabled status, waits for OnInit and
 * then unsubscribes. Disabling unsubscribes and deactivates the experiment.
 */
using UnityEngine;

public class ItemDropLoot : MonoBehaviour {

	public LootDrop lootDrop;
	public NumberExperiment number;

	public void OnEnable() {
		if ( ABTestingManager.StatusDisabled ) {
			ABTestingManager.OnInit+=Init;
		} else {
			Activate();
		}
	}

	public void OnDisable() {
		ABTestingManager.OnInit-=Init;
		if (number!=null) {
			number.Deactivate();
		}
	}

	void Init() {
		Activate();
		ABTestingManager.OnInit-=Init;
	}

	void Activate() {
		if (number==null)
			number = GetComponent<NumberExperiment>();

		if (number!=null) {
			number.Activate();
			lootDrop.chance = number.Value;
		}
	}

	public virtual bool AttemptDrop( Transform trans ) {
		return lootDrop.AttemptDrop( trans );
	}

	public virtual bool AttemptDrop( Vector3 position, Quaternion rotation ) {
		return lootDrop.AttemptDrop( position, rotation );
	}
}
