using UnityEngine;
using System.Collections.Generic;
using System.Threading;

using Blocksters.MathLib;

// run jobs in synchronized fashion (must be on gameobject), must not block

public class FGWorker : MonoBehaviour {
	/// <summary>
	/// Runs chunk jobs on the main thread. At most one job is queued per chunk id.
	/// </summary>
	public delegate void Job();
	struct JobEntry {
		public Vector3i chunkId;
		public Job job;
	}
	// Structure used to group jobs in queue...
	Thread mainThread;
	LinkedList<JobEntry> jobs = new LinkedList<JobEntry>();
	Dictionary<Vector3i, LinkedListNode<JobEntry>> chunkJobs = new Dictionary<Vector3i, LinkedListNode<JobEntry>>(new Vector3iEqualityComparer());
	
	object lockObj = new object();
	
	void Update()
	{
		// At least one queued job runs each frame before the time check can stop the loop.
		float start = Time.realtimeSinceStartup;
		
		while (true) {
			var job = dequeue();
			
			if (job == null)
				break;

			job();

			if (Time.realtimeSinceStartup - start >= 0.02f)
				break;
		}
	}

	Job dequeue()
	{
		lock (lockObj) {
			var node = jobs.First;

			if (node == null)
				return null;

			jobs.Remove(node);
			// Removing the id lets the next submit for this chunk queue a new entry.
			chunkJobs.Remove(node.Value.chunkId);
			return node.Value.job;
		}
	}

	public void submit(Vector3i chunkId, Job job)
	{
		// On the main thread the job runs at once, and the older queued job of its chunk goes.
		// mainThread is set only in Start, so earlier calls are queued.
		if (Thread.CurrentThread == mainThread) {
			drop(chunkId);
			job();
			return;
		}

		lock (lockObj) {
			LinkedListNode<JobEntry> node;
			
			// A newer job replaces the queued one for that chunk and keeps its place in the queue.
			if (chunkJobs.TryGetValue(chunkId, out node)) {
				node.Value = new JobEntry{ chunkId = chunkId, job = job };
			} else {
				var entry = new JobEntry{ chunkId = chunkId, job = job };
				node = new LinkedListNode<JobEntry>( entry );
				jobs.AddLast( node );
				chunkJobs[chunkId] = node;
			}
		}
	}

	public void submitHi(Vector3i chunkId, Job job)
	{
		if (Thread.CurrentThread == mainThread) {
			drop(chunkId);
			job();
			return;
		}

		lock (lockObj) {
			LinkedListNode<JobEntry> node;
			
			// An entry that is already queued is not moved to the front. Only new entries jump
			// ahead.
			if (chunkJobs.TryGetValue(chunkId, out node)) {
				node.Value = new JobEntry{ chunkId = chunkId, job = job };
			} else {
				var entry = new JobEntry{ chunkId = chunkId, job = job };
				node = new LinkedListNode<JobEntry>( entry );
				jobs.AddFirst( node );
				chunkJobs[chunkId] = node;
			}
		}
	}

	void drop(Vector3i chunkId)
	{
		lock (lockObj) {
			LinkedListNode<JobEntry> node;
			if (chunkJobs.TryGetValue(chunkId, out node)) {
				jobs.Remove(node);
				chunkJobs.Remove(chunkId);
			}
		}
	}

	// Sent by TerrainLoader.LoadWorld once the old world has stopped: its jobs still queued go.
	void OnReloadWorld()
	{
		lock (lockObj) {
			jobs.Clear();
			chunkJobs.Clear();
		}
	}

	void Start()
	{
		mainThread = Thread.CurrentThread;
	}
}
