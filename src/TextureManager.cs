/*
 * Shows theme folders under a platform-dependent Themes directory as radio buttons and installs
 * the chosen one. Start creates the Themes, Current and Default folders if they are missing and
 * collects subfolder names. Init then creates one prefab per name in a grid and routes its radio
 * event to OnRadio. OnRadio empties Current, copies the pack's files there unless it is Default,
 * and then notifies the theme manager and themeAction.
 */
using UnityEngine;
using System.IO;
using System.Collections;

public class TextureManager : MonoBehaviour {
	GameObject themeManager;
	public GameObject prefab;
	public GameObject themeAction;
	public ArrayList packNames = new ArrayList();
	public int padding = 30; //vertical spacing between packs
	public int cpacing = 30; //horizontal spacing between packs
	public int colums = 1; //number of colums
	string value;

	GameObject eventReceiver;
	string functionName;
	
	string path;
	string packPath;
	string curPath;
	
    public void ClearChildren() {		
		Transform tempTransform = transform;

		// Destroy takes effect at the end of the frame, so childCount stays the same while this
		// loop runs.
		for (int i = 0; i < tempTransform.childCount; ++i)
			Destroy( tempTransform.GetChild(i).gameObject );		// destroy children
	}
	// Use this for initialization
	void Start () {
		themeManager = GameObject.Find("ThemeManager");
		if (Application.platform != RuntimePlatform.Android)
		{
			path = Application.persistentDataPath + "/Themes";
			curPath = Application.persistentDataPath + "/Themes/Current/";
		} else 
		{
			path = "/sdcard/BlockStory/Themes";
			curPath = "/sdcard/BlockStory/Themes/Current/";
		}
		
		if(!Directory.Exists(path))
		{
			Directory.CreateDirectory(path);
		}
		if(!Directory.Exists(curPath))
		{
			Directory.CreateDirectory(curPath);
		}
		if(!Directory.Exists(path + "/Default"))
		{
			Directory.CreateDirectory(path + "/Default");
		}
		
		//According to system folders
		DirectoryInfo themesDir = new DirectoryInfo(path);
		DirectoryInfo[] dirInfo = themesDir.GetDirectories();
		foreach (DirectoryInfo subDir in dirInfo){
			if (subDir.Name != "Current" && subDir.Name != "Defoult") {
				packNames.Add(subDir.Name);
			}
			Debug.Log("Texture pack name " + subDir.Name);
		}		
		StartCoroutine (Init ());
	}
	IEnumerator Init () {
		ClearChildren();
		
		// Waits so that the children destroyed by ClearChildren are gone before new ones are
		// added.
		yield return new WaitForEndOfFrame();
		
		int v_position = 0;
		int h_position = 0;
			int item = 1;
			foreach (string pack in packNames) {
				// create action
				GameObject go = (GameObject) GameObject.Instantiate(prefab);
				go.transform.parent = transform;
				go.transform.localPosition = new Vector3(h_position, -v_position, 0);
				go.transform.localScale = new Vector3(1, 1, 1);
				go.transform.localRotation = Quaternion.identity;
				//position
				if (colums > item) {
					h_position += cpacing;
				}
				else if (colums == item) {
					h_position = 0;
					v_position += padding;
					item=0;
				}
				// label
				UILabel label = go.GetComponentInChildren<UILabel>();
				label.text = pack;
				//checkbox
				UICheckbox checkbox = go.GetComponentInChildren<UICheckbox>();
				// A shared root makes all the checkboxes one radio group.
				checkbox.radioButtonRoot = transform;
				// event receiver
				UIRadioEvent eventGenerator = go.GetComponentInChildren<UIRadioEvent>();
				eventGenerator.eventReceiver = gameObject;
				eventGenerator.functionName = "OnRadio";
				eventGenerator.value = pack;
				item++;
			}
	}
	public void ClearCurrent()
	{
		DirectoryInfo dir = new DirectoryInfo(curPath);
		// Only files are deleted; any subfolders of Current remain.
		FileInfo[] info = dir.GetFiles("*.*");
		foreach(FileInfo f in info)
			f.Delete();
	}

	void OnRadio(string packName)
	{
		if (Application.platform != RuntimePlatform.Android)
		{
			packPath = Application.persistentDataPath + "/Themes/" + packName;
		} else 
		{
			packPath = "/sdcard/BlockStory/Themes/" + packName;
		}
		ClearCurrent();
		if(packName != "Default")
		{
			DirectoryInfo dir = new DirectoryInfo(packPath);
			FileInfo[] info = dir.GetFiles("*.*");
			
			foreach(FileInfo f in info)
				f.CopyTo(curPath + f.Name);
			if (themeManager != null)
			{
				// Calls Start on the theme manager and its children so their setup runs again with
				// the new files.
				themeManager.BroadcastMessage("Start");
			}
		}
		if (themeAction != null)
		{
			themeAction.SendMessage("Conf", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	
}
