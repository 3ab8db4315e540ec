/*
 * Connects the world's chunk events to scene objects. Each loaded or dropped event becomes a job
 * submitted to the FGWorker under the chunk's origin. The job later creates, reuses, hides or
 * pools ChunkLoader objects tracked in chunkMap. Update re-centers the world as the player moves.
 * LoadWorld unhooks and stops the old world, pools every chunk, builds a new generator and
 * PriorityWorld, and broadcasts OnReloadWorld.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Blocksters.MathLib;
using Blocksters.Terrain.generator;
using Blocksters.Terrain.chunk;
using Blocksters.Terrain.RayTracer;
using Blocksters.Terrain.renderer;

[RequireComponent( typeof(FGWorker) )]
public class TerrainLoader : MonoBehaviour {
	/// <summary>
	/// Static so both SetGenerator and the static Mode can read the persistence that LoadWorld
	/// loaded.
	/// </summary>
	public static IWorldPersistence GlobalPersistence = null;

	public string Seed;
	public int horDistance = 60;
	public int verDistance = 60;
	public ChunkLoader chunkPrefab;
	public Transform player;
	
	public IWorld world;
	public IChunkGenerator generator;
	public StructureLoader structureLoader;
	public GameObject mobManager;
	
	[HideInInspector] FGWorker fgworker;
	public IWorldPersistence persistence;
	public WorldManager manager;

	/// <summary>
	/// Pool of inactive ChunkLoader instances, reused before a new prefab is instantiated.
	/// </summary>
	Stack<ChunkLoader> chunksGO = new Stack<ChunkLoader>();
	Dictionary<Vector3i, ChunkLoader> chunkMap = new Dictionary<Vector3i, ChunkLoader>( new Vector3iEqualityComparer() );

	IChunkRenderer chunkRenderer = new ChunkRendererRLE3();
	Vector3i lastPosition = new Vector3i(0, 0, 0);

	public bool firstTime = true;

	public delegate void ChunkLoaded( int cx, int cy, int cz );
	public event ChunkLoaded chunkLoaded;

	public void ApplyHorDistance(int horDist)
	{
		horDistance = horDist;
		SetVisibleRadius();
	}

	public void ApplyVerDistance(int verDist)
	{
		verDistance = verDist;
		SetVisibleRadius();
	}

	public void SetVisibleRadius()
	{
		if (world != null) {
			// The second radius is 16 larger per axis; e.g. horDistance 60 and verDistance 60 give
			// (60,60,60) and (76,76,76).
			world.SetVisibleRadii(
				new Vector3i(horDistance, verDistance, horDistance),
				new Vector3i(horDistance+16,  verDistance+16, horDistance+16)
			);
		}
	}

	public void OnChunkDropped(Chunk chunk)
	{
		Vector3i chunkId = chunk.Origin;
		// Keyed by origin, so a newer job for this chunk replaces one still waiting in the
		// FGWorker queue; the job runs from FGWorker's Update.
		fgworker.submit( chunkId, () => {
			ChunkLoader chunkLoader = null;
			if (chunkMap.TryGetValue(chunkId, out chunkLoader)) {
				GameObject gameObject = chunkLoader.gameObject;
				gameObject.active = false;
				gameObject.name = "Chunk";
				chunkLoader.Clear();
				
				if (chunksGO.Count > 3) // Keep only a small cache of empty ChunkLoader instances
					GameObject.Destroy(gameObject);
				else
					chunksGO.Push(chunkLoader);
				
				chunkMap.Remove(chunkId);
			}
			if (mobManager != null) {
				mobManager.BroadcastMessage( "OnChunkDropped", chunk, SendMessageOptions.DontRequireReceiver );
			}
		});
	}
	
	public void OnChunkLoaded(Chunk chunk, int priority)
	{
		Vector3i chunkId = chunk.Origin;
		var chunkName = "Chunk " + chunkId;
		// The mesh is built here, in the caller's thread; only the scene changes are deferred to
		// the job.
		var chunkMesh = chunkRenderer.Render(chunk);
		
		FGWorker.Job job = () => {
			ChunkLoader chunkLoader = null;
			if (chunkMap.TryGetValue(chunkId, out chunkLoader)) {
				// A shown chunk that now renders no mesh is hidden and returned to the pool.
				if (chunkMesh == null) {
					Debug.Log("This should be rare " + chunkId );
					GameObject gameObject = chunkLoader.gameObject;
					gameObject.SetActive( false );
					chunkLoader.Clear();
					chunksGO.Push( chunkLoader );
					chunkMap.Remove(chunkId);
				}
			}
			else if(chunkMesh != null) {
				// A new chunk with a mesh takes a pooled loader, or else instantiates the prefab
				// under this transform.
				if (chunksGO.Count > 0) {
					chunkLoader = chunksGO.Pop();
					chunkLoader.gameObject.name = chunkName;
				}
				else {
					chunkLoader = (ChunkLoader) GameObject.Instantiate( chunkPrefab );
					chunkLoader.gameObject.name = chunkName;
					chunkLoader.transform.parent = transform;					
				}
			}
			
			// If the chunk was absent and the mesh is null, chunkLoader stays null and this block
			// is skipped.
			if(chunkMesh != null) {
				chunkLoader.Load(chunkId.X, chunkId.Y, chunkId.Z, chunk, chunkMesh );
				
				chunkLoader.gameObject.SetActive(true);
				chunkMap[chunkId] = chunkLoader;
			}
			
			// Raised whether or not a mesh was shown.
			if (chunkLoaded != null)
				chunkLoaded(chunkId.X, chunkId.Y, chunkId.Z);
		};
		
		// Priority above 5 puts the job at the front of the FGWorker queue instead of the back.
		if (priority > 5)
			fgworker.submitHi(chunkId, job);
		else
			fgworker.submit(chunkId, job);
	}

	public void Update()
	{
		int px = Mathf.RoundToInt(player.position.x);
		int py = Mathf.RoundToInt(player.position.y);
		int pz = Mathf.RoundToInt(player.position.z);
		var playerPosition = new Vector3i(px, py, pz);
		
		// Re-centers only after a move whose squared length exceeds 64, e.g. (6,0,6) gives 72; it
		// also always runs on the first Update after Awake or LoadWorld.
		if ((lastPosition - playerPosition).LengthSquared()> 64 || firstTime ) {
			world.FollowPlayer( playerPosition );
			lastPosition = playerPosition;
		}
		
		firstTime = false;
	}

	/// <summary>
	/// When the player leaves this object's trigger, the world re-centers at once, whatever the
	/// distance moved.
	/// </summary>
	void OnTriggerExit(Collider other){
		if(player.gameObject == other.gameObject) {
			int px = Mathf.RoundToInt(player.position.x);
			int py = Mathf.RoundToInt(player.position.y);
			int pz = Mathf.RoundToInt(player.position.z);
			
			world.FollowPlayer( new Vector3i(px, py, pz) );
		}
	}

	public bool RayCastForSolid(Vector3 start, Vector3 end)
	{
		var delta = end-start;
		var squaredLength = delta.sqrMagnitude;

		// Cells come in trace order; a cell whose centre lies beyond the end point stops the
		// search with no hit, e.g. start (0,0,0) to (2,0,0) gives 4, and cell x=2 gives 6.25.
		foreach(var hit in RayTracer.trace(start, delta)) {
			var dx = hit.x + 0.5 - start.x;
			var dy = hit.y + 0.5 - start.y;
			var dz = hit.z + 0.5 - start.z;
			var hitSquaredLength = dx*dx+dy*dy+dz*dz;

			if (hitSquaredLength > squaredLength)
				return false;

			if (world[hit.x, hit.y, hit.z].IsSolid)
				return true;
		}

		return false;
	}

	public static WorldMode Mode
	{
		get {
			// With no loaded persistence the game reports Story mode.
			return (GlobalPersistence == null) ? WorldMode.Story : GlobalPersistence.Mode;
		}
	}

	void DropAllChunks()
	{
		// Unlike the dropped-chunk job, every loader here is pooled with no cap; the map is
		// cleared only after the loop, since it can't change during enumeration.
		foreach (var chunkEntry in chunkMap) {
			var chunkLoader = chunkEntry.Value;
			var chunk = chunkLoader.chunk;

			if (mobManager != null) {
				mobManager.BroadcastMessage( "OnChunkDropped", chunk, SendMessageOptions.DontRequireReceiver );
			}

			var gameObject = chunkLoader.gameObject;
			gameObject.active = false;
			gameObject.name = "Chunk";
			chunkLoader.Clear();
			chunksGO.Push(chunkLoader);
		}

		chunkMap.Clear();
	}

	void NotifyWorldReload()
	{
		var objects = FindObjectsOfType(typeof(GameObject)) as GameObject[];
		foreach (var o in objects) {
			o.SendMessage("OnReloadWorld", SendMessageOptions.DontRequireReceiver);
		}
	}

	public void LoadWorld(string name)
	{
		Debug.Log("Loading world " + name);
		// Unsubscribes before stopping so the old world raises no more events into the new chunk
		// map; loads after the stop, whose save the new world must read.
		world.ChunkLoadedEvent -= OnChunkLoaded;
		world.ChunkDroppedEvent -= OnChunkDropped;
		world.Stop();
		persistence = manager.Load( name );

		GlobalPersistence = persistence;
		
		StopAllCoroutines();

		DropAllChunks();
		
		SetGenerator();
		// Runs after the new world exists, so receivers such as FGWorker clear queued jobs from
		// the old one.
		NotifyWorldReload();
		
		firstTime = true;
	}

	void SetGenerator()
	{
		if (GlobalPersistence != null) {
			Seed = GlobalPersistence.seed;

			// Version "2" picks the flat generator for the seed "flat" and the structure-aware V2
			// generator otherwise; any other version uses ChunkGenerator.
			if (GeneratorVersion.version == "2") {
				if (Seed == "flat") {
					generator = new ChunkGeneratorFlat(Seed);
				} else {
					generator = new ChunkGeneratorV2(Seed, structureLoader.index);
				}
			} else {
				generator = new ChunkGenerator(Seed);
			}

			persistence = GlobalPersistence;
		} else {
			Debug.Log("Creating default world");

			if (string.IsNullOrEmpty(Seed)) {
				Seed = "default";
			}
			generator = new ChunkGeneratorV2(Seed, structureLoader.index );
			persistence = new MemoryWorldPersistence( Seed );
			// Always set the version when using default world
			persistence.Save("version", "2");
		}

		// A new world is built on every call, so the handlers are subscribed to this instance
		// only.
		world = new PriorityWorld( generator, new Vector3i(horDistance,verDistance,horDistance), new Vector3i(horDistance+16, verDistance+16, horDistance+16), persistence );
				
		world.ChunkLoadedEvent += OnChunkLoaded;
		world.ChunkDroppedEvent += OnChunkDropped;

		Debug.Log("GeneratorVersion = " + GeneratorVersion.version);
		Debug.Log("Seed = " + Seed);

		Analytics.LogEvent("Load World", "Premium:true", "Type:" + world.Mode.ToString());
	}

	void Awake()
	{
		Debug.Log(string.Format("Sizeof(SurfaceProperties) == {0}", System.Runtime.InteropServices.Marshal.SizeOf(typeof(SurfaceProperties))));
		// A mob manager set in the inspector wins; otherwise it is found by tag.
		mobManager = mobManager ?? GameObject.FindGameObjectWithTag("MOBManager");
		fgworker = GetComponent<FGWorker>();
		SetGenerator();
		firstTime = true;
	}

	public void Save()
	{
		world.Save();
	}

	public IWorld getWorld()
	{
		return world;
	}
	
	void OnDestroy()
	{
		world.Stop();
	}
	
	void OnDisable()
	{
		world.Stop();
	}
}
