/*
 * Holds one custom name per pet type in a static array, indexed by the enum and shared by all
 * instances. Names load from CharPrefs at Start, with a value from T.Mobs as the default. Renaming
 * the current pet saves every name, broadcasts ReloadNames through mobManager, and switches the
 * inventory to game mode.
 */
using UnityEngine;
using System;

public class PetNames : MonoBehaviour {

	public static Type current;
	public GameObject mobManager;
	public UILabel petInputLabel;

	public enum Type {
		/// <summary>
		/// Length is a count sentinel that sizes the array and is skipped when saving and loading.
		/// </summary>
		Dragon, Spider, Alien_Dog, Dog, Cat, Length
	}

	static string[] petNames = new string[(int)Type.Length];

	public void Start() {
		LoadNames();
	}

	public static string GetPetName( Type pet ) {
		return petNames[ (int) pet ];
	}

	public void OnChangePetName() {
	
		petNames[(int)current] = petInputLabel.text;
		SaveNames();
	
		var inventory = GameObject.FindGameObjectWithTag("Settings").GetComponent<Inventory>();
		inventory.GameMode();
	}

	public void SaveNames() {
		Type type;

		foreach (var v in Enum.GetValues(typeof(Type))) {
			type = (Type) v;
			if (type!=Type.Length) CharPrefs.Current().SetString(type.ToString()+"_Name", petNames[(int)type]);
		}

		mobManager.BroadcastMessage("ReloadNames", SendMessageOptions.DontRequireReceiver);
	}

	public void LoadNames() {
		Type type;
		string typeName;

		foreach (var v in Enum.GetValues(typeof(Type))) {
			type = (Type) v;
			if (type!=Type.Length) {
				typeName = type.ToString();
				petNames[(int)type] = CharPrefs.Current().GetString(typeName+"_Name", T.Mobs(typeName+"_Pet"));
			}
		}
	}
}
