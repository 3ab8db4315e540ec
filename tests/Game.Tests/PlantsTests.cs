/*
 * Tests for tree growth, dig particles, texture and material set-up, theme packs, particles,
 * night-time eyes, screen fades and a spinning ball. Each test resets Engine and builds its game
 * objects by hand. It then advances simulated time with Engine.RunFrames at a fixed step and
 * checks world blocks, exact Engine.Log lines, or private fields read by reflection through Field
 * and Prop. World builds a flat terrain into the shared world field and waits for its chunks, and
 * Count tallies one block type around a column. Dispose undoes what tests leave behind: the
 * running world, theme folders, the no_herobrine file and the dig-particle setting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;
using Blocksters.MathLib;
using Blocksters.Terrain.chunk;
using Blocksters.Terrain.generator;
using Blocksters.Terrain.renderer;

public class PlantsTests : IDisposable
{
	/// <summary>
	/// Set only by World; it stays null in tests without terrain, which is why Dispose checks it.
	/// </summary>
	PriorityWorld world;
	/// <summary>
	/// Static and read once; theme pack folders and the no_herobrine switch file are made under
	/// this folder and removed in Dispose.
	/// </summary>
	static readonly string data = Application.persistentDataPath;

	/// <summary>
	/// xUnit builds a new instance per test and disposes it afterwards, so this runs after every
	/// test, pass or fail.
	/// </summary>
	public void Dispose()
	{
		if (world != null)
			world.Stop();
		Engine.Reset();
		// Directory.Delete throws on a missing folder, hence the check; true removes its contents
		// too.
		if (Directory.Exists(data + "/Themes"))
			Directory.Delete(data + "/Themes", true);
		// File.Delete does nothing when the file is absent, so no check is needed here.
		File.Delete(Path.Combine(data, "no_herobrine"));
		// The dig test turns this static setting off; putting it back keeps later tests on the
		// default.
		GameSettings.enableDigParticles = true;
	}

	static object Field(object o, string name)
	{
		// Reads a private instance field by name; GetField returns null for an unknown name, which
		// surfaces here as a NullReferenceException.
		return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
	}

	// What the game set on a material (the stand-in keeps it privately).
	static object Prop(Material m, string key)
	{
		// Throws KeyNotFoundException if the game never set that key on the material.
		return ((Dictionary<string, object>)Field(m, "properties"))[key];
	}

	static int Logged(string text)
	{
		// Counts whole-line matches only, so a log line that merely contains the text is not
		// counted.
		return Engine.Log.FindAll(delegate(string l) { return l == text; }).Count;
	}

	static GameObject Go(string name, Vector3 pos)
	{
		GameObject go = new GameObject(name);
		go.transform.position = pos;
		return go;
	}

	// A flat world (ground at y <= 0) loaded for x in -48..63 and y, z in -16..31, as the scene's terrain.
	void World()
	{
		// The loader sits on an inactive object that is never activated here, so the world it
		// exposes is the one assigned below.
		GameObject go = new GameObject("Terrain");
		go.SetActive(false);
		TerrainLoader terrain = go.AddComponent<TerrainLoader>();
		world = new PriorityWorld(new ChunkGeneratorFlat("flat"), new Vector3i(48, 16, 16), new Vector3i(64, 32, 32), new MemoryWorldPersistence("flat"));
		world.FollowPlayer(new Vector3i(0, 0, 0));
		terrain.world = world;
		// One ten-second deadline covers every wait below; once it passes, the loops stop quietly
		// and the later block asserts fail instead.
		DateTime end = DateTime.Now.AddSeconds(10);
		// Samples one cell every 16 along each axis: 7 x values (-48 to 48) by 3 y and 3 z values,
		// 63 cells in all, waiting on each until it is no longer Unknown.
		for (int x = -48; x < 64; x += 16)
			for (int y = -16; y < 32; y += 16)
				for (int z = -16; z < 32; z += 16)
					while (world[x, y, z].type == BlockTypes.Unknown && DateTime.Now < end)
						Thread.Sleep(5);
		// Made last, after the chunks are in, holding the loader as its terrain.
		new GameObject("Database").AddComponent<MasterDatabase>().terrain = terrain;
	}

	/// <summary>
	/// Scans a 17 by 32 by 17 box: x from cx-8 to cx+8, y from 0 to 31, z from -8 to 8. For cx =
	/// -36 that is x -44 to -28; trees 24 apart never share a box.
	/// </summary>
	int Count(int cx, BlockType type)
	{
		int n = 0;
		for (int x = cx - 8; x <= cx + 8; x++)
			for (int y = 0; y < 32; y++)
				for (int z = -8; z <= 8; z++)
					if (world[x, y, z].type == type)
						n++;
		return n;
	}

	[Fact]
	public void SaplingsGrowIntoTreesPauseWhereUnknownAndGoAway()
	{
		Engine.Reset();
		World();
		// grower, sapling, bark, leaves, steps past height, bark past height, leaf count (-1: noise-shaped)
		object[][] trees = {
			new object[] { (Func<GameObject, MonoBehaviour>)(g => g.AddComponent<PinePlant>()), BlockTypes.PinePlant, BlockTypes.Bark, BlockTypes.PineLeaves, 2, 0, 122 },
			new object[] { (Func<GameObject, MonoBehaviour>)(g => g.AddComponent<SprucePlant>()), BlockTypes.SprucePlant, BlockTypes.Bark, BlockTypes.PineLeaves, 2, 0, 210 },
			new object[] { (Func<GameObject, MonoBehaviour>)(g => g.AddComponent<PoplarPlant>()), BlockTypes.PoplarPlant, BlockTypes.Bark, BlockTypes.PoplarLeaves, 2, -1, -1 },
			new object[] { (Func<GameObject, MonoBehaviour>)(g => g.AddComponent<PalmPlant>()), BlockTypes.PalmPlant, BlockTypes.CocoBark, BlockTypes.CocoLeaves, 5, 3, -1 },
		};
		var growers = new List<MonoBehaviour>();
		var strays = new List<GameObject>();
		// Trees stand at x = -36, -12, 12 and 36, one per table row. Each sapling block sits at y
		// 1 on the ground, with its grower centred in that cell and growEvery cut to 2 seconds. A
		// second grower 12 cells away in z has no sapling block under it and is expected to remove
		// itself.
		for (int i = 0; i < 4; i++) {
			int cx = -36 + 24 * i;
			world[cx, 1, 0] = new Block((BlockType)trees[i][1]);
			var add = (Func<GameObject, MonoBehaviour>)trees[i][0];
			var grower = add(Go("Tree", new Vector3(cx + 0.5f, 1, 0.5f)));
			grower.GetType().GetField("growEvery").SetValue(grower, 2f);
			growers.Add(grower);
			strays.Add(Go("No sapling", new Vector3(cx + 0.5f, 1, 12.5f)));
			add(strays[i]);
		}
		// 26 frames of 0.25 s make 6.5 s, enough for two growth log lines per tree at one step
		// every 2 s.
		Engine.RunFrames(26, 0.25f);
		string[] logs = { "Pine tree is growed up", "Spruce tree is growed up", "Poplar tree is growed up", "Palm tree is growed up" };
		for (int i = 0; i < 4; i++) {
			Assert.True(strays[i] == null);
			Assert.Equal(2, Logged(logs[i]));
			// Moving the growers 1000 cells away puts them outside the loaded x range, where
			// blocks read as Unknown.
			growers[i].transform.position += new Vector3(1000, 0, 0);
		}
		// Another 6 s pass, yet the log counts stay at 2, so growth waits while the cells are
		// unknown.
		Engine.RunFrames(24, 0.25f);
		for (int i = 0; i < 4; i++) {
			Assert.Equal(2, Logged(logs[i]));
			growers[i].transform.position -= new Vector3(1000, 0, 0);
		}
		// 40 s more after moving back is long enough for every tree to finish and its grower to
		// go.
		Engine.RunFrames(160, 0.25f);
		for (int i = 0; i < 4; i++) {
			int cx = -36 + 24 * i, h = (int)Field(growers[i], "height");
			Assert.True(growers[i] == null);
			// Log lines equal the private height plus the table's extra steps: a pine of height h
			// logs h + 2 lines, a palm h + 5.
			Assert.Equal(h + (int)trees[i][4], Logged(logs[i]));
			Assert.Equal((BlockType)trees[i][2], world[cx, 1, 0].type);
			// Poplar's -1 skips the bark check; the palm expects h + 3 bark blocks in its box.
			if ((int)trees[i][5] >= 0)
				Assert.Equal(h + (int)trees[i][5], Count(cx, (BlockType)trees[i][2]));
			int leaves = Count(cx, (BlockType)trees[i][3]);
			// Pine and spruce expect exact leaf counts; the noise-shaped poplar and palm need only
			// at least 10.
			Assert.True((int)trees[i][6] < 0 ? leaves >= 10 : leaves == (int)trees[i][6], i + " leaves " + leaves);
		}
		// The palm stands at cx = 36, so its box holds the four coco beans.
		Assert.Equal(4, Count(36, BlockTypes.CocoBean));
	}

	// A short tap straight down onto the ground cell (x, 0, 0), as the game's input sends it.
	static void Tap(GameObject tool, int x)
	{
		// The ray starts 3.5 above the ground cell's centre and points straight down, so the first
		// solid cell it meets is (x, 0, 0).
		tool.SendMessage("Pressed", new Ray(new Vector3(x + 0.5f, 3.5f, 0.5f), new Vector3(0, -1, 0)));
		tool.SendMessage("Releasing");
		Engine.RunFrame();
	}

	[Fact]
	public void APlacedPineSaplingGrowsIntoAPineAtTheToolsPace()
	{
		Engine.Reset();
		World();
		GameObject player = Go("Player", Vector3.zero);
		player.tag = "Player";
		ItemSlot slot = new ItemSlot();
		// One Pine Plant item sits in the slot; placing it empties the slot, as checked below.
		slot.item = new InvGameItem(new InvBaseItem { name = "Pine Plant" }, 0, 1);
		GameObject tool = Go("Placer", Vector3.zero);
		// The tool stays inactive while it is wired, so its startup finds the equipment, collector
		// and growEvery already set.
		tool.SetActive(false);
		BlockPlacer placer = tool.AddComponent<BlockPlacer>();
		placer.equipment = player.AddComponent<InvEquipment>();
		placer.equipment.Equip(InvBaseItem.Slot.Weapon, slot);
		placer.collector = player.AddComponent<InventoryCollector>();
		placer.collector.equipment = placer.equipment;
		placer.growEvery = 0.5f;
		tool.SetActive(true);
		// Tapping ground cell (0, 0, 0) places the sapling in the cell above it, (0, 1, 0).
		Tap(tool, 0);
		PinePlant grower = GameObject.Find("Plant").GetComponent<PinePlant>();
		// The placer hands its own growEvery to the grower it creates.
		Assert.Equal(0.5f, grower.growEvery);
		Assert.Null(slot.item);
		// 80 frames of 0.25 s make 20 s, or 40 growth steps at 0.5 s; the grown pine has the same
		// 122 leaves as in the first test.
		Engine.RunFrames(80, 0.25f);
		Assert.True(grower == null);
		Assert.Equal(BlockTypes.Bark, world[0, 1, 0].type);
		Assert.Equal(122, Count(0, BlockTypes.PineLeaves));
	}

	[Fact]
	public void ADigLeavesItsParticleOnlyWhileTheSettingIsOnAndItsPiecesFlyOutAndGo()
	{
		Engine.Reset();
		World();
		GameObject piece = Go("Piece", Vector3.zero);
		piece.SetActive(false);
		// An inactive template carrying an ItemMotor; the pieces checked below carry that motor.
		piece.AddComponent<ItemMotor>();
		// The particle's prefab lies under an inactive object, so only its copies wake.
		GameObject prefab = Go("Dust", Vector3.zero), prefabs = Go("Prefabs", Vector3.zero);
		prefabs.SetActive(false);
		prefab.transform.parent = prefabs.transform;
		BlockDestroyParticle dust = prefab.AddComponent<BlockDestroyParticle>();
		dust.effectObject = piece;
		dust.detail = 0.5f;
		dust.startingRadius = 1;
		dust.velocity = new Vector3(2, 2, 2);
		GameObject tool = Go("Shovel", Vector3.zero);
		tool.SetActive(false);
		Digger digger = tool.AddComponent<Digger>();
		digger.inventoryCollector = tool.AddComponent<InventoryCollector>();
		digger.destroyParticle = dust;
		tool.SetActive(true);
		// Digs ground cell x = 3; the leftover particle sits at the cell's corner (3, 0, 0), not
		// at the tap point 3.5.
		Tap(tool, 3);
		// "Dust(Clone)" is the name Unity gives an Instantiate copy of the "Dust" object.
		GameObject left = GameObject.Find("Dust(Clone)");
		Assert.Equal(new Vector3(3, 0, 0), left.transform.position);
		// Five pieces are expected under the copy, the first already moving.
		Assert.Equal(5, left.transform.childCount);
		Assert.NotEqual(Vector3.zero, left.transform.GetChild(0).GetComponent<ItemMotor>().velocity);
		// After 1.1 s the copy has removed itself.
		Engine.RunFrames(11, 0.1f);
		Assert.True(left == null);
		// With the setting off the dig still removes the block, but no particle copy appears.
		GameSettings.enableDigParticles = false;
		Tap(tool, 4);
		Assert.Equal(BlockTypes.None, world[4, 0, 0].type);
		Assert.Null(GameObject.Find("Dust(Clone)"));
	}

	[Fact]
	public void AtlasLoaderSetsTileSizeTileIdsAndLogsColourCodes()
	{
		Engine.Reset();
		AtlasLoader atlas = new GameObject("Atlas").AddComponent<AtlasLoader>();
		atlas.HorizontalTextures = 16;
		atlas.VerticalTextures = 8;
		atlas.Padding = 0.1f;
		atlas.material = new Material();
		Engine.RunFrame();
		Vector4 size = (Vector4)Prop(atlas.material, "_TextureSize");
		// Padding 0.1 leaves 0.9 of each axis to share: 0.9 / 16 = 0.05625 across and 0.9 / 8 =
		// 0.1125 down.
		Assert.Equal(0.05625f, size.x, 5);
		Assert.Equal(0.1125f, size.y, 5);
		// 16 by 8 tiles give 128 entries.
		Assert.Equal(128, MeshBuilder.textureUv.Length);
		// Entries run row by row: index 7 * 16 + 3 = 115 is column 3 of row 7, stored in tile
		// units as 1 by 1.
		Rect tile = MeshBuilder.textureUv[7 * 16 + 3];
		Assert.Equal(new float[] { 3, 7, 1, 1 }, new[] { tile.x, tile.y, tile.width, tile.height });
		// An exact line of colour codes must appear in the log.
		Assert.Contains("240, 247, 255, 127, 15, 11, 7, 3, 0, 48, 112, 176, ", Engine.Log);
	}

	[Fact]
	public void MipMapProbeGoesOnEveryMaterial()
	{
		Engine.Reset();
		// log2 rounds down, so 9 gives 3 like 8 does, 1 gives 0 and 256 gives 8; zero has no
		// result and throws.
		Assert.Equal(new[] { 3, 3, 0, 8 }, new[] { MipMapTextureSelector.log2(8), MipMapTextureSelector.log2(9), MipMapTextureSelector.log2(1), MipMapTextureSelector.log2(256) });
		Assert.Throws<ArgumentException>(() => MipMapTextureSelector.log2(0));
		MipMapTextureSelector selector = new GameObject("Probe").AddComponent<MipMapTextureSelector>();
		selector.sampleTexture = new Texture2D(256, 128);
		selector.materials = new[] { new Material(), new Material() };
		Engine.RunFrame();
		Texture2D probe = (Texture2D)Prop(selector.materials[0], "_MipMap");
		// One probe texture is shared by every material; it is sized like the sample texture and
		// set to repeat.
		Assert.Same(probe, Prop(selector.materials[1], "_MipMap"));
		Assert.Equal(new[] { 256, 128 }, new[] { probe.width, probe.height });
		Assert.Equal(TextureWrapMode.Repeat, probe.wrapMode);
	}

	[Fact]
	public void ShaderLODSwapsMaterialsByCameraDistance()
	{
		Engine.Reset();
		// The camera starts 100 away along x from the chunk at the origin.
		GameObject cam = Go("Camera", new Vector3(100, 0, 0));
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		GameObject chunk = Go("Chunk", Vector3.zero);
		chunk.AddComponent<MeshRenderer>();
		ShaderLOD lod = chunk.AddComponent<ShaderLOD>();
		lod.close = new[] { new Material() };
		lod.far = new[] { new Material() };
		lod.renderer.materials = lod.close;
		// After 2.5 s the close materials are still in place, so the swap is not immediate.
		Engine.RunFrames(50, 0.05f);
		// Assert.Same checks that the renderer holds the very array given to the component, not an
		// equal copy.
		Assert.Same(lod.close, lod.renderer.materials);
		Engine.RunFrames(20, 0.05f);
		// By 3.5 s the far array is in; moving the camera near brings the close one back within 3
		// s.
		Assert.Same(lod.far, lod.renderer.materials);
		cam.transform.position = new Vector3(20, 16, 16);
		Engine.RunFrames(60, 0.05f);
		Assert.Same(lod.close, lod.renderer.materials);
	}

	[Fact]
	public void ChosenPackIsCopiedIntoCurrentAndLoadedByThemeManager()
	{
		Engine.Reset();
		// A Red pack sits beside the Current folder, which holds an old file that choosing a pack
		// must remove.
		Directory.CreateDirectory(data + "/Themes/Red");
		Directory.CreateDirectory(data + "/Themes/Current");
		File.WriteAllText(data + "/Themes/Red/textures.png", "red");
		File.WriteAllText(data + "/Themes/Current/old.png", "old");
		ThemeManager theme = new GameObject("ThemeManager").AddComponent<ThemeManager>();
		theme.texture = new Texture2D(1, 1);
		theme.texture.name = "atlas";
		GameObject entry = new GameObject("Pack");
		entry.AddComponent<UILabel>();
		entry.AddComponent<UICheckbox>();
		entry.AddComponent<UIRadioEvent>();
		// Registered so TextureManager can create one entry per pack from it.
		Engine.RegisterAsset("Pack", entry);
		TextureManager packs = new GameObject("Packs").AddComponent<TextureManager>();
		packs.prefab = entry;
		Engine.RunFrames(120, 0.02f);
		// After 2.4 s the list holds two entries, Default and Red; Current is not listed as a
		// pack.
		Assert.Equal(2, packs.transform.childCount);
		Assert.Contains("Default", packs.packNames.ToArray());
		string loading = "Loading file " + Path.Combine(data + "/Themes/Current", "textures.png") + " for texture atlas";
		// Nothing loads the Current atlas before a pack is chosen.
		Assert.Equal(0, Logged(loading));
		for (int i = 0; i < 2; i++)
			if (packs.transform.GetChild(i).GetComponent<UILabel>().text == "Red")
				packs.transform.GetChild(i).gameObject.SendMessage("OnClick");
		// The copy happens during the click itself: Current gets Red's file and loses old.png
		// before any frame runs.
		Assert.Equal("red", File.ReadAllText(data + "/Themes/Current/textures.png"));
		Assert.False(File.Exists(data + "/Themes/Current/old.png"));
		Engine.RunFrames(110, 0.02f);
		// Within 2.2 s more the theme manager loads the new atlas once.
		Assert.Equal(1, Logged(loading));
	}

	[Fact]
	public void ParticleMovesBlendsItsColoursAndDiesAfterLifeOrOnLanding()
	{
		Engine.Reset();
		World();
		Transform emitter = Go("Emitter", Vector3.zero).transform;
		OSParticleSettings settings = new OSParticleSettings();
		settings.localVelocity = new Vector3(0, 1, 0);
		settings.particleMinSize = settings.particleMaxSize = 2;
		settings.animateColor = true;
		// Four animation colours, from black to white.
		settings.animationColor = new[] { Color.black, Color.white, Color.white, Color.white };
		Material shared = new Material();
		OSParticleController flying = Particle(new Vector3(0.5f, 5, 0.5f), settings, emitter, shared);
		// The same settings object is changed and reused for the second particle; the asserts
		// expect the first to keep its upward speed of 1.
		settings.localVelocity = new Vector3(0, -2, 0);
		settings.lifeMin = settings.lifeMax = 10;
		settings.animateColor = false;
		OSParticleController falling = Particle(new Vector3(0.5f, 3, 0.5f), settings, emitter, shared);
		// At 0.3 s the first particle's colour is halfway from black to white, in both the
		// material colour and _TintColor.
		Engine.RunFrames(6, 0.05f);
		Material own = flying.renderer.material;
		// The particle works on its own material instance, leaving the shared one untouched.
		Assert.NotSame(shared, own);
		Assert.Equal(0.5f, own.color.r, 2);
		Assert.Equal(0.5f, ((Color)Prop(own, "_TintColor")).g, 2);
		Assert.Equal(2f, flying.transform.localScale.x);
		Engine.RunFrames(14, 0.05f);
		// At 1 s it has risen 1 unit from y 5.
		Assert.Equal(6f, flying.transform.position.y, 3);
		// The falling particle, given a 10 s life, is gone by 1 s because it died on landing.
		Assert.True(falling == null);
		// The rising one is still alive at 1.9 s and gone by 2.1 s.
		Engine.RunFrames(18, 0.05f);
		Assert.True(flying != null);
		Engine.RunFrames(4, 0.05f);
		Assert.True(flying == null);
	}

	static OSParticleController Particle(Vector3 pos, OSParticleSettings settings, Transform emitter, Material shared)
	{
		GameObject go = Go("Particle", pos);
		go.AddComponent<MeshRenderer>().material = shared;
		// A small collider, so the particle can land on terrain.
		go.AddComponent<AABBCharacterController>().eRadius = new Vector3(0.1f, 0.1f, 0.1f);
		OSParticleController particle = go.AddComponent<OSParticleController>();
		// Settings and emitter go in after the components exist.
		particle.InitParticleSettings(settings, emitter);
		return particle;
	}

	[Fact]
	public void EyesAppearAtNightUnlessTheSwitchFileExists()
	{
		Engine.Reset();
		Go("Player", new Vector3(5, 3, 5)).tag = "Player";
		DayTimeManager clock = new GameObject("Clock").AddComponent<DayTimeManager>();
		// The clock is disabled, so its time stays at 3.9 throughout.
		clock.enabled = false;
		clock.time = 3.9f;
		Engine.RegisterAsset("Eye", new GameObject("Eye"));
		EyeManager eyes = new GameObject("Eyes").AddComponent<EyeManager>();
		eyes.eyes = new[] { "Eye" };
		eyes.timeManager = clock;
		// Steps in 1 s frames, up to 600, until the first eye appears.
		for (int i = 0; i < 600 && eyes.transform.childCount == 0; i++)
			Engine.RunFrame(1f);
		Vector3 d = eyes.transform.GetChild(0).position - new Vector3(5, 3, 5);
		// The eye spawns level with the player, about 60 to 99 units away across the ground.
		Assert.Equal(0f, d.y);
		Assert.InRange((float)Math.Sqrt(d.x * d.x + d.z * d.z), 59.9f, 99.1f);
		// Within 5 s the eye has gone again.
		Engine.RunFrames(5, 1f);
		Assert.Equal(0, eyes.transform.childCount);

		// Only the file's presence matters in this test.
		File.WriteAllText(Path.Combine(data, "no_herobrine"), "");
		eyes = new GameObject("Eyes").AddComponent<EyeManager>();
		eyes.eyes = new[] { "Eye" };
		eyes.timeManager = clock;
		// A new manager logs that it disables itself and shows no eye in 700 s.
		Engine.RunFrames(700, 1f);
		Assert.Contains("Disabling evil", Engine.Log);
		Assert.Equal(0, eyes.transform.childCount);
	}

	[Fact]
	public void FadesGoToColourAndBackThenLeave()
	{
		Engine.Reset();
		GameObject glow = new GameObject("Glow");
		Engine.RegisterAsset("Glow", glow);
		// After 0.25 s the overlay is about half opaque, and fully opaque at 1.25 s with the shown
		// object alive; both are gone by 2.25 s.
		Fade.DoFade(Color.black, 0.5f, 0.5f, 1f, glow);
		Assert.Contains("Starting fade", Engine.Log);
		// Field reads the object the fade keeps in its private pref field, so its removal can be
		// checked later.
		GUITexture overlay = GameObject.FindWithTag("Fade").guiTexture;
		GameObject shown = (GameObject)Field(overlay.GetComponent<Fade>(), "pref");
		// The overlay draws a 1 pixel wide texture.
		Assert.Equal(1, overlay.texture.width);
		Engine.RunFrames(5, 0.05f);
		Assert.InRange(overlay.color.a, 0.45f, 0.55f);
		Engine.RunFrames(20, 0.05f);
		Assert.Equal(1f, overlay.color.a);
		Assert.True(shown != null);
		Engine.RunFrames(20, 0.05f);
		Assert.True(overlay == null && shown == null);

		// FadeDie holds at full opacity until FadeBack is called; after 10 s it is still opaque.
		FadeDie.DoFade(Color.black, 2);
		overlay = GameObject.Find("Fade").guiTexture;
		Engine.RunFrames(200, 0.05f);
		Assert.Equal(1f, overlay.color.a);
		// FadeBack(0.5) brings it to about half within 0.2 s and removes the overlay by 0.7 s.
		overlay.GetComponent<FadeDie>().FadeBack(0.5f);
		Engine.RunFrames(4, 0.05f);
		Assert.InRange(overlay.color.a, 0.45f, 0.55f);
		Engine.RunFrames(10, 0.05f);
		Assert.True(overlay == null);
	}

	[Fact]
	public void ScreenFreezeShowsItsOwnScreenshotThenFadesOut()
	{
		Engine.Reset();
		// Two overlays at once: a 1024 wide screenshot under the FadeTexture tag and a 1 pixel
		// colour overlay under Fade.
		Fade.DoTextureFade(0.5f, 0.5f);
		Fade.DoFade(Color.red, 0.5f, 0.5f, 5f, null);
		Engine.RunFrame(0.05f);
		Assert.Equal(1024, GameObject.FindWithTag("FadeTexture").guiTexture.texture.width);
		Assert.Equal(1, GameObject.FindWithTag("Fade").guiTexture.texture.width);
		Engine.RunFrames(25, 0.05f);
		// After 1.3 s the screenshot overlay has gone, while the colour fade, given 5 s, remains.
		Assert.Null(GameObject.FindWithTag("FadeTexture"));
		Assert.NotNull(GameObject.FindWithTag("Fade"));
	}

	[Fact]
	public void BallRotatesEveryFrame()
	{
		Engine.Reset();
		BallRotate ball = new GameObject("Ball").AddComponent<BallRotate>();
		Engine.RunFrames(3);
		// Each frame turns the ball 4 degrees about x and 6 about y; a Dot close to 1 allows for
		// float drift.
		Quaternion step = Quaternion.Euler(4, 6, 0);
		Assert.True(Quaternion.Dot(step * step * step, ball.transform.rotation) > 0.99999f);
	}
}
