using System.Collections.Generic;
using UnityEngine;

// Shows a storage: its slots are bound, in order, to the UI slots below this object.
public class UIItemStorage : MonoBehaviour
{
	public ItemStorage storage;

	private void Start()
	{
		if (this.storage != null)
			this.Refresh();
	}

	public void Refresh()
	{
		List<UIStorageSlot> uiSlots = new List<UIStorageSlot>();
		FindSlots(this.transform, uiSlots);
		int index = 0;
		foreach (ItemSlot slot in this.storage)
		{
			if (index >= uiSlots.Count)
				break;
			uiSlots[index++].Bind(slot);
		}
	}

	private static void FindSlots(Transform parent, List<UIStorageSlot> found)
	{
		for (int i = 0; i < parent.childCount; ++i)
		{
			Transform child = parent.GetChild(i);
			UIStorageSlot slot = child.GetComponent<UIStorageSlot>();
			if (slot != null)
				found.Add(slot);
			FindSlots(child, found);
		}
	}
}
