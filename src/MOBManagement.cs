using System;
using UnityEngine;

// The object tagged MOBManager: the live mobs are its children.
public class MOBManagement : MonoBehaviour
{
	// The nearest active mob to pos that passes the filter, or null.
	public GameObject closest(Vector3 pos, Func<GameObject, bool> filter)
	{
		GameObject best = null;
		float bestSqr = float.MaxValue;
		foreach (Transform child in transform) {
			float sqr = (child.position - pos).sqrMagnitude;
			if (child.gameObject.activeSelf && sqr < bestSqr && filter(child.gameObject)) {
				best = child.gameObject;
				bestSqr = sqr;
			}
		}
		return best;
	}
}
