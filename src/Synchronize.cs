/*
 * Synchronizes local persistent storage with the linked remote app folder, one run per button
 * toggle. A run pages through remote deltas, applying deletions and folder creations at once and
 * queuing changed files, which several worker coroutines then download. It then scans the local
 * worlds folder and, again with parallel workers, creates remote innermost folders and uploads
 * files. The synched set carries lower-cased remote paths from download to upload so handled items
 * are skipped. The fill sprite runs from 0.05 to 0.5 while downloading and from 0.5 to 1 while
 * uploading.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Boxit;

public class Synchronize : MonoBehaviour 
{	
	public BoxitClient client;
	public int concurrency = 10;
	public UIFilledSprite fillLevel;
	public GameObject indicator;
	/// <summary>
	/// Non-null while a link or run is in progress; Sync uses it to choose between starting and
	/// cancelling.
	/// </summary>
	Coroutine coroutine;
	Queue<DirectoryInfo> dq = new Queue<DirectoryInfo>();
	Queue<FileInfo> fq = new Queue<FileInfo>();
	int count;
		
	/// <summary>
	/// Lower-cased remote paths, such as "/worlds/a", handled during this run; the upload workers
	/// skip any path found here.
	/// </summary>
	HashSet<string> synched = new HashSet<string>();	
	Queue<MetaData> deltaQ = new Queue<MetaData>();		

	void Start()
	{
		fillLevel.fillAmount = 0;
	}
	
	void Sync()
	{		
		Debug.Log("Pressed sync");
		if(coroutine == null) 
		{ 
			indicator.SetActiveRecursively(true);
			fillLevel.fillAmount = 0;
			if(!client.IsLinked)
			{
				Debug.Log("Linking");				
				PlayerPrefs.DeleteKey("dropbox cursor");
				coroutine = StartCoroutine(client.Link(LinkSuccess, LinkFailure));
			}
			else
			{
				Debug.Log("Synchronizing");				
				coroutine = StartCoroutine(UpdateAndSync());
			}
		}
		else
		{
			StopAllCoroutines();
			coroutine = null;
			fillLevel.fillAmount = 0;
			indicator.SetActiveRecursively(false);
		}
	}	
	
	void LinkSuccess(oAuthToken token)
	{
		coroutine = StartCoroutine(UpdateAndSync());
	}
		
	void LinkFailure(string error)
	{	
		coroutine = null;			
		fillLevel.fillAmount = 0;
		indicator.SetActiveRecursively(false);
	}
	
	IEnumerator UpdateAndSync()
	{	
		Debug.Log("Starting to synchronize");
	
		Delta delta = null;
		synched.Clear();
		deltaQ.Clear();

		string cursor = string.Empty;
		bool success;
		// A null delta means no page has been fetched yet; each later request passes the cursor of
		// the previous page.
		while(delta == null || delta.Has_More)
		{
			success = true;
			var e = client.GetDelta(cursor, 
				d => { delta = d; success = true; },
				error => { Debug.Log(error); success = false;});
			
			while(e.MoveNext()) yield return e.Current;
			// A failed page ends paging, but entries queued from earlier pages are still
			// downloaded and the upload phase still runs.
			if(!success) break;
			
			foreach(var md in SuccessGetDelta(delta))
				deltaQ.Enqueue(md);
			
			cursor = delta.Cursor;
		}
	
		count = deltaQ.Count;
	
		var corout = new Coroutine[concurrency];
		for(int i=0;i<corout.Length;i++) corout[i] = StartCoroutine(SyncDeltas());
		// Yielding each worker's Coroutine waits until all of them have finished before the local
		// scan starts.
		foreach(var cor in corout) yield return cor;

		var dirs = GetLocalDirs();
		var files = GetLocalFiles();


		dq.Clear();
		foreach(var dir in dirs) dq.Enqueue(dir);
		fq.Clear();
		foreach(var f in files) fq.Enqueue(f);
		
		count = dq.Count + fq.Count;
		for(int i=0;i<corout.Length;i++) corout[i] = StartCoroutine(CreateDirectories());
		foreach(var cor in corout) yield return cor;
		for(int i=0;i<corout.Length;i++) corout[i] = StartCoroutine(UploadFiles());
		foreach(var cor in corout) yield return cor;
	
		fillLevel.fillAmount = 1;
		indicator.SetActiveRecursively(false);
	
		coroutine = null;
	}	
	
	IEnumerator SyncDeltas()
	{
		while(deltaQ.Count > 0)
		{
			var metadata = deltaQ.Dequeue();
			// The leading slash is removed because Path.Combine would otherwise return the rooted
			// remote path by itself.
			var localPath = Path.Combine(Application.persistentDataPath, metadata.Path.Remove(0,1));
			
			if(IsInsideDataPath(localPath))
			{
				var syncYield = client.SyncFile(ROOT.app_folder, localPath, metadata,
					dateTime => { },
					(error) => { Debug.Log(error); });
				while(syncYield.MoveNext()) yield return syncYield.Current;	
			}
					
			synched.Add(metadata.Path.ToLower());
			
			// Maps progress onto 0.05 to 0.5: with count 20 and 10 left, 10 * 0.45 / 20 + 0.05 =
			// 0.275.
			fillLevel.fillAmount = (count - deltaQ.Count) * .45f / count + .05f;
		}
	}
	
	IEnumerator CreateDirectories()
	{
		while(dq.Count > 0)
		{
			var dir = dq.Dequeue();
			var remotePath = dir.FullName.Remove(0, Application.persistentDataPath.Length);
			
			// Folders that have subfolders are skipped, so only innermost folders are created
			// remotely.
			if(synched.Contains(remotePath.ToLower()) || dir.GetDirectories().Length != 0) continue;
				
			var syncYield = client.CreateFolder(ROOT.app_folder, remotePath, 
				m => { Debug.Log(m.UTCDateModified); },
				error => { Debug.Log(error); });
			while(syncYield.MoveNext()) yield return syncYield.Current;	
					
			synched.Add(remotePath.ToLower());
					
			// Maps progress onto 0.5 to 1 over directories and files together: with count 40 and
			// 10 left across both queues, 30 * 0.5 / 40 + 0.5 = 0.875.
			fillLevel.fillAmount = (count - dq.Count - fq.Count) * .5f/count + .5f;
			Debug.Log("Progress " + fillLevel.fillAmount);
		}		
	}

	IEnumerator UploadFiles()
	{
		while(fq.Count > 0)
		{
			var f = fq.Dequeue();
			var remotePath = f.FullName.Remove(0, Application.persistentDataPath.Length);
			
			if(synched.Contains(remotePath.ToLower())) continue;
					
			bool retry = true;
			int retryCount = 5;
			// At most five SyncFile calls per file: an error tries again, a success ends the loop.
			while(retry && retryCount > 0)
			{
				retry = false;
				retryCount--;
				
				var syncYield = client.SyncFile(ROOT.app_folder, f.FullName, null,
					dateTime => { retry = false; },
					(error) => { Debug.Log(error); retry = true; });
				while(syncYield.MoveNext()) yield return syncYield.Current;	
			}
				
			synched.Add(remotePath.ToLower());
					
			fillLevel.fillAmount = (count - dq.Count - fq.Count) * .5f/count + .5f;
			Debug.Log("Progress " + fillLevel.fillAmount);
		}
	}
	
	List<MetaData> SuccessGetDelta(Delta delta)
	{
		var accepted = new List<MetaData>();	
		
		foreach(DeltaEntry entry in delta.Entries)
		{
			var path = Path.Combine(Application.persistentDataPath, entry.Path.Remove(0,1));

			// Entries whose resolved path falls outside persistent storage, for example through
			// ".." segments, are ignored.
			if(!IsInsideDataPath(path)) continue;

			// Deletions and folders are applied locally right away and marked synched; only plain
			// files are returned for download.
			if(entry.MetaData == null || entry.MetaData.Is_Deleted)			
			{
				if(Directory.Exists(path)) { Directory.Delete(path, true); }
				if(File.Exists(path)) { File.Delete(path); }
				synched.Add(entry.Path.ToLower());
			}
			else if(entry.MetaData.Is_Dir)
			{
				Directory.CreateDirectory(path);
				synched.Add(entry.Path.ToLower());
			}
			else
			{
				accepted.Add(entry.MetaData);
			}
		}
	
		return accepted;
	}
	
	private bool IsInsideDataPath(string path)
	{
		// The added separator makes a sibling such as "/dataX" fail the prefix test against
		// "/data/", and it also rejects the root folder itself.
		var root = Path.GetFullPath(Application.persistentDataPath)
			.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
		var full = Path.GetFullPath(path);
		return full.StartsWith(root, StringComparison.Ordinal);
	}
	
	DirectoryInfo[] GetLocalDirs()
	{
		var dirInfo = new DirectoryInfo(WorldManager.WorldsFolder());
		return dirInfo.GetDirectories("*", SearchOption.AllDirectories);
	}

	FileInfo[] GetLocalFiles()
	{
		var dirInfo = new DirectoryInfo(WorldManager.WorldsFolder());
		return dirInfo.GetFiles("*", SearchOption.AllDirectories);
	}
}
