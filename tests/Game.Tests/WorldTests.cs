/*
 * Integration tests that build a small game scene from plain GameObjects, drive it frame by frame
 * through Engine, and check results against expected block types, positions and counts. The areas
 * covered are world streaming, saving, tools and mob effects. Scene wires the terrain, player,
 * camera and mob manager. Inventory and Tool then add a held item and a placer, and Tap feeds a
 * press and a release to that placer. Chunks arrive from another thread, so tests poll with
 * RunUntil before touching blocks. Several statics are shared between tests, so Scene and Dispose
 * both reset them: Engine state, global persistence, generator version, loaded world name and
 * Placer.isUsing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;
using Blocksters.MathLib;
using Blocksters.Terrain;
using Blocksters.Terrain.chunk;
using Blocksters.Terrain.generator;

/// <summary>
/// xUnit creates a new instance for each test and calls Dispose after it, so every test starts with
/// fresh fields and loses the world folders it created.
/// </summary>
public class WorldTests : IDisposable
{
	// Takes the messages the game sends to scene objects.
	public class Recorder : MonoBehaviour
	{
		/// <summary>
		/// Holds each received message in arrival order. Integers come from M, and the string
		/// "anim" from PlaceAnim.
		/// </summary>
		public List<object> got = new List<object>();
		/// <summary>
		/// Milliseconds that each M call blocks, so dispatched messages can be made to cost real
		/// time.
		/// </summary>
		public int sleep;
		/// <summary>
		/// Unity's SendMessage finds methods by name even when they are private, so these need no
		/// public access.
		/// </summary>
		void PlaceAnim() { got.Add("anim"); }
		void M(int value) { got.Add(value); Thread.Sleep(sleep); }
	}

	TerrainLoader terrain;
	GameObject player;
	Transform mobs;
	InventoryCollector collector;
	InvEquipment equipment;
	/// <summary>
	/// Folder names made by NewWorld, deleted recursively under the same worlds path in Dispose.
	/// </summary>
	readonly List<string> worlds = new List<string>();

	/// <summary>
	/// Reads through to the loader's current world, so after LoadWorld it refers to the newly
	/// loaded one.
	/// </summary>
	IWorld World { get { return terrain.world; } }

	public void Dispose()
	{
		// These statics outlive the test instance. Clearing them keeps one test's world, mode and
		// tool state out of the next.
		Engine.Reset();
		TerrainLoader.GlobalPersistence = null;
		GeneratorVersion.version = null;
		WorldManager.loadedWorldName = null;
		Placer.isUsing = false;
		foreach (string name in worlds)
			Directory.Delete(Path.Combine(Application.persistentDataPath, "worlds", name), true);
	}

	// The scene's world objects as examples/Host builds them; a flat world unless another seed is given.
	void Scene(string seed = "flat", int hor = 16, int ver = 16)
	{
		Engine.Reset();
		// A null seed leaves no global persistence. The default-world test expects the loader then
		// to log that it creates a default world with seed "default".
		TerrainLoader.GlobalPersistence = seed == null ? null : new MemoryWorldPersistence(seed);
		GeneratorVersion.version = "2";
		Placer.isUsing = false;
		UICamera.currentTouch = null;
		var mobManager = new GameObject("MOBManager");
		mobManager.tag = "MOBManager";
		mobs = mobManager.AddComponent<MOBManagement>().transform;
		player = new GameObject("Player");
		player.tag = "Player";
		// The player starts on the flat ground at the origin; the spawn test expects it to be
		// lifted to y 2.
		player.transform.position = new Vector3(0.5f, 1, 0.5f);
		player.AddComponent<TouchControl>();
		var eye = new GameObject("Camera");
		eye.tag = "MainCamera";
		eye.AddComponent<Camera>();
		// Pitched 90 degrees about X, the camera looks straight down, which Tap relies on to hit
		// the ground cell below it.
		eye.transform.rotation = Quaternion.Euler(90, 0, 0);
		// The database and terrain objects stay inactive while being wired, so their components
		// wake only at the SetActive calls at the end, with every field set. The database wakes
		// before the terrain.
		var database = Inactive("MasterDatabase");
		var master = database.AddComponent<MasterDatabase>();
		var go = Inactive("Terrain");
		go.tag = "Terrain";
		var structures = go.AddComponent<StructureLoader>();
		// An empty structure list, so generated terrain has no structures to place.
		structures.Structures = new StructureLoader.StructureSpec[0];
		terrain = go.AddComponent<TerrainLoader>();
		terrain.horDistance = hor;
		terrain.verDistance = ver;
		terrain.chunkPrefab = Inactive("Chunk").AddComponent<ChunkLoader>();
		terrain.player = player.transform;
		terrain.structureLoader = structures;
		terrain.manager = go.AddComponent<WorldManager>();
		master.terrain = terrain;
		database.SetActive(true);
		go.SetActive(true);
	}

	static GameObject Inactive(string name)
	{
		var go = new GameObject(name);
		go.SetActive(false);
		return go;
	}

	// The world streams on its own thread: frames run until it has done.
	static void RunUntil(Func<bool> done)
	{
		// Runs at most 2000 frames with a 1 ms sleep each, giving the streaming thread at least
		// about two seconds. The final Assert fails the test if the condition never held.
		for (int i = 0; i < 2000 && !done(); i++) {
			Engine.RunFrame();
			Thread.Sleep(1);
		}
		Assert.True(done());
	}

	bool Loaded(int x, int y, int z)
	{
		// Unknown marks a cell whose chunk has not arrived yet, which is how tests wait for
		// streaming.
		return World[x, y, z].type != BlockTypes.Unknown;
	}

	List<ChunkLoader> Shown()
	{
		var shown = new List<ChunkLoader>();
		// Iterating a Transform yields its direct children. Only active chunk objects count, since
		// the streaming test expects dropped chunks to go inactive.
		foreach (Transform child in terrain.transform)
			if (child.gameObject.activeSelf)
				shown.Add(child.GetComponent<ChunkLoader>());
		return shown;
	}

	string NewWorld(params string[] lines)
	{
		// The "N" format gives 32 hex digits without hyphens, so each call gets a fresh folder
		// name.
		string name = "test-" + Guid.NewGuid().ToString("N");
		string folder = Path.Combine(Application.persistentDataPath, "worlds", name);
		Directory.CreateDirectory(folder);
		// world.txt holds key=value lines such as seed=flat or mode=creative, which LoadWorld is
		// expected to apply.
		File.WriteAllLines(Path.Combine(folder, "world.txt"), lines);
		worlds.Add(name);
		return name;
	}

	// A player's inventory whose weapon slot holds count of the item held.
	void Inventory(string held, byte data, int count, params string[] others)
	{
		var database = new GameObject("Items").AddComponent<InvDatabase>();
		// The held name is added after the others, so every name is in the database before
		// FindByName looks up the held one.
		foreach (string name in others.Concat(new[] { held }))
			database.items.Add(new InvBaseItem { name = name });
		// Built inactive so storage size and equipment links are set before the components wake.
		var go = Inactive("Inventory");
		var store = go.AddComponent<BasicStorage>();
		store.size = 4;
		equipment = go.AddComponent<InvEquipment>();
		var hand = new GameObject("Hand").AddComponent<InvAttachmentPoint>();
		hand.slot = InvBaseItem.Slot.Weapon;
		equipment.attachments = new[] { hand };
		player.GetComponent<TouchControl>().equipment = equipment;
		collector = go.AddComponent<InventoryCollector>();
		collector.storage = new ItemStorage[] { store };
		collector.equipment = equipment;
		go.SetActive(true);
		ItemSlot slot = store.First();
		slot.item = new InvGameItem(InvDatabase.FindByName(held), data, count);
		// Equipping the first slot puts the stack in the weapon attachment, which Held reads back.
		equipment.Equip(InvBaseItem.Slot.Weapon, slot);
	}

	int Held()
	{
		return equipment.GetItem(InvBaseItem.Slot.Weapon).count;
	}

	T Tool<T>(Action<T> set = null) where T : Placer
	{
		var go = Inactive(typeof(T).Name);
		go.AddComponent<MeshRenderer>();
		var tool = go.AddComponent<T>();
		tool.equipment = equipment;
		tool.collector = collector;
		// The callback runs while the object is still inactive, so the placer's own fields are set
		// before it wakes.
		if (set != null)
			set(tool);
		go.SetActive(true);
		return tool;
	}

	// A short tap from straight above the ground cell (x, 0, 0), held for a frame: NGUI hands it to the
	// player's touch control, which passes it to the tool held in the hand.
	void Tap(Component tool, int x = 3)
	{
		// Parenting under the weapon attachment makes this component's object the tool held in the
		// hand.
		tool.transform.parent = equipment.attachments[0].transform;
		// Offsetting by 0.5 centres the camera over cell x. The default of 3 puts it 3.5 above
		// ground cell (3,0,0).
		Camera.main.transform.position = new Vector3(x + 0.5f, 3.5f, 0.5f);
		UICamera.currentTouch = new UICamera.MouseOrTouch { pos = new Vector2(512, 384) };
		// Press and release each get their own frame, so the touch control sees a complete short
		// tap.
		UICamera.fallThrough.SendMessage("OnPress", true);
		Engine.RunFrame();
		UICamera.fallThrough.SendMessage("OnPress", false);
		Engine.RunFrame();
	}

	static Health Mob(Vector3 at)
	{
		var go = Inactive("Dragon");
		go.transform.position = at;
		go.AddComponent<BoxCollider>();
		go.AddComponent<TerrainCharacterController>();
		// Burn tests expect this 50 to drop to 0, and expect the 100 health below to fall to 90 or
		// 50.
		go.AddComponent<BehaviourController>().experienceGain = 50;
		var health = go.AddComponent<Health>();
		health.curHealth = health.maxHealth = 100;
		health.barObject = new GameObject("Bar");
		health.barObject.AddComponent<UISprite>();
		health.NameLabel = new GameObject("Name").AddComponent<UILabel>();
		health.allergies = new Allergy.Effect[0];
		go.SetActive(true);
		return health;
	}

	GameObject MobAt(Vector3 at)
	{
		var mob = new GameObject("Mob");
		// Parented under the mob manager. The streaming and world-switch tests expect such mobs to
		// be destroyed when their chunk or world goes.
		mob.transform.parent = mobs;
		mob.transform.position = at;
		return mob;
	}

	static IQueue<int> NewBlockingQueue()
	{
		// Looks up BlockingQueue`1 by name in IQueue's assembly and closes it over int; `1 is the
		// CLR suffix for one type parameter.
		return (IQueue<int>)Activator.CreateInstance(typeof(IQueue<>).Assembly.GetType("BlockingQueue`1").MakeGenericType(typeof(int)));
	}

	[Fact]
	public void Streaming_DefaultWorldLoadsChunksAroundThePlayerAndDropsFarOnesToTheMobManager()
	{
		Scene(null);
		Assert.Contains("Creating default world", Engine.Log);
		Assert.Contains("Seed = default", Engine.Log);
		// This overload passes if any log line satisfies the predicate.
		Assert.Contains(Engine.Log, line => line.Contains("Load World") && line.Contains("Type:Story"));
		Assert.Equal("2", terrain.persistence.LoadString("version"));
		Assert.IsType<ChunkGeneratorV2>(terrain.generator);
		Assert.Equal(WorldMode.Story, TerrainLoader.Mode);
		RunUntil(() => Shown().Count > 0);
		ChunkLoader shown = Shown()[0];
		Assert.Equal("Chunk " + shown.chunk.Origin, shown.gameObject.name);
		Vector3i o = shown.chunk.Origin;
		// dropped sits 15.5 along x from the shown chunk's origin. kept sits at the spot the
		// player moves to.
		GameObject dropped = MobAt(new Vector3(o.X + 15.5f, o.Y, o.Z)), kept = MobAt(new Vector3(500, 1, 0));
		player.transform.position = new Vector3(500, 1, 0);
		// Unity's == treats destroyed objects as null, so this waits until the mob is gone and the
		// chunk is destroyed or hidden.
		RunUntil(() => dropped == null && (shown == null || !shown.gameObject.activeSelf));
		// A hidden chunk object is expected to lose its origin suffix and go back to plain
		// "Chunk".
		Assert.True(shown == null || shown.gameObject.name == "Chunk");
		Assert.True(kept != null);
	}

	[Fact]
	public void Streaming_ALoadQueuedBeforeADropOfTheSameChunkDoesNotBringItBack()
	{
		Scene();
		RunUntil(() => Shown().Count > 0);
		Chunk chunk = Shown()[0].chunk;
		// Calling OnChunkLoaded from another thread queues the load for a frame. The drop below
		// reaches the loader before that frame runs.
		var thread = new Thread(() => terrain.OnChunkLoaded(chunk, 10));
		thread.Start();
		thread.Join();
		terrain.OnChunkDropped(chunk);
		Engine.RunFrame();
		Assert.DoesNotContain(Shown(), shown => shown.chunk == chunk);
	}

	[Fact]
	public void FGWorker_ReplacesAQueuedJobOfTheSameChunkAndRunsMainThreadJobsAtOnce()
	{
		Engine.Reset();
		var worker = new GameObject("Worker").AddComponent<FGWorker>();
		Engine.RunFrame();
		var ran = new List<int>();
		Vector3i a = new Vector3i(0, 0, 0), b = new Vector3i(16, 0, 0), c = new Vector3i(32, 0, 0);
		// Jobs submitted off the main thread are queued, so nothing runs until the frame below.
		var thread = new Thread(() => {
			worker.submit(a, () => ran.Add(1));
			worker.submit(b, () => ran.Add(2));
			worker.submit(a, () => ran.Add(3));
			worker.submitHi(c, () => ran.Add(4));
		});
		thread.Start();
		thread.Join();
		Assert.Empty(ran);
		Engine.RunFrame();
		// The high-priority job comes first and job 1 never runs, because job 3 replaced it for
		// chunk a. Job 3 is expected ahead of job 2.
		Assert.Equal(new[] { 4, 3, 2 }, ran);
		// On the main thread a job runs inside submit, so 5 is already recorded before any frame.
		worker.submit(a, () => ran.Add(5));
		Assert.Equal(5, ran.Last());
		// A main-thread job drops the older queued job of its chunk.
		thread = new Thread(() => worker.submit(b, () => ran.Add(6)));
		thread.Start();
		thread.Join();
		// This main-thread submitHi runs 7 at once. The queued 6 for the same chunk must not run
		// afterwards, so 7 is still last after the frame.
		worker.submitHi(b, () => ran.Add(7));
		Engine.RunFrame();
		Assert.Equal(7, ran.Last());
	}

	[Fact]
	public void FGWorkerAndMessageDispatcher_SpendAboutTwentyMillisecondsAFrameHoweverShortTheFrame()
	{
		Engine.Reset();
		var worker = new GameObject("Worker").AddComponent<FGWorker>();
		var receiver = new GameObject("A").AddComponent<Recorder>();
		receiver.sleep = 10;
		var dispatcher = new GameObject("Dispatcher").AddComponent<MessageDispatcher>();
		int ran = 0;
		var thread = new Thread(() => {
			for (int i = 0; i < 5; i++) {
				// Each of the five jobs and five messages costs about 10 ms.
				worker.submit(new Vector3i(i, 0, 0), () => { ran++; Thread.Sleep(10); });
				dispatcher.Send("A", "M", null, i);
			}
		});
		thread.Start();
		thread.Join();
		// A 1 ms frame, yet the expected 1 to 3 items of 10 ms each fit a per-frame budget near 20
		// ms, with room for timer slack.
		Engine.RunFrame(0.001f);
		Assert.InRange(ran, 1, 3);
		Assert.InRange(receiver.got.Count, 1, 3);
	}

	[Fact]
	public void WorldSwitch_TakesSeedModeAndGeneratorVersionFromTheWorldsFolder()
	{
		Scene(null);
		// A mob far above the origin. The world switch is expected to destroy it, as checked at
		// the end.
		GameObject mob = MobAt(new Vector3(0, 1000, 0));
		RunUntil(() => Shown().Count > 0);
		Chunk old = Shown()[0].chunk;
		// The same queued load as in the streaming test, so the switch must discard a pending load
		// from the old world.
		var thread = new Thread(() => terrain.OnChunkLoaded(old, 10));
		thread.Start();
		thread.Join();
		// The new world loads around (500, 1, 0), never at the old chunk.
		player.transform.position = new Vector3(500, 1, 0);
		string name = NewWorld("seed=flat", "version=2", "mode=creative");
		terrain.LoadWorld(name);
		Assert.Contains("Loading world " + name, Engine.Log);
		Assert.Equal(name, WorldManager.loadedWorldName);
		Assert.Equal("2", GeneratorVersion.version);
		Assert.Equal("flat", terrain.Seed);
		Assert.IsType<ChunkGeneratorFlat>(terrain.generator);
		Assert.Equal(WorldMode.creative, TerrainLoader.Mode);
		// Grass at (505,0,5) shows that the flat generator has streamed ground near the player's
		// new spot at x 500.
		RunUntil(() => World[505, 0, 5].type == BlockTypes.Grass);
		Assert.DoesNotContain(Shown(), shown => shown.chunk == old);
		Assert.True(mob == null);
		// With only a hills seed and no version line, a plain ChunkGenerator is expected.
		terrain.LoadWorld(NewWorld("seed=hills"));
		Assert.IsType<ChunkGenerator>(terrain.generator);
	}

	[Fact]
	public void ViewDistance_ApplyHorAndVerDistanceLoadFartherChunks()
	{
		// Zero distances, so only the chunk holding the origin is expected to load.
		Scene("flat", 0, 0);
		RunUntil(() => Loaded(0, 0, 0));
		// The extra frames give streaming time, so the false below reflects the distance limit
		// rather than slowness.
		Engine.RunFrames(20);
		Assert.False(Loaded(40, 0, 0));
		terrain.ApplyHorDistance(48);
		terrain.ApplyVerDistance(40);
		RunUntil(() => Loaded(40, 0, 0) && Loaded(0, 40, 0));
	}

	[Fact]
	public void RayCastForSolid_FindsSolidCellsUpToTheEndPoint()
	{
		Scene();
		RunUntil(() => Loaded(3, 5, 0));
		var start = new Vector3(0.5f, 5.5f, 0.5f);
		// The ray runs along x at height 5.5 through cells 0 to 3 of row y 5, and all of them are
		// empty here.
		Assert.False(terrain.RayCastForSolid(start, new Vector3(3, 5.5f, 0.5f)));
		World[1, 5, 0] = new Block(BlockTypes.Stone);
		Assert.True(terrain.RayCastForSolid(start, new Vector3(3, 5.5f, 0.5f)));
		World[1, 5, 0] = Helper.NoneBlock;
		World[3, 5, 0] = new Block(BlockTypes.Stone);
		// The end x of 2.9 lies in cell 2, so the stone in cell 3 is past the end point and is not
		// found.
		Assert.False(terrain.RayCastForSolid(start, new Vector3(2.9f, 5.5f, 0.5f)));
	}

	[Fact]
	public void Save_KeepsEditedBlocksBedsAndKeysForTheNextLoad()
	{
		Scene();
		// A named world, so the same save can be loaded again by name. Its folder is removed in
		// Dispose.
		string name = NewWorld("seed=flat", "version=2");
		terrain.LoadWorld(name);
		RunUntil(() => Loaded(2, 1, 2));
		World[2, 1, 2] = new Block(BlockTypes.Glass);
		World.AddBed(new Bed(new Vector3i(2, 2, 2), "Home"));
		var spawner = player.AddComponent<TerrainAwareSpawner>();
		spawner.terrain = terrain;
		player.transform.position = new Vector3(7, 8, 9);
		// Stores position (7,8,9), which the last assertion reads back under "last.pos".
		spawner.SaveLastPos();
		terrain.Save();
		// A bed placed since the save is saved by the old world's stop, before the same world reloads.
		World.AddBed(new Bed(new Vector3i(3, 2, 2), "Away"));
		terrain.LoadWorld(name);
		RunUntil(() => Loaded(2, 1, 2));
		Assert.Equal(BlockTypes.Glass, World[2, 1, 2].type);
		Assert.Equal(new[] { "Home", "Away" }, World.GetBeds().Select(bed => bed.name));
		Assert.Equal(new Vector3(7, 8, 9), World.persistence.Load("last.pos"));
	}

	static StructureLoader.StructureSpec Spec(Biome biome, TextAsset asset, params byte[] layers)
	{
		// Makes one placement per layer, each with Probability 100 and the same asset, so sharing
		// across layers and biomes can be checked.
		return new StructureLoader.StructureSpec { biome = biome, Placement = layers.Select(layer => new StructureLoader.StructurePlacement { structure = asset, layer = layer, Probability = 100 }).ToArray() };
	}

	[Fact]
	public void Structures_AreReadOncePerAssetAndStandOnTheGround()
	{
		Engine.Reset();
		var column = new TextAsset(new byte[] { 1, 2, 1, 2, BlockTypes.Glass.id, 0 });
		var loader = new GameObject("Structures").AddComponent<StructureLoader>();
		loader.Structures = new[] { Spec(Biome.Plains, column, 0, 1), Spec(Biome.Forest, column, 0), Spec(Biome.Desert, column, 0) };
		StructureIndex index = loader.index;
		// Reading index twice must give the same instance, so the index is built only once.
		Assert.Same(index, loader.index);
		// Plains layers 0 and 1 and Desert layer 0 all use one asset and are expected to share a
		// single CompressedStructure.
		CompressedStructure shared = index.Get(Biome.Plains, 0).Single().structure;
		Assert.Same(shared, index.Get(Biome.Plains, 1).Single().structure);
		Assert.Same(shared, index.Get(Biome.Desert, 0).Single().structure);
		var generator = new ChunkGeneratorV2("s", index);
		int standing = 0;
		// Scans a 64 by 64 area. A column counts when the two cells just above its floored terrain
		// height are glass, and at least four must stand this way.
		for (int x = 0; x < 64; x++)
			for (int z = 0; z < 64; z++) {
				int ground = Mathf.FloorToInt(generator.GetTerrainHeight(x, z));
				if (generator.get(x, ground + 1, z).type == BlockTypes.Glass && generator.get(x, ground + 2, z).type == BlockTypes.Glass)
					standing++;
			}
		Assert.True(standing >= 4);
	}

	[Fact]
	public void MessageDispatcher_ANewerMessageForAKeyReplacesTheQueuedOne()
	{
		Engine.Reset();
		var receiver = new GameObject("A").AddComponent<Recorder>();
		var dispatcher = new GameObject("Dispatcher").AddComponent<MessageDispatcher>();
		var thread = new Thread(() => {
			// "Gone" names no object, and this send must not stop the later messages.
			dispatcher.Send("Gone", "M", null, 0);
			dispatcher.Send("A", "M", "key", 1);
			// Sharing "key", message 2 replaces the queued 1. Message 3 has no key so it is kept
			// too, giving 2 then 3.
			dispatcher.Send("A", "M", "key", 2);
			dispatcher.Send("A", "M", null, 3);
		});
		thread.Start();
		thread.Join();
		Engine.RunFrame();
		Assert.Equal(new object[] { 2, 3 }, receiver.got);
	}

	[Fact]
	public void Queues_AreFirstInFirstOutAndCountWhatTheyHold()
	{
		var lockless = new LocklessQueue<int>(2);
		// The same first-in first-out and count checks run on both implementations through
		// IQueue<int>.
		foreach (IQueue<int> queue in new[] { lockless, NewBlockingQueue() }) {
			for (int i = 1; i <= 5; i++)
				queue.Enqueue(i);
			Assert.Equal(5, queue.count());
			for (int i = 1; i <= 5; i++)
				Assert.Equal(i, queue.Dequeue());
			Assert.Equal(0, queue.count());
		}
		// Dequeue on the empty lockless queue throws. The blocking queue is not tried here because
		// it would wait instead.
		Assert.Throws<InvalidOperationException>(() => lockless.Dequeue());
	}

	[Fact]
	public void BlockingQueue_AWokenConsumerWaitsAgainWhenAnotherTookTheItem()
	{
		IQueue<int> queue = NewBlockingQueue();
		// The object in the private _queue field is fetched by reflection and held as a monitor
		// below.
		object gate = queue.GetType().GetField("_queue", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(queue);
		Exception error = null;
		int got = 0;
		var consumer = new Thread(() => {
			try { got = queue.Dequeue(); } catch (Exception e) { error = e; }
		});
		consumer.Start();
		// Polls until the consumer thread is blocked, meaning it waits in Dequeue on the empty
		// queue.
		while (consumer.ThreadState != ThreadState.WaitSleepJoin)
			Thread.Sleep(1);
		// Monitor locks are reentrant, so this thread can Enqueue and Dequeue while holding the
		// gate. The consumer cannot proceed until the block ends, and by then item 1 is taken.
		lock (gate) {
			queue.Enqueue(1);
			Assert.Equal(1, queue.Dequeue());
		}
		// Gives the consumer time to find the queue empty again. It is expected to go back to
		// waiting rather than throw or return a stale value.
		Thread.Sleep(100);
		queue.Enqueue(2);
		// Waits at most one second for the consumer, which should then hold 2 and no error.
		consumer.Join(1000);
		Assert.Null(error);
		Assert.Equal(2, got);
	}

	[Fact]
	public void PlayerSpawn_AboveTheGroundAtTheLastBedOrWhereLastSaved()
	{
		Scene();
		var spawner = player.AddComponent<TerrainAwareSpawner>();
		spawner.terrain = terrain;
		Engine.RunFrame();
		Assert.Equal(new Vector3(0.5f, 2, 0.5f), player.transform.position);
		World.AddBed(new Bed(new Vector3i(5, 1, 5), "Bed"));
		player.SendMessage("Respawn");
		// The bed at (5,1,5) gives (5.5,3,5.5): the cell centre, two higher. The bed at (-3,4,2)
		// gives (-2.5,6,2.5) the same way.
		Assert.Equal(new Vector3(5.5f, 3, 5.5f), player.transform.position);
		player.SendMessage("RespawnAt", new Bed(new Vector3i(-3, 4, 2), "Other"));
		Assert.Equal(new Vector3(-2.5f, 6, 2.5f), player.transform.position);
		spawner.SaveLastPos();
		// A fresh spawner after SaveLastPos is expected to start at the saved position rather than
		// at a bed.
		var next = new GameObject("Next").AddComponent<TerrainAwareSpawner>();
		next.terrain = terrain;
		Engine.RunFrame();
		Assert.Equal(new Vector3(-2.5f, 6, 2.5f), next.transform.position);
	}

	[Fact]
	public void Use_ATapOnABlockSendsItsActionAndOnAnObjectOnClick()
	{
		Scene();
		RunUntil(() => Loaded(3, 1, 0));
		World[3, 1, 0] = new Block(BlockTypes.Stone);
		var inventory = ItemsTests.Settings();
		inventory.tag = "Settings";
		inventory.gameObject.SetActive(true);
		var actions = Inactive("UseBlock").AddComponent<UseBlock>();
		actions.blockAction = new[] { new UseBlock.BlockAction { name = "Stone", target = inventory.gameObject, message = "ShowFurnace" } };
		actions.gameObject.SetActive(true);
		var use = player.AddComponent<Use>();
		// The ray starts at the player's cell centre and runs along +x at height 1.5, reaching the
		// stone at (3,1,0).
		var ray = new Ray(new Vector3(0.5f, 1.5f, 0.5f), new Vector3(1, 0, 0));
		player.SendMessage("Pressed", ray);
		player.SendMessage("Releasing");
		Assert.True(inventory.invFurnace.activeSelf);
		Assert.Equal(new Vector3i(3, 1, 0), Notify.location);
		// Using a block sets Placer.isUsing, the static that Scene and Dispose clear.
		Assert.True(Placer.isUsing);
		Assert.Contains("Using block Stone", Engine.Log);
		var chest = new GameObject("Chest");
		chest.layer = 20;
		// The chest collider at x 2.5 lies on the same ray before the stone. The second press
		// should open the chest view and close the furnace one.
		chest.transform.position = new Vector3(2.5f, 1.5f, 0.5f);
		chest.AddComponent<BoxCollider>();
		chest.AddComponent<Chest>().storage = chest.AddComponent<BlockStorage>();
		player.SendMessage("Pressed", ray);
		player.SendMessage("Releasing");
		Assert.True(inventory.invChest.activeSelf && !inventory.invFurnace.activeSelf);
	}

	[Fact]
	public void BlockPlacer_PlacesTheEquippedBlockAndSelectsItInTheHandTool()
	{
		Scene();
		RunUntil(() => Loaded(3, 1, 0));
		Inventory("Stone", 0, 3);
		var hand = new GameObject("Hand");
		var loot = hand.AddComponent<BlockLoot>();
		var anims = hand.AddComponent<Recorder>();
		var placer = Tool<BlockPlacer>(p => p.handTool = hand);
		// Re-equipping the same slot is what makes the hand tool's BlockLoot show one Stone.
		equipment.Equip(InvBaseItem.Slot.Weapon, equipment.GetSlot(InvBaseItem.Slot.Weapon));
		Assert.Equal("Stone", loot.item.name);
		Assert.Equal(1, loot.count);
		// The tap targets ground (3,0,0). The block lands on top at (3,1,0), and the held stack
		// drops from 3 to 2.
		Tap(placer);
		Assert.Equal(BlockTypes.Stone, World[3, 1, 0].type);
		Assert.Equal(2, Held());
		// The placer is expected to send PlaceAnim to the hand tool, which Recorder stores as
		// "anim".
		Assert.Contains("anim", anims.got);
	}

	[Fact]
	public void BucketPlacers_PourTheBlockAndGiveTheEmptyBucketBack()
	{
		Scene();
		RunUntil(() => Loaded(5, 1, 0));
		Inventory("Water Bucket", 0, 1, "Bucket");
		// The water bucket is used up and the empty "Bucket" named by lootname takes its place.
		Tap(Tool<BucketPlacer>(p => { p.blocktype = "Water"; p.lootname = "Bucket"; }));
		Assert.Equal(BlockTypes.Water, World[3, 1, 0].type);
		Assert.Equal(0, collector.Count("Water Bucket", 0));
		Assert.Equal(1, collector.Count("Bucket", 0));
		Inventory("Acid Bucket", 0, 1, "Bucket");
		// A second Inventory call replaces the first, and this tap aims at ground cell x 5.
		Tap(Tool<AcidPlacer>(p => { p.blocktype = "Acid"; p.lootname = "Bucket"; p.acidSpeed = 3; }), 5);
		Assert.Equal(BlockTypes.Acid, World[5, 1, 0].type);
		var acid = GameObject.Find("Acid");
		Assert.Equal(new Vector3(5, 1, 0), acid.transform.position);
		Assert.Equal(3, acid.GetComponent<Acid>().acidSpeed);
	}

	[Fact]
	public void Brush_PaintsTheBlockAndUsesPaintOnlyForANewColour()
	{
		Scene();
		RunUntil(() => Loaded(3, 1, 0));
		// The item data 0x50 is the colour expected in the painted block's data.
		Inventory("Brush", 0x50, 5);
		var brush = Tool<Brush>(p => p.brushMaterial = new Material());
		Tap(brush);
		Assert.Equal(BlockTypes.Grass, World[3, 0, 0].type);
		Assert.Equal(0x50, World[3, 0, 0].data);
		Assert.Equal(4, Held());
		// A second coat of the same colour leaves the paint count at 4.
		Tap(brush);
		Assert.Equal(4, Held());
	}

	[Fact]
	public void AirReplicator_ClearsCountBlocksInward()
	{
		Scene();
		RunUntil(() => Loaded(3, -4, 0));
		Inventory("Air Replicator", 0, 2);
		// With count 3, the ground cell (3,0,0) and the two below are cleared and (3,-3,0) stays
		// dirt. One of the two replicators is used.
		Tap(Tool<AirReplicatorPlacer>(p => p.count = 3));
		for (int y = -2; y <= 0; y++)
			Assert.Equal(BlockTypes.None, World[3, y, 0].type);
		Assert.Equal(BlockTypes.Dirt, World[3, -3, 0].type);
		Assert.Equal(1, Held());
	}

	[Fact]
	public void SolidReplicator_CopiesTheBlockOutwardFromTheFace()
	{
		Scene();
		RunUntil(() => Loaded(3, 4, 0));
		Inventory("Solid Replicator", 0, 2);
		// Three grass copies go at y 1 to 3 above the tapped ground, and y 4 stays empty.
		Tap(Tool<SolidReplicatorPlacer>(p => p.count = 3));
		for (int y = 1; y <= 3; y++)
			Assert.Equal(BlockTypes.Grass, World[3, y, 0].type);
		Assert.Equal(BlockTypes.None, World[3, 4, 0].type);
		Assert.Equal(1, Held());
	}

	[Fact]
	public void Tnt_APlacedBlockBlowsASphereAndHurtsAMobAndAFuseInUnloadedTerrainWaits()
	{
		Scene();
		RunUntil(() => Loaded(3, -3, 0));
		Inventory("TNT", 0, 2);
		var playerHealth = player.AddComponent<PlayerHealth>();
		playerHealth.enabled = false;
		var hand = new GameObject("Hand").AddComponent<BlockLoot>();
		var selection = Inactive("Selection");
		selection.AddComponent<MeshRenderer>();
		var placer = Tool<TntPlacer>(p => { p.handTool = hand.gameObject; p.selection = selection; p.explotions = new GameObject[0]; p.delay = 1; p.explosionRadius = 2; });
		Assert.Equal("TNT", hand.item.name);
		// The mob stands beside the first TNT cell, and the blast is expected to cut its 100
		// health to 50.
		Health mob = Mob(new Vector3(4.5f, 1.5f, 0.5f));
		var far = new GameObject("Far");
		far.transform.position = new Vector3(1000, 1, 0);
		// A fuse at x 1000 sits in terrain that never streams. It is expected to survive the 8
		// simulated seconds below.
		var fuse = far.AddComponent<Tnt>();
		fuse.selection = selection;
		fuse.delay = 1;
		Tap(placer);
		// One placed with no selection prefab blows and goes too.
		placer.selection = null;
		Tap(placer, 10);
		Assert.Equal(BlockTypes.TNT, World[3, 1, 0].type);
		// 80 frames of 0.1 s make 8 simulated seconds, well past the 1 s delay.
		Engine.RunFrames(80, 0.1f);
		Assert.Equal(BlockTypes.None, World[3, -1, 0].type);
		Assert.Equal(BlockTypes.None, World[5, 0, 0].type);
		// (5,0,0) is cleared but its neighbour (5,0,1) is kept, which pins down the edge of the
		// radius-2 blast.
		Assert.Equal(BlockTypes.Grass, World[5, 0, 1].type);
		Assert.Equal(50, mob.curHealth, 3);
		Assert.Contains("TNT blowed up", Engine.Log);
		Assert.True(GameObject.Find("Tnt") == null);
		Assert.False(far == null);
	}

	[Fact]
	public void SpawnPlacer_SpawnsOneSummonOnTheSelectedCell()
	{
		Scene();
		RunUntil(() => Loaded(3, 1, 0));
		player.AddComponent<AABBCharacterController>();
		Inventory("Dragon Egg", 0, 1);
		var pet = Inactive("Pet");
		pet.AddComponent<Hunger>();
		// The Summoner is added from the callback while the tool is still inactive.
		var placer = Tool<SpawnPlacer>(p => p.gameObject.AddComponent<Summoner>().summon = pet);
		Tap(placer);
		Engine.RunFrame();
		GameObject summoned = placer.summoner.prefab;
		// The summon stands at the centre of cell (3,1,0), just above the tapped ground.
		Assert.Equal(new Vector3(3.5f, 1.5f, 0.5f), summoned.transform.position);
		Tap(placer);
		Engine.RunFrame();
		// A second tap must not make another summon, so the same object is still held.
		Assert.Same(summoned, placer.summoner.prefab);
	}

	[Fact]
	public void Digger_APressOnABlockDigsItIntoTheInventory()
	{
		Scene();
		RunUntil(() => Loaded(3, 1, 0));
		World[3, 1, 0] = new Block(BlockTypes.Stone);
		Inventory("Pickaxe", 0, 1, "Stone");
		var digger = Inactive("Pickaxe").AddComponent<Digger>();
		digger.inventoryCollector = collector;
		digger.gameObject.SetActive(true);
		Tap(digger);
		Assert.Equal(BlockTypes.None, World[3, 1, 0].type);
		Assert.Equal(1, collector.Count("Stone", 0));
	}

	[Fact]
	public void Bucket_ScoopsWaterIntoTheInventory()
	{
		Scene();
		RunUntil(() => Loaded(3, 1, 0));
		World[3, 1, 0] = new Block(BlockTypes.Water);
		Inventory("Bucket", 0, 1, "Water");
		byte destroyed = 0;
		Action<byte> broken = id => destroyed = id;
		// OnDestroyBlock is static, so the handler is removed right after the tap to keep it from
		// firing in later tests.
		Digger.OnDestroyBlock += broken;
		var go = Inactive("Bucket");
		var sound = go.AddComponent<AudioSource>();
		go.AddComponent<Bucket>().inventoryCollector = collector;
		go.SetActive(true);
		// Tap takes any component. Passing the AudioSource parents its object, and with it the
		// Bucket, into the hand.
		Tap(sound);
		Digger.OnDestroyBlock -= broken;
		Assert.Equal(BlockTypes.None, World[3, 1, 0].type);
		Assert.Equal(1, collector.Count("Water", 0));
		Assert.True(sound.isPlaying);
		Assert.Equal(BlockTypes.Water.id, destroyed);
	}

	[Fact]
	public void Acid_EatsDownwardLeavingAThreeHighColumnUntilGlass()
	{
		Scene();
		RunUntil(() => Loaded(3, -5, 0));
		World[3, -3, 0] = new Block(BlockTypes.Glass);
		var acid = new GameObject("Acid");
		acid.transform.position = new Vector3(3, 1, 0);
		acid.AddComponent<Acid>().acidSpeed = 0.5f;
		// 35 frames of 0.1 s give 3.5 s at speed 0.5, enough for the acid to have moved down to y
		// -2.
		Engine.RunFrames(35, 0.1f);
		Assert.Equal(BlockTypes.Acid, World[3, -2, 0].type);
		Assert.Equal(BlockTypes.None, World[3, 1, 0].type);
		Assert.Contains("Acid moved down", Engine.Log);
		// In 40 more frames the acid is expected to clear y 0 to -2, stop at the glass at -3 and
		// be destroyed.
		Engine.RunFrames(40, 0.1f);
		for (int y = -2; y <= 0; y++)
			Assert.Equal(BlockTypes.None, World[3, y, 0].type);
		Assert.Equal(BlockTypes.Glass, World[3, -3, 0].type);
		Assert.True(acid == null);
	}

	[Fact]
	public void SphereSky_FollowsThePlayer()
	{
		Engine.Reset();
		var target = new GameObject("Player");
		target.transform.position = new Vector3(5, 6, 7);
		var sky = Inactive("Sky").AddComponent<SphereSky>();
		sky.player = target.transform;
		sky.gameObject.SetActive(true);
		Engine.RunFrames(60);
		Assert.True(Vector3.Distance(target.transform.position, sky.transform.position) < 0.001f);
	}

	[Fact]
	public void DieAtNight_BurnsAMobInLightPastItsMaximumWithoutWrappingTheLight()
	{
		Scene();
		RunUntil(() => Loaded(8, 1, 8));
		// Lava sits seven cells from the mob's cell along z, and the red light expected there is
		// 8.
		World[8, 1, 1] = new Block(BlockTypes.Lava);
		var clock = Inactive("DaynightCycleMobile");
		clock.AddComponent<DayTimeManager>().dayStart = 0.5f;
		clock.SetActive(true);
		Health mob = Mob(new Vector3(8.5f, 1, 8.5f));
		var burn = mob.gameObject.AddComponent<DieAtNight>();
		burn.fireEffect = Inactive("Fire");
		burn.MaxLight = new Color32(200, 255, 255, 255);
		// 15 frames of 0.1 s give 1.5 s. The burn is expected to take 10 health and zero the
		// experience gain.
		Engine.RunFrames(15, 0.1f);
		Assert.Equal(8, World[8, 1, 8].light.R);
		Assert.Equal(0, mob.GetComponent<BehaviourController>().experienceGain);
		Assert.Equal(90, mob.curHealth, 3);
	}

	[Fact]
	public void DieAtNight_AWrappedRangeBurnsTheMobOnlyInItsGap()
	{
		Scene();
		RunUntil(() => Loaded(8, 1, 8));
		var clock = Inactive("DaynightCycleMobile");
		clock.AddComponent<DayTimeManager>().dayStart = 0.5f;
		clock.SetActive(true);
		// At noon the blue light is 240: outside the range from 250 round to 200, inside the one from 230.
		var mobs = new List<Health>();
		// With min 250 the range wraps past 255 to 200, so noon's 240 falls in the gap and mob 0
		// burns. With min 230 the gap is only between 200 and 230, so mob 1 is unhurt.
		foreach (byte min in new byte[] { 250, 230 }) {
			Health mob = Mob(new Vector3(8.5f, 1, 8.5f));
			var burn = mob.gameObject.AddComponent<DieAtNight>();
			burn.fireEffect = Inactive("Fire");
			burn.MinLight = new Color32(0, 0, min, 255);
			burn.MaxLight = new Color32(255, 255, 200, 255);
			mobs.Add(mob);
		}
		Engine.RunFrames(15, 0.1f);
		Assert.True(mobs[0].curHealth < 100);
		Assert.Equal(100, mobs[1].curHealth, 3);
	}

	[Fact]
	public void SelectorMatFlipsItsWaveEachMinuteAndWaypointPaintsInItsColour()
	{
		Engine.Reset();
		var sel = new GameObject("Selector").AddComponent<SelectorMat>();
		sel.material = new Material();
		Engine.RunFrame(1);
		Assert.Equal(1, sel.nextValue);
		// Sixty more one-second frames cross a minute: nextValue becomes -1 and prevValue keeps
		// the earlier 1.
		Engine.RunFrames(60, 1);
		Assert.Equal(-1, sel.nextValue);
		Assert.Equal(1, sel.prevValue);
		var point = new GameObject("Waypoint").AddComponent<Waypoint>();
		point.color = Color.red;
		point.delay = 1;
		// OnDrawGizmos is non-public, so it is invoked by reflection. The colour it leaves in
		// Gizmos.color is then checked.
		typeof(Waypoint).GetMethod("OnDrawGizmos", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(point, null);
		Assert.Equal(Color.red, Gizmos.color);
	}
}
