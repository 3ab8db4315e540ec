using System.Collections;
using UnityEngine;

// Calls out one creature at a time: prefab is the one that is out, null while none is.
public class Summoner : MonoBehaviour
{
	public GameObject summon;
	public GameObject prefab;
	public bool canRevive;
	public bool isDead;

	public IEnumerator Spawn(Vector3 position, Quaternion rotation)
	{
		yield return new WaitForEndOfFrame();
		prefab = (GameObject)Instantiate(summon, position, rotation);
		PetNames.current = prefab.GetComponent<Hunger>().type;
		isDead = false;
	}

	// Sends the creature that is out away.
	public void UseButton()
	{
		if (prefab != null) {
			Destroy(prefab);
			prefab = null;
		}
	}
}
