using System.Collections.Generic;
using UnityEngine;

// The item templates of the scene; every enabled database is searched by name.
public class InvDatabase : MonoBehaviour
{
	// An item as the inspector names it: template name, data and count of items.
	[System.Serializable]
	public class GameItem
	{
		public string name;
		public byte data;
		public int count = 1;
	}

	public List<InvBaseItem> items = new List<InvBaseItem>();

	private static List<InvDatabase> databases = new List<InvDatabase>();

	private void OnEnable()
	{
		databases.Add(this);
	}

	private void OnDisable()
	{
		databases.Remove(this);
	}

	public static InvBaseItem FindByName(string name)
	{
		foreach (InvDatabase database in databases)
			if (database != null)
				foreach (InvBaseItem item in database.items)
					if (item.name == name)
						return item;
		return null;
	}

	// Null when no template has that name.
	public static InvGameItem CreateItem(string name, byte data, int count)
	{
		InvBaseItem baseItem = FindByName(name);
		return baseItem == null ? null : new InvGameItem(baseItem, data, count);
	}

	public static InvGameItem CreateItem(GameItem item)
	{
		return CreateItem(item.name, item.data, item.count);
	}
}
