using System;
using System.Collections.Generic;
using UnityEngine;
using Blocksters.MathLib;

// The scene's registry of shared objects and game-wide events.
public class MasterDatabase : MonoBehaviour
{
	public static MasterDatabase instance;
	// The pending anvil notices by anvil location, so a newer one replaces the older.
	public static Dictionary<Vector3i, Notify.DelayedMessage> anvilLocation = new Dictionary<Vector3i, Notify.DelayedMessage>(new Vector3iEqualityComparer());

	public TerrainLoader terrain;
	public event Action<byte> OnKilledEvent;

	void Awake()
	{
		instance = this;
	}

	public void OnKilled(byte mob)
	{
		if (OnKilledEvent != null)
			OnKilledEvent(mob);
	}

	public void AddAnvil(Vector3i location, Notify.DelayedMessage message)
	{
		RemoveAnvil(location);
		anvilLocation[location] = message;
	}

	public void RemoveAnvil(Vector3i location)
	{
		Notify.DelayedMessage message;
		if (anvilLocation.TryGetValue(location, out message)) {
			Notify.RemoveDelayedNotification(message);
			anvilLocation.Remove(location);
		}
	}
}
