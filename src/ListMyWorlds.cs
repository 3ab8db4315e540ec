/*
 * Lists each subfolder of the worlds folder as a label in a table. When a label is clicked, that
 * world's folder is zipped into a tmp directory and the archive is uploaded to the remote worlds
 * folder. The list is rebuilt each time the component is enabled.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;
using Boxit;

public class ListMyWorlds : MonoBehaviour {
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
		Debug.Log( "Listing local worlds" );
		
		Clear();
		
		var worldsFolder = WorldManager.WorldsFolder();
		
		// Each subfolder name is one world.
		foreach( var worldPath in Directory.GetDirectories(worldsFolder) ) {
			UILabel new_Label = (UILabel)Instantiate(template); 
			new_Label.transform.parent = table.transform;
			new_Label.text = Path.GetFileName(worldPath);
			new_Label.transform.localScale = new Vector3(40,40,1);
			new_Label.transform.localPosition = Vector3.zero;
		}

		table.SendMessage("Reposition");
	}

	public void OnClickItem(GameObject go) {
		StartCoroutine( UploadWorld( go.GetComponent<UILabel>().text ) ); 
	}
	
	private string GetWorldPath(string worldName) {
		var worldsFolder = Path.Combine(Application.persistentDataPath, "worlds");
		return Path.Combine(worldsFolder, worldName);
	}
	
	private string GetRemoteWorldPath(string worldName) {
		// For "forest" this gives "/worlds/forest.zip", which has the same file name as the zip
		// that UploadWorld creates.
		return "/worlds/" + worldName + ".zip";
	}
	
	/// <summary>
	/// This method is not an iterator, so the zip is made synchronously when StartCoroutine calls
	/// it, before any upload begins.
	/// </summary>
	IEnumerator UploadWorld( string worldName ) {
		Debug.Log("Uploading world " + worldName);

		string worldPath = GetWorldPath(worldName);
		string remoteWorldPath = GetRemoteWorldPath(worldName);
		string tmpFolder = Path.Combine(Application.persistentDataPath, "tmp");
		Directory.CreateDirectory(tmpFolder);
		string zipPath = Path.Combine(tmpFolder, worldName + ".zip");

		// Zip
		Debug.Log("Compressing directory " + zipPath, this);
		try {
			Zipper.ZipFolder(zipPath, worldPath);
		} catch (NotSupportedException e) {
			Debug.LogError(e, this);
			// If zipping throws NotSupportedException, an empty enumerator is returned, so the
			// coroutine ends at once and nothing is uploaded.
			return new ArrayList().GetEnumerator();
		}
		
		// Upload
		return client.UploadFile(ROOT.SANDBOX, zipPath, remoteWorldPath, (m) => { 
				myWindow.SetActive(false);
				menuActions.Confirm(T.UI("Successfully uploaded world {0}", worldName), () => { myWindow.SetActive(true); });
				// The temporary zip is deleted once the upload has succeeded.
				File.Delete(zipPath);
			}, (error) => {
				myWindow.SetActive(false);
				menuActions.Confirm(T.UI("Failed to upload {0}, {1}", worldName, error), () => { myWindow.SetActive(true); });
				Debug.Log (error);
			});
	}
}
