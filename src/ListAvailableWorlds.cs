/*
 * Lists the worlds stored remotely under the app folder's "worlds" path as cloned labels, and
 * downloads a clicked one into local storage. The list reloads when the component is enabled and
 * on each login event. It empties on logout or when the client isn't linked. A click treats the
 * label text as the world name and fetches "/worlds/<name>.zip" into a tmp folder. The zip then
 * replaces the local world folder, and a confirm dialog reports the result while the window is
 * hidden.
 */
using System.Collections;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using Boxit;

public class ListAvailableWorlds : MonoBehaviour 
{
	public GameObject myWindow;
	public BoxitClient client;	
	public MenuActions menuActions;
	public DropboxLogin dropboxLogin;
	public UILabel template;	
	
	void OnEnable()
	{
		Refresh();
		dropboxLogin.LoginEvent += Refresh;
		dropboxLogin.LogoutEvent += Clear;
	}
	
	void OnDisable()
	{
		dropboxLogin.LoginEvent -= Refresh;
		dropboxLogin.LogoutEvent -= Clear;
	}
	
	void Refresh()
	{
		if(client.IsLinked)
		{
			StartCoroutine(client.GetMetaData(ROOT.app_folder, "worlds", Success, Failure));
		}
		else
		{
			Clear();
		}
	}
	
	void Clear()
	{
		// Destroy is deferred to the end of the frame, so childCount does not shrink during this
		// loop; SetActive(false) hides each child right away.
		for(int i=0;i<transform.childCount;i++) 
		{
    		Transform child = transform.GetChild(i);
			child.gameObject.SetActive(false);
			Destroy(child.gameObject);
		}	
	}
	
	void Success(MetaData metadata)
	{		
		Debug.Log("Retrieved worlds metadata");
		Clear();					
		foreach(MetaData child in metadata.Contents)
		{
			var label = (UILabel)Instantiate(template);
		
			label.transform.parent = transform;		
			// Only the file name without extension is shown, so a path ending in "forest.zip"
			// becomes "forest", the same name DownloadWorld later turns back into
			// "/worlds/forest.zip".
			label.text = Path.GetFileNameWithoutExtension(child.Path);
			label.transform.localScale = new Vector3(40,40,1);
			label.transform.localPosition = Vector3.zero;
		}
		SendMessage("Reposition");
	}
	
	void Failure(string error)
	{
		Debug.LogError(error);
	}
	
	public void OnClickItem(GameObject go)
	{
		Debug.Log("Clicked game object " + go.name);
		StartCoroutine(DownloadWorld(go.GetComponent<UILabel>().text));
	}
	
	private IEnumerator DownloadWorld(string worldName)
	{
		Debug.Log("Downloading world " + worldName);

		var worldPath = GetWorldPath(worldName);
		var remoteWorldPath = GetRemoteWorldPath(worldName);
		var tmpPath = Path.Combine(Application.persistentDataPath, "tmp");
		Directory.CreateDirectory(tmpPath);
		var zipPath = Path.Combine(tmpPath, worldName + ".zip");
		
		bool succeed = false;
		
		var syncYield = client.DownloadFile(ROOT.app_folder, remoteWorldPath, zipPath,
			(m) => { succeed = true; },
			(error) => 
			{ 
				Analytics.LogError("downloadfail", error, this.GetType().Name);
				myWindow.SetActive(false); 
				menuActions.Confirm(T.UI("Failed to download {0}, {1}", worldName, error), 
					() => {myWindow.SetActive(true);});
				Debug.Log(error); 
			});
		while(syncYield.MoveNext()) yield return syncYield.Current;
				
		// The failure callback has already shown its dialog, so a failed download leaves the local
		// world folder untouched.
		if(!succeed) yield break;
		
		if(Directory.Exists(worldPath)) { Directory.Delete(worldPath, true); }		
		Zipper.UnzipFolder(zipPath, worldPath);		
		File.Delete(zipPath);
		
		myWindow.SetActive(false); 
		menuActions.Confirm(T.UI("Sucessfully downloaded world {0}", worldName), 
					() => {myWindow.SetActive(true);});
	}
	
	private string GetWorldPath(string worldName)
	{
		var worldsPath = Path.Combine(Application.persistentDataPath, "worlds");
		return Path.Combine(worldsPath, worldName);		
	}
	
	private string GetRemoteWorldPath(string worldName)
	{
		return "/worlds/" + worldName + ".zip";
	}
}
