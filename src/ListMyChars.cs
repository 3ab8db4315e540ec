/*
 * Lists the characters that CharPrefs reports as labels in a table, and uploads a clicked one from
 * the local characters folder to the remote one. The list is rebuilt each time the component is
 * enabled. Each upload ends with a confirmation dialog that hides this window until the dialog is
 * dismissed.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using Boxit;

public class ListMyChars : MonoBehaviour {
	public BoxitClient client;
	public GameObject myWindow;
	public MenuActions menuActions;
	public UILabel template;
	public UITable table;
	
	void OnEnable() {
		Refresh();
	}
	
	void Clear() {
		for (int i = 0; i < table.transform.childCount; i++) {
			Transform child = table.transform.GetChild(i);
			child.gameObject.SetActive(false);
			Destroy(child.gameObject);
		}		
	}
	
	void Refresh() {
		Debug.Log( "Listing local characters" );

		Clear();
		
		var chars = CharPrefs.GetCharacters();
		foreach( string character in chars ) {
			UILabel new_Label = (UILabel)Instantiate(template); 
			new_Label.transform.parent = table.transform;
			new_Label.text = character;
			new_Label.transform.localScale = new Vector3(40,40,1);
			new_Label.transform.localPosition = Vector3.zero;
		}
		
		table.SendMessage("Reposition");
	}

	public void OnClickItem(GameObject go) {
		Debug.Log( "Clicked game object " + go.name);
		
		StartCoroutine( UploadChar( go.GetComponent<UILabel>().text ) ); 
	}
	
	private string GetCharPath(string charName) {
		var charsFolder = Path.Combine(Application.persistentDataPath, "characters");
		return Path.Combine(charsFolder, charName + ".chr");
	}
	
	/// <summary>
	/// For "hero" this gives "/characters/hero.chr", which has the same file name that GetCharPath
	/// builds locally.
	/// </summary>
	private string GetRemoteCharPath(string charName) {
		return "/characters/" + charName + ".chr";
	}
	
	/// <summary>
	/// This method has no yield, so the log and the path building run as soon as it is called, and
	/// the caller's coroutine drives the client's upload enumerator.
	/// </summary>
	IEnumerator UploadChar( string charName ) {
		Debug.Log("Uploading char " + charName);

		string charPath = GetCharPath(charName);
		string remoteCharPath = GetRemoteCharPath(charName);
		
		// Upload
		return client.UploadFile(ROOT.SANDBOX, charPath, remoteCharPath, (m) => {
				myWindow.SetActive(false);
				menuActions.Confirm(T.UI("Successfully uploaded character {0}", charName), () => { myWindow.SetActive(true); });
			}, (error) => {
				myWindow.SetActive(false);
				menuActions.Confirm(T.UI("Failed to upload {0}, {1}", charName, error), () => { myWindow.SetActive(true); });

				Debug.Log (error);
			});
	}
}
