/*
 * Lists the character files in the remote "characters" folder as clickable labels, and downloads a
 * clicked one into the local characters folder. The list is rebuilt each time the component is
 * enabled and on each LoginEvent, and it is emptied on LogoutEvent. The handlers are removed in
 * OnDisable, so a disabled list is not rebuilt.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using Boxit;

public class ListAvailableChars : MonoBehaviour {
	public GameObject myWindow;
	public BoxitClient client;
	public MenuActions menuActions;
	public DropboxLogin dropboxLogin;
	public UILabel template;

	void OnEnable() {
		Refresh();
		dropboxLogin.LoginEvent += Refresh;
		dropboxLogin.LogoutEvent += Clear;
	}

	void OnDisable() {
		dropboxLogin.LoginEvent -= Refresh;
		dropboxLogin.LogoutEvent -= Clear;
	}

	void Refresh() {
		if (client.IsLinked) {
			StartCoroutine(client.GetMetaData(ROOT.SANDBOX, "characters", Success, Failure));
		}
		else {
			Clear();
		}
	}

	void Clear() {
		for (int i = 0; i < transform.childCount; i++) {
			Transform child = transform.GetChild(i);
			child.gameObject.SetActive(false);
			// Destroy is deferred until the end of the frame, so childCount stays the same during
			// this loop, and deactivating the child first hides it at once.
			Destroy(child.gameObject);
		}		
	}

	// Metadata operation success
	void Success( MetaData metadata ) {
		Debug.Log( "Retrieved characters metadata" );

		Clear();

		foreach( MetaData server_item in metadata.Contents ) {
			UILabel new_Label = (UILabel)Instantiate(template); 
			new_Label.transform.parent = transform;
			// A remote entry "/characters/hero.chr" becomes the label "hero", and OnClickItem
			// later passes that text back as the character name.
			new_Label.text = Path.GetFileNameWithoutExtension(server_item.Path);
			new_Label.transform.localScale = new Vector3(40,40,1);
			new_Label.transform.localPosition = Vector3.zero;
		}
		
		SendMessage("Reposition");
	}
	
	// Metadata operation failed
	void Failure( string error ) {
		Debug.LogError( error );
	}

	public void OnClickItem(GameObject go) {
		Debug.Log( "Clicked game object " + go.name);
		StartCoroutine( DownloadChar( go.GetComponent<UILabel>().text ) );
	}

	IEnumerator DownloadChar( string charName ) {
		Debug.Log("Downloading char " + charName);
		
		string charPath = GetCharPath(charName);
		string remoteCharPath = GetRemoteCharPath(charName);
		
		string charsFolder = Path.Combine(Application.persistentDataPath, "characters");
		Directory.CreateDirectory(charsFolder);

		bool succeed = false;
		IEnumerator syncYield = client.DownloadFile(ROOT.SANDBOX, remoteCharPath, charPath, (m) => {
				succeed = true;
			}, (error) => {
				myWindow.SetActive(false);
				menuActions.Confirm(T.UI("Failed to download {0}, {1}", charName, error), () => { myWindow.SetActive(true); });
				Debug.Log (error);
			});
		while(syncYield.MoveNext()) yield return syncYield.Current;
		
		// On failure the error callback has already shown its own dialog, so the method stops here
		// and skips the success message.
		if (!succeed) {
			yield break;
		}

		myWindow.SetActive(false);
		menuActions.Confirm(T.UI("Successfully downloaded character {0}", charName), () => { myWindow.SetActive(true); });
	}

	private string GetCharPath(string charName) {
		var charsFolder = Path.Combine(Application.persistentDataPath, "characters");
		return Path.Combine(charsFolder, charName + ".chr");
	}

	private string GetRemoteCharPath(string charName) {
		return "/characters/" + charName + ".chr";
	}
}
