/*
 * Each xUnit test builds a small scene from new GameObjects with the builders below (Add, Off,
 * Prefab, Item, Holding, Player, Rider, Settings, Staff). It drives the scene with Engine.RunFrame
 * or RunFrames and SendMessage, then asserts on item counts, attribute values, PlayerPrefs,
 * Notify.message and the lines gathered in Engine.Log. The constructor clears shared static state
 * before each test, and Dispose puts back what a test may have changed. Builders depend on one
 * another: Player fills the health, mana and terrain fields that later builders and asserts read.
 * Holding must run before Bag or New can find the items.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using Blocksters.MathLib;
using Blocksters.Terrain;
using Blocksters.Terrain.chunk;
using Blocksters.Terrain.generator;
using UnityEngine;
using UnityEngine.AnimBehaviours;
using Xunit;
using Object = UnityEngine.Object;
using Slot = InvBaseItem.Slot;

/// <summary>
/// xUnit makes a new instance for every [Fact] and calls Dispose after it, so the constructor and
/// Dispose bracket each test on its own.
/// </summary>
public class ItemsTests : IDisposable
{
	// Answers the message the game sends to the soul catcher's staff.
	public class Receiver : MonoBehaviour
	{
		/// <summary>
		/// Messages are recorded in the order they arrive; Got reads this list back from a
		/// component's GameObject.
		/// </summary>
		public List<string> got = new List<string>();
		/// <summary>
		/// Private, yet still reached, because SendMessage looks methods up by name whatever their
		/// access.
		/// </summary>
		void AddSpellForce() { got.Add("AddSpellForce"); }
	}

	// A creature's health without the bars and label that Health's Start needs.
	public class Mob : Health
	{
		protected override void Start() { }
	}

	// Terrain of air: nothing solid between the player and a target.
	class Air : IWorld
	{
		/// <summary>
		/// Every cell reads as Helper.NoneBlock and writes are dropped, so the world never changes
		/// whatever a test does to it.
		/// </summary>
		public Block this[int x, int y, int z] { get { return Helper.NoneBlock; } set { } }
		public Block this[Vector3i p] { get { return Helper.NoneBlock; } }
		public void Modify(Dictionary<Vector3i, Block> delta) { }
		public event Action<Chunk, int> ChunkLoadedEvent { add { } remove { } }
		public event Action<Chunk> ChunkDroppedEvent { add { } remove { } }
		public void SetVisibleRadii(Vector3i load, Vector3i keep) { }
		public void FollowPlayer(Vector3i position) { }
		public void Save() { }
		public void Stop() { }
		public IList<Bed> GetBeds() { return null; }
		public void AddBed(Bed bed) { }
		public WorldMode Mode { get { return WorldMode.Story; } }
		public IWorldPersistence persistence { get { return null; } }
	}

	/// <summary>
	/// Set only by Player; Dispose stops its world only when a test built one.
	/// </summary>
	TerrainLoader terrain;
	/// <summary>
	/// Fields rather than locals, so Staff, the soul catcher and the asserts can reach the
	/// attributes Player creates.
	/// </summary>
	CharacterAttributeScaled health, mana;
	/// <summary>
	/// Captured at construction so Dispose can restore GeneratorVersion.version after any test that
	/// changes it.
	/// </summary>
	string version = GeneratorVersion.version;
	/// <summary>
	/// From the origin along +z, the way the player from Player faces; targets placed at z 3 or z 5
	/// lie on it.
	/// </summary>
	static readonly Ray ahead = new Ray(Vector3.zero, Vector3.forward);

	public ItemsTests()
	{
		Engine.Reset();
		NGUITools.mute = true;
		Notify.message.Clear();
		MasterDatabase.anvilLocation.Clear();
		// The private static ride is cleared through reflection, so no mount from an earlier test
		// carries over.
		typeof(PlayerMounted).GetField("_mounted", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
	}

	public void Dispose()
	{
		// Only tests that called Player have a world to stop.
		if (terrain != null)
			terrain.world.Stop();
		TerrainLoader.GlobalPersistence = null;
		GeneratorVersion.version = version;
		// Chained assignment: Placer.isUsing is set false first, then NGUITools.mute takes the
		// same false.
		NGUITools.mute = Placer.isUsing = false;
	}

	static GameObject Off(string name)
	{
		GameObject go = new GameObject(name);
		// An inactive object delays Awake and OnEnable until the test has wired the fields and
		// calls SetActive(true).
		go.SetActive(false);
		return go;
	}

	static T Add<T>(string name) where T : Component
	{
		// The object is active, so the component's Awake runs during AddComponent, before any
		// field is set.
		return new GameObject(name).AddComponent<T>();
	}

	static T[] Many<T>(int count) where T : Component
	{
		// Each component gets its own GameObject, named after the type.
		T[] all = new T[count];
		for (int i = 0; i < count; i++)
			all[i] = Add<T>(typeof(T).Name);
		return all;
	}

	static GameObject Prefab(string name)
	{
		GameObject go = new GameObject(name);
		// Registered under "prefabs/" plus the name, the path by which game code loads it.
		Engine.RegisterAsset("prefabs/" + name, go);
		return go;
	}

	static InvBaseItem Item(string name, int durability = 1, int price = 0, Slot slot = Slot.Weapon)
	{
		// effects starts as an empty list so Effect can append to it.
		return new InvBaseItem { name = name, durability = durability, price = price, slot = slot, effects = new List<InvEffect>() };
	}

	static InvBaseItem Effect(InvBaseItem item, InvEffect.Identifier id, float amount, float duration = 0)
	{
		// Mutates and returns the same item, so calls can be nested inside Item(...).
		item.effects.Add(new InvEffect { id = id, amount = amount, duration = duration });
		return item;
	}

	static InvGameItem New(string name, int count)
	{
		// Built through the database, so the name must be among the items that Holding gave
		// InvDatabase.
		return InvDatabase.CreateItem(name, 0, count);
	}

	// The item database, and the player's tagged inventory: a bag of two slots and the equipment,
	// holding count of the first item in its slot.
	static InventoryCollector Holding(out ItemSlot held, int count, params InvBaseItem[] items)
	{
		// The database holds exactly the items passed, in order; items[0] is the one that gets
		// equipped.
		Add<InvDatabase>("Items").items = new List<InvBaseItem>(items);
		InventoryStorage bag = Add<InventoryStorage>("Inventory");
		bag.tag = "Inventory";
		bag.storageName = "Bag";
		bag.size = 2;
		InventoryCollector collector = bag.gameObject.AddComponent<InventoryCollector>();
		collector.storage = new ItemStorage[] { bag };
		collector.equipment = bag.gameObject.AddComponent<InvEquipment>();
		// held is the very slot given to Equip, so tests see count changes made by the game
		// through it.
		held = new ItemSlot { item = New(items[0].name, count) };
		collector.equipment.Equip(items[0].slot, held);
		return collector;
	}

	static ItemSlot Bag(InventoryCollector collector, int index)
	{
		// Enumerates storage[0] again on each call; with size 2, index 0 and 1 are the two bag
		// slots, and tests write items through the slot returned.
		return new List<ItemSlot>(collector.storage[0])[index];
	}

	// The player at the origin facing +z, health 100, mana 50, on terrain of air.
	PlayerHealth Player()
	{
		// The terrain object stays inactive, so TerrainLoader's Awake never runs; the air world is
		// set by hand.
		terrain = Off("Terrain").AddComponent<TerrainLoader>();
		terrain.world = new Air();
		Add<MasterDatabase>("Master").terrain = terrain;
		PlayerHealth player = Off("Player").AddComponent<PlayerHealth>();
		player.tag = "Player";
		player.gameObject.AddComponent<TerrainCharacterController>();
		player.attributes = player.gameObject.AddComponent<CharacterAttributeList>();
		player.attributes.attributes = new CharacterAttribute[] { health = Add<CharacterAttributeScaled>("Health"), mana = Add<CharacterAttributeScaled>("Mana") };
		health.tag = "PlayerHealth";
		// Chained assignment parents both attribute objects to the player.
		health.transform.parent = mana.transform.parent = player.transform;
		health.maxValue = mana.maxValue = 100;
		health.value = 100;
		mana.value = 50;
		// No allergies, an empty array rather than null.
		player.allergies = new Allergy.Effect[0];
		player.gameObject.AddComponent<Experience>().stats = player.gameObject.AddComponent<StatsCollector>();
		player.gameObject.SetActive(true);
		return player;
	}

	// What riding swaps on the player: its motor and controls, the unmount button, the tools pivot, the camera.
	static PlayerMounted Rider(PlayerHealth player)
	{
		player.gameObject.AddComponent<CharacterMotor>();
		player.gameObject.AddComponent<FPSInputController>();
		player.gameObject.AddComponent<TouchControl>();
		player.gameObject.AddComponent<MOGAInput>();
		PlayerMounted mounted = player.gameObject.AddComponent<PlayerMounted>();
		mounted.button = new GameObject("Unmount");
		mounted.button.AddComponent<UnmountButton>();
		// No hand tools to swap while riding.
		mounted.tools = new PlayerMounted.HandTools[0];
		// These objects exist only to be found by their tags.
		new GameObject("Tools").tag = "Tools";
		new GameObject("Mobs").tag = "MOBManager";
		Add<Camera>("Camera").tag = "MainCamera";
		return mounted;
	}

	static List<string> Got(Component c)
	{
		return c.GetComponent<Receiver>().got;
	}

	// The settings window (Inventory), an object for each inspector field.
	internal static Inventory Settings()
	{
		Add<UICustomCursor>("Cursor");
		Inventory inv = Off("Settings").AddComponent<Inventory>();
		// The generic, parameterless GameObject.AddComponent<T>(), closed over each field type
		// below.
		MethodInfo add = typeof(GameObject).GetMethod("AddComponent", Type.EmptyTypes);
		// Each public GameObject field gets an inactive object named after the field; each
		// Component field gets a new component of exactly its type on its own object. Other fields
		// keep their defaults.
		foreach (FieldInfo f in typeof(Inventory).GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			if (f.FieldType == typeof(GameObject))
				f.SetValue(inv, Off(f.Name));
			else if (typeof(Component).IsAssignableFrom(f.FieldType))
				f.SetValue(inv, add.MakeGenericMethod(f.FieldType).Invoke(new GameObject(f.Name), null));
		}
		// Replaces the default with an empty list of quick slots.
		inv.quickSlots = new List<GameObject>();
		return inv;
	}

	static bool Logged(string text)
	{
		// List.Contains on strings: the whole log line must match, not a part of it.
		return Engine.Log.Contains(text);
	}

	static int Count(string prefix)
	{
		// Counts log lines that start with the prefix, so a notice logged twice counts twice.
		return Engine.Log.FindAll(l => l.StartsWith(prefix)).Count;
	}

	// Two torches (price 100 each) from two coal and 45 minutes of energy.
	static Recipe Torch(out InventoryCollector collector)
	{
		ItemSlot held;
		// One torch equipped, with Coal Ore, Energy and Stone also in the database so New can
		// create them.
		collector = Holding(out held, 1, Item("Torch", 1, 100), Item("Coal Ore"), Item("Energy"), Item("Stone"));
		// A 2-by-2 grid: two cells of one coal, one cell of energy and one left null.
		Recipe recipe = new Recipe { name = "Torch", minutes = 45, result = New("Torch", 2), ingredients = new InvGameItem[2, 2] };
		recipe.ingredients[0, 0] = recipe.ingredients[1, 0] = New("Coal Ore", 1);
		recipe.ingredients[0, 1] = New("Energy", 1);
		return recipe;
	}

	[Fact]
	public void RecipeCardShowsHeldIngredientsAndSellsForDiamonds()
	{
		InventoryCollector collector;
		Recipe torch = Torch(out collector);
		// Three coal in the first bag slot, enough for the two coal cells.
		Bag(collector, 0).item = New("Coal Ore", 3);
		DisplayRecipe card = Add<DisplayRecipe>("Card");
		card.rows = card.columns = 2;
		card.buttons = Many<RecipeItemClick>(4);
		card.craftTableIcons = Many<UISprite>(4);
		card.craftTableIndicator = Many<UISprite>(4);
		card.craftTableCounts = Many<UILabel>(4);
		card.titleLabel = Add<UILabel>("Title");
		card.price = Add<UILabel>("Price");
		card.titleLabel.font = card.gameObject.AddComponent<UIFont>();
		card.number = Add<NumberExperiment>("Price");
		card.buy = new GameObject("Buy");
		card.output = Add<RecipeItemClick>("Output");
		card.ShowRecipe(torch, collector);

		// Two torches at 100 each: 2 × 100 = 200.
		Assert.Equal("200", card.price.text);
		Assert.Equal(new[] { "", "3", "", "" }, Array.ConvertAll(card.craftTableCounts, l => l.text));
		// Coal is held (3 for 2 cells), energy is not and is marked.
		Assert.Equal(new[] { false, true, false, false }, Array.ConvertAll(card.craftTableIndicator, s => s.enabled));
		Assert.Same(torch.result, card.output.item);
		// A free recipe hides the buy button and its price; a priced one shows them again.
		card.ShowRecipe(new Recipe { name = "Stone", result = New("Stone", 1), ingredients = torch.ingredients }, null);
		Assert.Equal("", card.price.text);
		Assert.False(card.buy.activeSelf);
		card.ShowRecipe(torch, collector);
		Assert.True(card.buy.activeSelf);

		// No room, bought, then too few diamonds.
		Bag(collector, 1).item = New("Stone", 1);
		// 250 diamonds: one purchase at 200 leaves 50, and the next fails because 50 is less than
		// 200.
		DiamondManager.Award(250);
		card.SendMessage("PurchaseResult");
		Assert.True(Logged("NOTIFY: Collect_Failed"));
		Bag(collector, 1).item = null;
		card.SendMessage("PurchaseResult");
		card.SendMessage("PurchaseResult");
		Assert.Equal(50, DiamondManager.balance);
		// Only the one successful purchase added torches.
		Assert.Equal(2, collector.Count("Torch", 0));
	}

	[Fact]
	public void RecipeBookListsUnlockedThenLocked()
	{
		RecipeBook book = Add<RecipeBook>("Book");
		book.gameObject.AddComponent<UITable>();
		// Each template is registered as a prefab, so the book can instantiate it.
		book.template = Prefab("Recipe");
		book.template.AddComponent<DisplayRecipe>();
		book.lockedTemplate = Prefab("Locked recipe");
		book.lockedTemplate.AddComponent<DisplayLockedRecipe>().titleLabel = book.lockedTemplate.AddComponent<UILabel>();
		book.template.AddComponent<UIPanel>();
		InventoryCollector collector;
		Recipe torch = Torch(out collector), lamp = new Recipe { name = "Lamp", locked = true };

		// The locked lamp is listed before the torch.
		book.LoadRecipes(new List<Recipe> { lamp, torch });
		Engine.RunFrame();
		// The names a_recipe and z_recipe order the children, so the unlocked entry comes first
		// even though it was listed second.
		Transform locked = book.transform.GetChild(0), shown = book.transform.GetChild(1);
		Assert.Equal("a_recipe", shown.name);
		Assert.Equal("z_recipe", locked.name);
		Assert.Equal("Lamp", locked.GetComponent<UILabel>().text);

		// Deactivating the book removes its entries once a frame has run.
		book.gameObject.SetActive(false);
		Engine.RunFrame();
		Assert.Equal(0, book.transform.childCount);
	}

	// The anvil window of world "W" at (1,2,3), opened with 10 iron (2 points each) and a sword of
	// price 100 and durability 40 that is 10 points short of whole.
	RepairSlot Anvil(double costPerMinute)
	{
		// Player runs first, so MasterDatabase and the terrain exist before the anvil wakes.
		Player();
		// The world name and location feed the notice text and the "WAnvil" PlayerPrefs key
		// checked in the catch-up test.
		WorldManager.loadedWorldName = "W";
		RepairSlot.location = new Vector3i(1, 2, 3);
		ItemSlot held;
		Holding(out held, 1, Item("Iron"), Item("Sword", 40, 100), Item("Stone"));
		GameObject panel = Off("Anvil");
		// Each slot is a BoxCollider object parented to the still inactive panel.
		Func<string, GameObject> slot = name => {
			BoxCollider box = Add<BoxCollider>(name);
			box.transform.parent = panel.transform;
			return box.gameObject;
		};
		RepairSlot repair = slot("Material").AddComponent<RepairSlot>();
		repair.repairItemSlot = slot("Item").AddComponent<RepairItemSlot>();
		repair.repairItemSlot.repairSlot = repair;
		// Each iron mends 2 durability points.
		repair.consumables = new List<RepairSlot.ConsumableItem> { new RepairSlot.ConsumableItem { name = "Iron", repair = 2 } };
		repair.speedUp = panel.AddComponent<PurchaseSpeedUpRepair>();
		repair.speedUp.costPerMinute = costPerMinute;
		// One UITimedFill serves as both the speed-up's time display and the repair's fill.
		repair.speedUp.displayTime = repair.timedFill = panel.AddComponent<UITimedFill>();
		repair.storage = panel.AddComponent<RepairItemStorage>();
		repair.storage.size = 2;
		repair.storage.repairSlot = repair;
		repair.storage.repairItemSlot = repair.repairItemSlot;
		panel.SetActive(true);
		// Ten iron and a sword at 30 of 40, which is 10 points, or 5 iron, short.
		repair.slot.item = New("Iron", 10);
		repair.repairItemSlot.slot.item = New("Sword", 30);
		return repair;
	}

	[Fact]
	public void AnvilTicksWhileOpenAsFarAsMaterialGoes()
	{
		// 10 points of a 40-point sword cost 9.375; at 1125 a minute that is half a second.
		RepairSlot anvil = Anvil(1125);

		// After 120 ms one tick is due: iron drops from 10 to 9 and the sword rises from 30 to 32.
		Thread.Sleep(120);
		Engine.RunFrame();
		Assert.Equal(9, anvil.observedItem.count);
		Assert.Equal(32, anvil.repairItemSlot.observedItem.count);
		Assert.True(Logged("REPAIR: amount = 2"));

		// Three iron mend 6 of the 8 points; other material stops the repair.
		anvil.slot.item = New("Iron", 3);
		// 3 iron × 2 = 6, which is less than the 8 points still missing.
		Assert.Equal(6, anvil.RepairCount);
		// Stone is not among the consumables, so it mends nothing and the fill stops.
		anvil.slot.item = New("Stone", 3);
		Assert.Equal(0, anvil.RepairCount);
		Assert.False(anvil.timedFill.enabled);

		// Five iron mend the rest in 0.4 s: when the fill completes, every tick due is applied.
		anvil.slot.item = New("Iron", 5);
		Thread.Sleep(500);
		Engine.RunFrame();
		Assert.Equal(40, anvil.repairItemSlot.observedItem.count);
	}

	[Fact]
	public void AnvilCatchesUpPostsNoticeAndSellsTheRest()
	{
		// At 1 per minute, the whole repair takes 9.375 / 1 = 9.375 minutes.
		RepairSlot anvil = Anvil(1);
		GameObject panel = anvil.transform.parent.gameObject;
		DateTime end = DateTime.Now.AddMinutes(9.375);
		// Closing the window posts a notice keyed by the finish time and saves that time's string
		// under "WAnvil".
		panel.SetActive(false);
		Assert.Equal("Finished repairing...\nSword\nLocation: (1, 2, 3)", Notify.message.Values[0].text);
		Assert.InRange((Notify.message.Keys[0] - end).TotalSeconds, -2, 2);
		Assert.Equal(Notify.message.Keys[0].ToString(), PlayerPrefs.GetString("WAnvil", ""));

		// Four minutes away: two ticks are due, and no notice waits while the window is open.
		anvil.storage.start = anvil.storage.start.AddMinutes(-4);
		anvil.storage.tick = anvil.storage.tick.AddMinutes(-4);
		panel.SetActive(true);
		Assert.Equal(34, anvil.repairItemSlot.observedItem.count);
		panel.SetActive(false);
		// The notice is posted again, 4 minutes sooner than before.
		Assert.InRange((Notify.message.Keys[0] - end.AddMinutes(-4)).TotalSeconds, -2, 2);

		// Reopened: the 5.4 minutes left cost 6 diamonds.
		panel.SetActive(true);
		Assert.Equal(8, anvil.observedItem.count);
		// Five diamonds fall short of the 6 needed, so nothing changes.
		DiamondManager.Award(5);
		panel.SendMessage("Purchase");
		Assert.Equal(34, anvil.repairItemSlot.observedItem.count);
		DiamondManager.Award(5);
		panel.SendMessage("Purchase");
		// 5 + 5 − 6 = 4 diamonds left; the last 6 points use 3 iron, so 8 − 3 = 5.
		Assert.Equal(4, DiamondManager.balance);
		Assert.Equal(40, anvil.repairItemSlot.observedItem.count);
		Assert.Equal(5, anvil.observedItem.count);
		Assert.True(Logged("REPAIR: Purchase") && Logged("REPAIR: Complete"));
		Assert.False(anvil.speedUp.enabled || anvil.timedFill.enabled);
	}

	[Fact]
	public void DailyGiftAfterTwelveHoursIsMarkedTaken()
	{
		ItemSlot held;
		// Apple has durability 2, and both bag slots are then filled with stone.
		var collector = Holding(out held, 1, Item("Apple", 2), Item("Stone"));
		Bag(collector, 0).item = Bag(collector, 1).item = New("Stone", 1);
		GiftInventory gift = Add<GiftInventory>("Gift");
		gift.settings = Settings();
		gift.collector = collector;
		gift.button = Off("Gift button");
		gift.icon = Add<UISlicedSprite>("Icon");
		gift.count = gift.itemName = Add<UILabel>("Label");
		gift.gifts = new List<InvDatabase.GameItem> { new InvDatabase.GameItem { name = "Apple", count = 3 } };
		// The first frame stores a date 12 hours in the past, in Helper.SerializeDate form.
		Engine.RunFrame();
		Assert.Equal(Helper.SerializeDate(DateTime.Now.AddHours(-12)), PlayerPrefs.GetInt("Gift Date", 0));

		// One frame of 12 hours and one second brings the gift due and shows its button.
		Engine.RunFrame(12 * 3600 + 1);
		Assert.True(gift.button.activeSelf);
		gift.SendMessage("Receive");
		// The bag is full, so the first attempt fails with a notice.
		Assert.True(Logged("NOTIFY: Collect_Failed"));
		Bag(collector, 0).item = null;
		gift.SendMessage("Receive");
		Assert.Equal(6, collector.Count("Apple", 0));
		Assert.False(gift.button.activeSelf);
		// 511 marks the gift taken.
		Assert.Equal(511, PlayerPrefs.GetInt("Gift Date", 0) >> 21);
	}

	[Fact]
	public void DurabilityMigrationRunsOnce()
	{
		ItemSlot ring;
		// A ring of durability 10 is equipped; hats have durability 50.
		var collector = Holding(out ring, 1, Item("Ring", 10, 0, Slot.Ring), Item("Hat", 50, 0, Slot.Hat));
		Bag(collector, 0).item = New("Hat", 3);
		Bag(collector, 1).item = New("Hat", 2);
		// The second hat slot is locked, and the asserts show it left as it is.
		Bag(collector, 1).Locked = true;
		// A second component is added after the first has run, to show the migration does not
		// repeat.
		for (int run = 0; run < 2; run++)
		{
			collector.gameObject.AddComponent<UpdateItemsDurability>();
			Engine.RunFrames(2, 5f);
			Engine.RunFrames(8);
		}
		// 3 hats × 50 = 150 and the equipped ring 1 × 10 = 10; the locked slot keeps 2. A repeat
		// would have scaled them again.
		Assert.Equal(150, Bag(collector, 0).item.count);
		Assert.Equal(2, Bag(collector, 1).item.count);
		Assert.Equal(10, ring.item.count);
	}

	[Fact]
	public void EatingAppliesFoodAndUsesOneUp()
	{
		var player = Player();
		InvBaseItem apple = Effect(Item("Apple"), InvEffect.Identifier.HealthMagic, 10);
		// A consumable apple that adds 10 health.
		apple.options = InvBaseItem.Option.Consumable;
		ItemSlot held;
		var collector = Holding(out held, 3, apple);
		EatTool eat = Off("Eat").AddComponent<EatTool>();
		eat.inventoryCollector = collector;
		eat.equipment = collector.equipment;
		eat.useButton = Off("Use");
		eat.player = player.gameObject;
		eat.gameObject.SetActive(true);
		Engine.RunFrame();
		// Lowered after the first frame, so the effect shows: 50 + 10 = 60.
		health.value = 50;
		string eaten = null;
		Action<string, InvBaseItem> onConsume = (who, item) => eaten = who + " " + item.name;
		// OnConsume is static, so the handler is removed below to keep it out of later tests.
		EatTool.OnConsume += onConsume;

		eat.SendMessage("UseButton");
		Assert.Equal(2, held.item.count);
		EatTool.OnConsume -= onConsume;
		Assert.Equal("Player Apple", eaten);
		Assert.Equal(60, health.value);
	}

	[Fact]
	public void ChanceDropPutsLootNear()
	{
		ItemDropLoot drop = Add<ItemDropLoot>("Mine");
		// chance 1 makes the drop certain; the loot should carry count 2.
		drop.lootDrop = new LootDrop { prefab = Prefab("Diamond"), chance = 1, count = 2 };
		drop.lootDrop.prefab.AddComponent<Loot>();

		Assert.True(drop.AttemptDrop(new Vector3(1, 2, 3), Quaternion.identity));
		GameObject dropped = GameObject.Find("Diamond(Clone)");
		// The loot lands within 0.3 of the drop point.
		Assert.True((dropped.transform.position - new Vector3(1, 2, 3)).magnitude <= 0.3f);
		Assert.True(dropped.GetComponent<Loot>().count == 2 && dropped.GetComponent<Loot>().pickup);
		Assert.True(Logged("Attempt drop of Diamond with chance: 100%") && Logged("Diamond dropped!"));
	}

	// A teleport staff held with 3 uses, costing 20 mana, with the settings window and GUI shaking.
	T Staff<T>(PlayerHealth player, out ItemSlot held) where T : MonoBehaviour
	{
		var collector = Holding(out held, 3, Item("Staff"));
		GUIShaking shaking = Add<GUIShaking>("GUI Camera");
		shaking.enabled = false;
		T tool = Add<T>("Staff");
		// Set by name through reflection, so each tool type must declare public fields with these
		// names and types; GetField returns null for a missing name, and the call on it throws.
		string[] names = { "needMana", "inventoryCollector", "mana", "guiShaking", "player", "inventory", "teleportEffect" };
		// needMana is boxed as a float to match the field.
		object[] values = { 20f, collector, mana, shaking, player.gameObject, Settings(), Prefab("Effect") };
		for (int i = 0; i < names.Length; i++)
			typeof(T).GetField(names[i]).SetValue(tool, values[i]);
		return tool;
	}

	[Fact]
	public void StaffsTeleportToBedOrWorldForMana()
	{
		var player = Player();
		// Disabled: its Start (a spawn on the generated ground) finds none on the terrain of air; messages still reach it.
		TerrainAwareSpawner spawner = player.gameObject.AddComponent<TerrainAwareSpawner>();
		spawner.terrain = terrain;
		spawner.enabled = false;
		ItemSlot held;
		TeleportTool bedStaff = Staff<TeleportTool>(player, out held);
		// The teleport costs 20 of the 50 mana: 50 − 20 = 30, and the player stops being hittable.
		bedStaff.TeleportToBed(new Bed(new Vector3i(5, 6, 7), "Home"));
		Assert.Equal(30, mana.value);
		Assert.False(player.hittable);
		Engine.RunFrames(18, 0.1f);
		// After 1.8 s the player stands at the bed (5, 6, 7) offset by (0.5, 2, 0.5).
		Assert.Equal(new Vector3(5.5f, 8, 7.5f), player.transform.position);
		Assert.True(bedStaff.guiShaking.shake);
		Engine.RunFrames(27, 0.1f);
		// After 4.5 s in all, the player is hittable again and shaking is off; one of the three
		// uses is spent.
		Assert.True(player.hittable && !bedStaff.guiShaking.enabled);
		Assert.Equal(2, held.item.count);

		// A fresh Holding and staff; held now refers to the new staff's slot.
		WorldTeleportTool worldStaff = Staff<WorldTeleportTool>(player, out held);
		worldStaff.terrain = terrain;
		terrain.manager = terrain.gameObject.AddComponent<WorldManager>();
		// The worker that the terrain's Awake takes, for the chunks of the world the player respawns in.
		typeof(TerrainLoader).GetField("fgworker", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(terrain, terrain.gameObject.AddComponent<FGWorker>());
		Directory.CreateDirectory(Application.persistentDataPath + "/worlds/World2");
		// A world folder under persistentDataPath that the teleport loads.
		File.WriteAllText(Application.persistentDataPath + "/worlds/World2/world.txt", "seed=flat\nversion=2\n");
		worldStaff.TeleportTo("World2");
		Engine.RunFrames(45, 0.1f);
		Assert.Equal("World2", WorldManager.loadedWorldName);
		Assert.IsType<PriorityWorld>(terrain.world);
		// Respawned in the new world at (0.5, 2, 0.5), with one of the staff's three uses spent.
		Assert.Equal(new Vector3(0.5f, 2, 0.5f), player.transform.position);
		Assert.Equal(2, held.item.count);

		worldStaff.TeleportTo("World2");
		// The first world teleport left 30 − 20 = 10 mana, which is too little for this one.
		Assert.Equal(10, mana.value);
		Assert.True(Logged("NOTIFY: Not enough Mana..."));
	}

	[Fact]
	public void TeleportArrowPullsCreatureOrMovesPlayer()
	{
		Transform player = Player().transform;
		GameObject effect = Prefab("Effect");
		Func<float, GameObject> shoot = height => {
			TeleportArrow arrow = Add<TeleportArrow>("Arrow");
			arrow.gameObject.AddComponent<AudioSource>();
			arrow.hitEffect = effect;
			arrow.transform.position = new Vector3(0, height, 0);
			// Above height 5 a pitch of 90 degrees turns the arrow's forward from +z to −y, down
			// toward the ground; lower arrows fly along +z.
			arrow.transform.rotation = Quaternion.Euler(height > 5 ? 90 : 0, 0, 0);
			Engine.RunFrame();
			return arrow.gameObject;
		};
		BoxCollider wolf = Add<BoxCollider>("Wolf");
		wolf.tag = "Enemy";
		wolf.transform.position = new Vector3(0, 0, 0.8f);
		// A Unity object compares equal to null once destroyed: the arrow is gone after its hit.
		Assert.True(shoot(0) == null);
		// The wolf at z 0.8 is pulled to z 2.
		Assert.Equal(new Vector3(0, 0, 2), wolf.transform.position);

		Object.DestroyImmediate(wolf.gameObject);
		int children = player.childCount;
		// Ground at 9.5 under an arrow shot down from 10.4.
		Add<BoxCollider>("Ground").transform.position = new Vector3(0, 9.5f, 0);
		Assert.True(shoot(10.4f) == null);
		Assert.True((new Vector3(0, 10.5f, 0) - player.position).magnitude < 1e-4f);
		// The player lands at 10.5 and gains one more child.
		Assert.Equal(children + 1, player.childCount);
	}

	[Fact]
	public void VehicleSummonedBoardedAndDismissed()
	{
		var player = Player();
		PlayerMounted mounted = Rider(player);
		CharacterMotor motor = player.GetComponent<CharacterMotor>();
		Car prefab = new GameObject("Car").AddComponent<Car>();
		prefab.tag = "Vehicle";
		prefab.gameObject.AddComponent<CharacterMotor>();
		prefab.gameObject.AddComponent<AudioSource>();
		prefab.gameObject.AddComponent<BoxCollider>();
		prefab.saddlePivot = new GameObject("Saddle").transform;
		prefab.saddlePivot.parent = prefab.transform;
		prefab.saddlePivot.localPosition = new Vector3(0, 1, 0);
		// Registered under the path from which the tool loads the vehicle.
		Engine.RegisterAsset("Vehicles/Car", prefab.gameObject);
		VehicleTool tool = Off("Car").AddComponent<VehicleTool>();
		tool.player = player.transform;
		tool.summonEffect = Prefab("Summon");
		tool.useButton = new GameObject("Use");
		tool.coalCountObj = Off("Coal");
		tool.gameObject.SetActive(true);

		tool.UseButton();
		Engine.RunFrames(8);
		GameObject car = tool.vehicle;
		// Summoned 5 units ahead of the player.
		Assert.Equal(new Vector3(0, 0, 5), car.transform.position);

		// Pointing at the car boards it once a press; a creature is refused.
		tool.SendMessage("Pressed", ahead);
		// A second press while already riding adds no second Driving notice.
		tool.SendMessage("Pressed", ahead);
		Engine.RunFrame(1);
		Assert.Equal(1, Count("NOTIFY: Driving"));
		Assert.Same(car, PlayerMounted.mounted);
		// The input controller now drives the car's motor, and the player's own motor is off.
		Assert.Same(car.GetComponent<CharacterMotor>(), player.GetComponent<FPSInputController>().motor);
		Assert.False(motor.enabled);
		Assert.True(tool.coalCountObj.activeSelf);
		// The car at (0, 0, 5) plus the saddle's local (0, 1, 0).
		Assert.True((new Vector3(0, 1, 5) - player.transform.position).magnitude < 1e-4f);
		tool.SendMessage("Releasing");
		// The same object, retagged as an animal, is refused.
		car.tag = "Animal";
		tool.SendMessage("Pressed", ahead);
		Assert.True(Logged("NOTIFY: Can't use this tool on creatures!"));
		mounted.button.SendMessage("OnClick");
		Assert.False(PlayerMounted.isMounted);
		// Riding a creature, the player cannot board the car.
		PlayerMounted.mounted = new GameObject("Dragon");
		car.SendMessage("OnClick");
		Assert.Equal("Dragon", PlayerMounted.mounted.name);
		Assert.False(tool.coalCountObj.activeSelf);
		PlayerMounted.mounted = null;
		car.tag = "Vehicle";
		// Releasing comes before the next press so that press is taken anew.
		tool.SendMessage("Releasing");
		tool.SendMessage("Pressed", ahead);
		Assert.Same(car, PlayerMounted.mounted);

		// Dying shows the die panel of the settings window.
		Inventory settings = Settings();
		// Tagged so the death handling can find the settings window; the component is off but its
		// object is active.
		settings.tag = "Settings";
		settings.enabled = false;
		settings.gameObject.SetActive(true);
		// Zero health dismounts the player and turns the player's motor back on.
		health.value = 0;
		Assert.False(PlayerMounted.isMounted);
		Assert.True(motor.enabled);
		// After death, clicking the car does not board it, and a second use of the tool dismisses
		// the vehicle.
		car.SendMessage("OnClick");
		tool.UseButton();
		Engine.RunFrame();
		Assert.True(tool.vehicle == null);
		Assert.False(PlayerMounted.isMounted || tool.coalCountObj.activeSelf);
	}

	[Fact]
	public void SaddleMountsOnlyWhatMayBeRidden()
	{
		GameObject unmount = Rider(Player()).button;
		ItemSlot saddles;
		// Five saddles held; each successful ride spends one.
		var collector = Holding(out saddles, 5, Item("Saddle"));
		Saddle saddle = Off("Saddle").AddComponent<Saddle>();
		saddle.collector = collector;
		saddle.handTool = new GameObject("Hand");
		saddle.gameObject.SetActive(true);
		Func<string, float, bool> ride = (tag, level) => {
			Mob target = Add<Mob>(tag);
			target.tag = tag;
			target.gameObject.layer = 20;
			target.gameObject.AddComponent<BoxCollider>().transform.position = new Vector3(0, 0, 3);
			// An animal without a Mount may not be ridden.
			if (tag != "Animal")
			{
				target.gameObject.AddComponent<AICharacterMotor>();
				target.gameObject.AddComponent<BehaviourController>();
				Mount mount = target.gameObject.AddComponent<Mount>();
				mount.healthBar = target.gameObject.AddComponent<UIPanel>();
				mount.animation = target.gameObject.AddComponent<Animation>();
				mount.walkAnimationName = mount.flyAnimationName = mount.idleAnimationName = mount.idleFlyAnimationName = "";
				mount.attackAnimationsName = mount.flyAttackAnimationsName = new string[0];
			}
			Engine.RunFrame();
			// Level and health are set after the first frame so Start does not overwrite them.
			target.gameObject.AddComponent<PetExperience>().curLvl = (int)level;
			target.maxHealth = 100;
			target.curHealth = level;
			saddle.SendMessage("Pressed", ahead);
			saddle.SendMessage("Releasing");
			bool rode = PlayerMounted.mounted == target.gameObject;
			// Sent whether or not the ride happened; DontRequireReceiver keeps a missing receiver
			// from logging an error.
			unmount.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			Object.DestroyImmediate(target.gameObject);
			return rode;
		};

		// The non-short-circuit | runs all four rides: a pet at level 28, an enemy at 60 of 100
		// health, an animal without a Mount and a vehicle are all refused, and no saddle is spent.
		Assert.False(ride("Pet", 28) | ride("Enemy", 60) | ride("Animal", 0) | ride("Vehicle", 0));
		Assert.Equal(4, Count("NOTIFY: Can't mount"));
		Assert.Equal(5, saddles.item.count);
		// Both rides succeed, so && evaluates both, and two saddles go: 5 − 2 = 3.
		Assert.True(ride("Pet", 29) && ride("Enemy", 40));
		Assert.Equal(3, saddles.item.count);
	}

	[Fact]
	public void SoulCatcherMakesSpawnerThenCoolsDown()
	{
		var player = Player();
		InvBaseItem spawner = Item("Antique Spawner");
		spawner.loot = Prefab("Spawner loot");
		spawner.loot.AddComponent<Loot>();
		ItemSlot held;
		SoulCatcher catcher = Add<SoulCatcher>("Soul catcher");
		// Five catchers held; the spawner item and its loot prefab are in the database.
		catcher.collector = Holding(out held, 5, Item("Soul Catcher"), spawner);
		catcher.mana = mana;
		catcher.player = player.transform;
		catcher.staffObj = new GameObject("Staff");
		catcher.staffObj.AddComponent<Receiver>();
		catcher.attackDistance = 10;
		catcher.coolDown = 5;
		catcher.spellEffect = catcher.magicEffect = Prefab("Spell");
		catcher.lineEffect = Prefab("Beam");
		catcher.lineEffect.AddComponent<LineWave>();
		Func<Mob> wolf = () => {
			Mob mob = Add<Mob>("Wolf");
			mob.tag = "Animal";
			mob.gameObject.AddComponent<BoxCollider>().transform.position = new Vector3(0, 0, 3);
			// The creature's id, later found in the loot's data.
			mob.mobID = 7;
			mob.maxHealth = mob.curHealth = 200;
			return mob;
		};
		// One press per frame, each frame 0.1 s long.
		Action<int> hold = frames => {
			for (int i = 0; i < frames; i++)
			{
				catcher.SendMessage("Pressed", ahead);
				Engine.RunFrame(0.1f);
			}
		};
		Mob first = wolf();

		// 200 health: 2 s of casting and 20 mana.
		hold(23);
		Assert.True(first == null);
		Assert.Equal(30, catcher.mana.value);
		Assert.Equal(4, held.item.count);
		Assert.Contains("AddSpellForce", Got(catcher.staffObj.transform));
		GameObject loot = GameObject.Find("Spawner loot(Clone)");
		Assert.Equal(new Vector3(-0.5f, 0, 2.5f), loot.transform.position);
		Assert.Equal(7, loot.GetComponent<Loot>().data);

		// Within the 5 s cooldown a second creature is not caught.
		Mob second = wolf();
		// Three more seconds of pressing fall within the cooldown.
		hold(30);
		Assert.False(second == null);
	}

	[Fact]
	public void SandClockSlowsTimeOnceAtATime()
	{
		Player();
		ItemSlot held;
		// A left-hand clock whose effect has amount 0.5 and duration 1.
		var collector = Holding(out held, 3, Effect(Item("Sand Clock", 1, 0, Slot.LeftHand), InvEffect.Identifier.SlowTime, 0.5f, 1));
		SandClock sand = Add<SandClock>("Sand clock");
		sand.collector = collector;
		sand.handToolObj = new GameObject("Hand");

		sand.UseClock();
		// A second use while time is already slowed is ignored: one clock spent and one log line.
		sand.UseClock();
		Assert.Equal(0.5f, Time.timeScale);
		Assert.Equal(2, held.item.count);
		Assert.Equal(1, Count("Used sand clock"));

		// After 60 frames of 0.1 s the scale is back to 1 and the next use spends another clock.
		Engine.RunFrames(60, 0.1f);
		Assert.Equal(1f, Time.timeScale);
		sand.UseClock();
		Assert.Equal(1, held.item.count);
	}

	[Fact]
	public void ShieldBlocksByChanceAndWearsOut()
	{
		var player = Player();
		ItemSlot held;
		var collector = Holding(out held, 3, Item("Shield", 1, 0, Slot.LeftHand));
		Shield shield = Off("Shield").AddComponent<Shield>();
		shield.inventoryCollector = collector;
		shield.health = player;
		// A low roll: the first attack is blocked.
		shield.random = 2;
		shield.gameObject.SetActive(true);

		player.SendMessage("Attack", -10);
		// Health stays at 100, and the block costs one of three shield uses.
		Assert.Equal(100, health.value);
		Assert.Equal(2, held.item.count);

		// Blocks only on a roll of 2 or less out of a million.
		shield.random = 1000000;
		player.SendMessage("Attack", -10);
		// Not blocked: 100 − 10 = 90, with no shield use spent.
		Assert.Equal(90, health.value);
		Assert.Equal(2, held.item.count);
	}
}
