using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Blocksters.Terrain;

// The bed list (with bedStaff) or the world list (with worldStaff) of the teleport staffs: as it
// opens, one copy of the template per bed of the world or per world folder; the template's button
// sends OnClickItem here, which calls the staff with that bed or world.
public class TeleportList : MonoBehaviour
{
	public UILabel template;
	public TeleportTool bedStaff;
	public WorldTeleportTool worldStaff;

	private List<GameObject> entries = new List<GameObject>();
	private IList<Bed> beds;

	void OnEnable()
	{
		foreach (GameObject entry in entries)
			Destroy(entry);
		entries.Clear();
		if (bedStaff != null)
		{
			beds = MasterDatabase.instance.terrain.world.GetBeds();
			foreach (Bed bed in beds)
				Add(bed.name);
		}
		else
		{
			foreach (DirectoryInfo world in new DirectoryInfo(WorldManager.WorldsFolder()).GetDirectories())
				Add(world.Name);
		}
		SendMessage("Reposition", SendMessageOptions.DontRequireReceiver);
	}

	void Add(string text)
	{
		UILabel label = (UILabel)Instantiate(template);
		label.transform.parent = transform;
		label.transform.localScale = template.transform.localScale;
		label.text = text;
		entries.Add(label.gameObject);
	}

	void OnClickItem(GameObject entry)
	{
		if (bedStaff != null)
			bedStaff.TeleportToBed(beds[entries.IndexOf(entry)]);
		else
			worldStaff.TeleportTo(entry.GetComponent<UILabel>().text);
	}
}
