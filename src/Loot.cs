using UnityEngine;

// An item lying in the world; once it is set to be picked up, the player takes it by touching it.
public class Loot : MonoBehaviour
{
	public InvBaseItem item;
	public int count = 1;
	public byte data;
	public bool pickup;

	public void SetCount(int count)
	{
		this.count = count;
	}

	public void SetData(byte data)
	{
		this.data = data;
	}

	public void SetPickup(bool pickup)
	{
		this.pickup = pickup;
	}

	void OnTriggerEnter(Collider other)
	{
		if (!pickup || item == null || !other.gameObject.CompareTag("Player"))
			return;
		var collector = GameObject.FindWithTag("Inventory").GetComponent<InventoryCollector>();
		if (collector.CanCollect(item.name, data, count)) {
			collector.Collect(item.name, data, count);
			Destroy(gameObject);
		}
	}
}
