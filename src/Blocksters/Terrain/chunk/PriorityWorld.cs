/*
 * Shares chunks, edits, unsaved origins and beds between callers and one background worker, with a
 * single lock guarding them all. plan counts changes of centre or radii, so the worker can leave a
 * stale load list; wake rouses the worker once it has nothing left to load. Edits are kept per
 * chunk by cell index, read from the persistence when first needed and written back by Save as
 * four-byte records. Beds are parsed from the "beds" key in the constructor and joined back into
 * it on save. Nothing loads until FollowPlayer is first called.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Blocksters.MathLib;
using Blocksters.Terrain.generator;

namespace Blocksters.Terrain.chunk
{
	// Keeps the chunks around the player. A worker thread generates the missing chunks within the load
	// radii, nearest first, with the world's saved edits applied, and drops the chunks past the keep
	// radii; both events are raised on that thread. Edits raise the load event again, urgently, on the
	// caller's thread, and are written to the persistence by Save and Stop.
	public class PriorityWorld : IWorld
	{
		/// <summary>
		/// A generated chunk gets a priority of at most 5, so chunks raised after an edit outrank
		/// every load.
		/// </summary>
		const int Urgent = 10;

		public event Action<Chunk, int> ChunkLoadedEvent;
		public event Action<Chunk> ChunkDroppedEvent;

		readonly IChunkGenerator generator;
		readonly IWorldPersistence store;
		readonly object sync = new object();
		readonly Dictionary<Vector3i, Chunk> chunks = new Dictionary<Vector3i, Chunk>(new Vector3iEqualityComparer());
		/// <summary>
		/// For each chunk origin, the edited cells by Chunk.Index: those read from the store plus
		/// those made since. unsaved holds the origins that Save must write.
		/// </summary>
		readonly Dictionary<Vector3i, Dictionary<int, Block>> edits = new Dictionary<Vector3i, Dictionary<int, Block>>(new Vector3iEqualityComparer());
		readonly HashSet<Vector3i> unsaved = new HashSet<Vector3i>(new Vector3iEqualityComparer());
		readonly List<Bed> beds = new List<Bed>();
		readonly AutoResetEvent wake = new AutoResetEvent(false);
		readonly Thread worker;
		Vector3i load, keep, center;
		bool following, stopped, bedsUnsaved;
		/// <summary>
		/// Volatile because the worker reads it outside the lock, to stop partway through a list
		/// once the plan has changed.
		/// </summary>
		volatile int plan;

		public PriorityWorld(IChunkGenerator generator, Vector3i load, Vector3i keep, IWorldPersistence persistence)
		{
			this.generator = generator;
			this.load = load;
			this.keep = keep;
			store = persistence;
			string saved = persistence.LoadString("beds");
			if (!string.IsNullOrEmpty(saved)) {
				foreach (string bed in saved.Split(';')) {
					string[] f = bed.Split(new[] { ',' }, 4);
					// Each bed is stored as "x,y,z,name", split into at most four parts so that a
					// name containing commas stays whole.
					beds.Add(new Bed(new Vector3i(int.Parse(f[0]), int.Parse(f[1]), int.Parse(f[2])), f[3]));
				}
			}
			worker = new Thread(Run);
			worker.IsBackground = true;
			worker.Start();
		}

		public IWorldPersistence persistence
		{
			get { return store; }
		}

		public WorldMode Mode
		{
			get { return store.Mode; }
		}

		public Block this[int x, int y, int z]
		{
			get {
				var origin = OriginOf(x, y, z);
				Chunk chunk;
				lock (sync)
					chunks.TryGetValue(origin, out chunk);
				// A chunk that is not loaded yet reads as Unknown, not as generated terrain.
				if (chunk == null)
					return new Block(BlockTypes.Unknown);
				return chunk[Chunk.Index(x - origin.X, y - origin.Y, z - origin.Z)];
			}
			set {
				var delta = new Dictionary<Vector3i, Block>(new Vector3iEqualityComparer());
				delta[new Vector3i(x, y, z)] = value;
				Modify(delta);
			}
		}

		public Block this[Vector3i p]
		{
			get { return this[p.X, p.Y, p.Z]; }
		}

		public void Modify(Dictionary<Vector3i, Block> delta)
		{
			var changed = new List<Chunk>();
			lock (sync) {
				foreach (var pair in delta) {
					var p = pair.Key;
					var origin = OriginOf(p.X, p.Y, p.Z);
					int index = Chunk.Index(p.X - origin.X, p.Y - origin.Y, p.Z - origin.Z);
					// The edit is recorded even when its chunk is not loaded, so the worker
					// applies it when it generates that chunk later.
					EditsOf(origin, true)[index] = pair.Value;
					unsaved.Add(origin);
					Chunk chunk;
					if (chunks.TryGetValue(origin, out chunk)) {
						chunk[index] = pair.Value;
						if (!changed.Contains(chunk))
							changed.Add(chunk);
					}
				}
				// Each changed chunk is relit once, after all its cells are set; the events are
				// raised after the lock is released, so handlers run without it.
				foreach (var chunk in changed)
					LightUp(chunk);
			}
			foreach (var chunk in changed)
				RaiseLoaded(chunk, Urgent);
		}

		public void SetVisibleRadii(Vector3i load, Vector3i keep)
		{
			lock (sync) {
				this.load = load;
				this.keep = keep;
				// Bumping plan makes the worker drop its current list after the chunk it is
				// building, and plan again.
				plan++;
			}
			wake.Set();
		}

		public void FollowPlayer(Vector3i position)
		{
			lock (sync) {
				center = position;
				following = true;
				plan++;
			}
			wake.Set();
		}

		public IList<Bed> GetBeds()
		{
			return beds;
		}

		// A bed already listed (one renamed) is only marked for saving.
		public void AddBed(Bed bed)
		{
			lock (sync) {
				if (!beds.Contains(bed))
					beds.Add(bed);
				bedsUnsaved = true;
			}
		}

		public void Save()
		{
			lock (sync) {
				foreach (var origin in unsaved) {
					// Every origin in unsaved has an entry here, because Modify creates one
					// through EditsOf before adding the origin to unsaved.
					var chunkEdits = edits[origin];
					var bytes = new byte[chunkEdits.Count * 4];
					int i = 0;
					foreach (var edit in chunkEdits) {
						// Each record is the index's low byte, its high byte, the block id and the
						// block data; for example, index 300 with id 3 gives 44, 1, 3, data.
						bytes[i++] = (byte)edit.Key;
						bytes[i++] = (byte)(edit.Key >> 8);
						bytes[i++] = edit.Value.id;
						bytes[i++] = edit.Value.data;
					}
					store.SaveChunk(origin, bytes);
				}
				unsaved.Clear();
				if (bedsUnsaved) {
					var text = new List<string>();
					foreach (var bed in beds)
						text.Add(string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", bed.coord.X, bed.coord.Y, bed.coord.Z, bed.name));
					store.Save("beds", string.Join(";", text.ToArray()));
					bedsUnsaved = false;
				}
			}
		}

		// Waits for the worker to finish, so no event is raised once this returns; then saves.
		public void Stop()
		{
			lock (sync) {
				if (stopped)
					return;
				stopped = true;
			}
			wake.Set();
			// Called from a handler on the worker, Join would wait on its own thread forever, so
			// in that case it saves without waiting.
			if (Thread.CurrentThread != worker)
				worker.Join();
			Save();
		}

		void Run()
		{
			while (true) {
				int planned;
				Vector3i near;
				var dropped = new List<Chunk>();
				var missing = new List<Vector3i>();
				lock (sync) {
					if (stopped)
						return;
					planned = plan;
					near = center;
					// Before FollowPlayer there is no centre, so nothing is dropped or listed and
					// the worker just waits.
					if (following) {
						foreach (var chunk in chunks.Values)
							if (!InRange(chunk.Origin, keep))
								dropped.Add(chunk);
						foreach (var chunk in dropped)
							chunks.Remove(chunk.Origin);
						// Lists every chunk overlapping the load box around the centre. If
						// Chunk.Size were 16, centre X 20 with load X 40 would give x from
						// Floor(-20) = -2 to Floor(60) = 3.
						for (int x = Floor(center.X - load.X); x <= Floor(center.X + load.X); x++)
							for (int y = Floor(center.Y - load.Y); y <= Floor(center.Y + load.Y); y++)
								for (int z = Floor(center.Z - load.Z); z <= Floor(center.Z + load.Z); z++)
									if (!chunks.ContainsKey(new Vector3i(x * Chunk.Size, y * Chunk.Size, z * Chunk.Size)))
										missing.Add(new Vector3i(x * Chunk.Size, y * Chunk.Size, z * Chunk.Size));
					}
				}
				// The handlers are copied first: the main thread may unsubscribe between test and call.
				var dropHandler = ChunkDroppedEvent;
				foreach (var chunk in dropped)
					if (dropHandler != null)
						dropHandler(chunk);
				if (missing.Count == 0) {
					// An AutoResetEvent stays set until the next wait, so a Set made while the
					// worker was busy still wakes it here.
					wake.WaitOne();
					continue;
				}
				missing.Sort((a, b) => Distance(a, near).CompareTo(Distance(b, near)));
				foreach (var origin in missing) {
					var chunk = new Chunk(origin);
					// Generation runs outside the lock, so reads and edits can proceed meanwhile.
					for (int ly = 0; ly < Chunk.Size; ly++)
						for (int lz = 0; lz < Chunk.Size; lz++)
							for (int lx = 0; lx < Chunk.Size; lx++)
								chunk[Chunk.Index(lx, ly, lz)] = generator.get(origin.X + lx, origin.Y + ly, origin.Z + lz);
					lock (sync) {
						if (stopped)
							return;
						// Edits are applied under the lock after generation, so an edit made while
						// the chunk was being built is kept.
						var chunkEdits = EditsOf(origin, false);
						if (chunkEdits != null)
							foreach (var edit in chunkEdits)
								chunk[edit.Key] = edit.Value;
						chunks[origin] = chunk;
						// Only this chunk is relit, using the chunk above it if that one is
						// loaded.
						LightUp(chunk);
					}
					RaiseLoaded(chunk, Math.Max(0, 5 - Distance(origin, near) / Chunk.Size));
					if (plan != planned)
						break;
				}
			}
		}

		void RaiseLoaded(Chunk chunk, int priority)
		{
			var handler = ChunkLoadedEvent;
			// After Stop has set stopped, edits still change chunks but raise no event.
			if (!stopped && handler != null)
				handler(chunk, priority);
		}

		// Called under the lock.
		void LightUp(Chunk chunk)
		{
			Chunk above;
			chunks.TryGetValue(chunk.Origin + new Vector3i(0, Chunk.Size, 0), out above);
			chunk.Light(above);
		}

		// Called under the lock. The saved edits of a chunk are read once, when first needed.
		Dictionary<int, Block> EditsOf(Vector3i origin, bool create)
		{
			Dictionary<int, Block> chunkEdits;
			if (edits.TryGetValue(origin, out chunkEdits))
				return chunkEdits;
			// When create is false and nothing is stored, nothing is cached, so a later call asks
			// the store again.
			byte[] saved = store.LoadChunk(origin);
			if (saved == null && !create)
				return null;
			chunkEdits = new Dictionary<int, Block>();
			for (int i = 0; saved != null && i + 3 < saved.Length; i += 4)
				chunkEdits[saved[i] | saved[i + 1] << 8] = new Block(BlockTypes.GetById(saved[i + 2]), saved[i + 3]);
			edits[origin] = chunkEdits;
			return chunkEdits;
		}

		bool InRange(Vector3i origin, Vector3i radii)
		{
			// A chunk is kept while its span from origin to origin plus Size overlaps the box of
			// centre plus or minus radii on every axis.
			return origin.X <= center.X + radii.X && origin.X + Chunk.Size > center.X - radii.X
				&& origin.Y <= center.Y + radii.Y && origin.Y + Chunk.Size > center.Y - radii.Y
				&& origin.Z <= center.Z + radii.Z && origin.Z + Chunk.Size > center.Z - radii.Z;
		}

		static int Distance(Vector3i origin, Vector3i p)
		{
			int half = Chunk.Size / 2;
			// Chebyshev distance from the chunk's middle cell to p.
			return Math.Max(Math.Abs(origin.X + half - p.X), Math.Max(Math.Abs(origin.Y + half - p.Y), Math.Abs(origin.Z + half - p.Z)));
		}

		static int Floor(int cell)
		{
			// Floors for negative cells too. With a Size of 16, -16 gives (-15)/16 - 1 = -1 and
			// -17 gives (-16)/16 - 1 = -2.
			return cell >= 0 ? cell / Chunk.Size : (cell + 1) / Chunk.Size - 1;
		}

		static Vector3i OriginOf(int x, int y, int z)
		{
			return new Vector3i(Floor(x) * Chunk.Size, Floor(y) * Chunk.Size, Floor(z) * Chunk.Size);
		}
	}
}
