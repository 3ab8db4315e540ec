/*
 * Startup entry for talents: it loads the attribute list and each tree, then refreshes the
 * attribute list before each tree activates its tiers' modifiers.
 */
using UnityEngine;

public class TalentRoot : MonoBehaviour {
	public CharacterAttributeList attributes;
	public TalentTree[] trees;
	public InvEquipment equipment;

	private void Start ()
	{
		Load ();
		Refresh ();
	}
	
	public void Load()
	{
		attributes.Load();
		foreach (TalentTree tree in trees)
			tree.Load ();
	}

	public void Save()
	{
		attributes.Save();
		foreach (TalentTree tree in trees)
			tree.Save();
	}

	public void Refresh()
	{
		attributes.Refresh();
		foreach (TalentTree tree in trees)
			tree.Activate ();
	}
}
