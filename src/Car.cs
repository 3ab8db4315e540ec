using UnityEngine;

// Vehicle whose coal counter (a HUD object handed over by VehicleTool) shows while it is driven.
public class Car : Vehicle
{
	private GameObject coalCount;

	public void AssignCount(GameObject countObj)
	{
		coalCount = countObj;
	}

	protected override void OnMount()
	{
		base.OnMount();
		if (mounted && coalCount != null)
			coalCount.SetActive(true);
	}

	protected override void UnMount()
	{
		base.UnMount();
		if (coalCount != null)
			coalCount.SetActive(false);
	}
}
