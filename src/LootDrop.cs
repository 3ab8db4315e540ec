/*
 * Drop settings that spawn the prefab with probability chance, passing count to it.
 */
using System;
using UnityEngine;

[Serializable]
public class LootDrop {
    public GameObject prefab;
    public float chance;
    public int count = 1;

	public bool AttemptDrop( Transform trans ) {
		return AttemptDrop( trans.position, trans.rotation );
	}

	public bool AttemptDrop( Vector3 position, Quaternion rotation ) {
		Debug.Log("Attempt drop of "+prefab.name+" with chance: "+(chance*100f)+"%");
		// Random.value lies in [0,1], so a chance of 0.25 drops on about a quarter of attempts and
		// a chance of 0 drops nothing.
		if ( UnityEngine.Random.value < chance ) {
			GameObject gameObject = (GameObject)GameObject.Instantiate(prefab, position+(UnityEngine.Random.insideUnitSphere*0.3f), rotation);
			gameObject.SendMessage("SetCount", count);
			gameObject.SendMessage("SetPickup", true);
			Debug.Log(prefab.name+" dropped!");

			return true;
		}
		return false;
	}

}
