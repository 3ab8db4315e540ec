// Stand-in for the Boxit cloud storage client (service, not rebuilt). The "remote" app folder is a local folder: env
// GAME_CLOUD_PATH, or game-cloud in the temp folder. Listing, download, upload, sync and delta work on its files for real.
// Sign-in: there is no sign-in service, so Link signs in at once as the local user and Unlink signs out; the link lasts
// as long as this client object. Every other call fails with "Not linked" until then.
// Delta: the game always starts from the empty cursor, so every entry is returned, in one page; deletions are not tracked.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Boxit
{
	public class BoxitClient : MonoBehaviour
	{
		oAuthToken token;

		public bool IsLinked { get { return token != null; } }

		public void Unlink()
		{
			token = null;
		}

		public IEnumerator Link(Action<oAuthToken> success, Action<string> failure)
		{
			return Run(() => {
				Directory.CreateDirectory(CloudRoot());
				token = new oAuthToken();
				return token;
			}, success, failure, false);
		}

		public IEnumerator GetAccountInfo(Action<AccountInfo> success, Action<string> failure)
		{
			return Run(() => {
				AccountInfo info = new AccountInfo();
				info.Display_Name = Environment.UserName;
				return info;
			}, success, failure, true);
		}

		public IEnumerator GetMetaData(ROOT root, string path, Action<MetaData> success, Action<string> failure)
		{
			return Run(() => {
				string full = CloudPath(path);
				if (!File.Exists(full) && !Directory.Exists(full))
					throw new FileNotFoundException("Path not found: " + path);
				MetaData m = Describe(full);
				if (m.Is_Dir) {
					m.Contents = new List<MetaData>();
					foreach (string child in Directory.GetFileSystemEntries(full))
						m.Contents.Add(Describe(child));
				}
				return m;
			}, success, failure, true);
		}

		public IEnumerator DownloadFile(ROOT root, string remotePath, string localPath, Action<MetaData> success, Action<string> failure)
		{
			return Run(() => {
				string full = CloudPath(remotePath);
				File.Copy(full, localPath, true);
				return Describe(full);
			}, success, failure, true);
		}

		public IEnumerator UploadFile(ROOT root, string localPath, string remotePath, Action<MetaData> success, Action<string> failure)
		{
			return Run(() => {
				string full = CloudPath(remotePath);
				Directory.CreateDirectory(Path.GetDirectoryName(full));
				File.Copy(localPath, full, true);
				return Describe(full);
			}, success, failure, true);
		}

		public IEnumerator CreateFolder(ROOT root, string path, Action<MetaData> success, Action<string> failure)
		{
			return Run(() => {
				string full = CloudPath(path);
				Directory.CreateDirectory(full);
				return Describe(full);
			}, success, failure, true);
		}

		// Copies the newer of the local file and the remote one over the other, keeping its time. Without remote
		// metadata the remote path is the local path relative to the data folder.
		public IEnumerator SyncFile(ROOT root, string localPath, MetaData remote, Action<DateTime> success, Action<string> failure)
		{
			return Run(() => {
				string remotePath = remote != null ? remote.Path : Path.GetRelativePath(Application.persistentDataPath, localPath);
				string full = CloudPath(remotePath);
				bool hasLocal = File.Exists(localPath), hasRemote = File.Exists(full);
				if (!hasLocal && !hasRemote)
					throw new FileNotFoundException("Path not found: " + remotePath);
				string from = full, to = localPath;
				if (!hasRemote || hasLocal && File.GetLastWriteTimeUtc(localPath) > File.GetLastWriteTimeUtc(full)) {
					from = localPath;
					to = full;
				}
				DateTime time = File.GetLastWriteTimeUtc(from);
				Directory.CreateDirectory(Path.GetDirectoryName(to));
				File.Copy(from, to, true);
				File.SetLastWriteTimeUtc(to, time);
				return time;
			}, success, failure, true);
		}

		public IEnumerator GetDelta(string cursor, Action<Delta> success, Action<string> failure)
		{
			return Run(() => {
				Delta delta = new Delta();
				delta.Cursor = DateTime.UtcNow.Ticks.ToString();
				delta.Entries = new List<DeltaEntry>();
				foreach (string full in Directory.GetFileSystemEntries(CloudRoot(), "*", SearchOption.AllDirectories)) {
					MetaData m = Describe(full);
					DeltaEntry entry = new DeltaEntry();
					entry.Path = m.Path;
					entry.MetaData = m;
					delta.Entries.Add(entry);
				}
				return delta;
			}, success, failure, true);
		}

		IEnumerator Run<T>(Func<T> work, Action<T> success, Action<string> failure, bool needsLink)
		{
			T result = default(T);
			string error = null;
			try {
				if (needsLink && !IsLinked)
					throw new IOException("Not linked");
				result = work();
			} catch (IOException e) {
				error = e.Message;
			} catch (UnauthorizedAccessException e) {
				error = e.Message;
			}
			if (error != null)
				failure(error);
			else
				success(result);
			yield break;
		}

		static string CloudRoot()
		{
			string path = Environment.GetEnvironmentVariable("GAME_CLOUD_PATH");
			if (string.IsNullOrEmpty(path))
				path = Path.Combine(Path.GetTempPath(), "game-cloud");
			return path;
		}

		static string CloudPath(string remotePath)
		{
			return Path.Combine(CloudRoot(), remotePath.Replace('\\', '/').TrimStart('/'));
		}

		static MetaData Describe(string full)
		{
			MetaData m = new MetaData();
			m.Path = "/" + Path.GetRelativePath(CloudRoot(), full).Replace('\\', '/');
			m.Is_Dir = Directory.Exists(full);
			m.UTCDateModified = m.Is_Dir ? Directory.GetLastWriteTimeUtc(full) : File.GetLastWriteTimeUtc(full);
			return m;
		}
	}
}
