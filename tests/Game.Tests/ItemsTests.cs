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

public class ItemsTests : IDisposable
{
	// Answers the messages the game sends to the player, targets, loot and hand models of a scene.
	public class Receiver : MonoBehaviour
	{
		public List<string> got = new List<string>();
		void RespawnAt(Bed bed) { got.Add("RespawnAt " + bed.name); }
		void Respawn() { got.Add("Respawn"); }
		void OnMount() { got.Add("OnMount"); }
		void OnClick() { got.Add("OnClick"); }
		void AddSpellForce() { got.Add("AddSpellForce"); }
		void SetData(byte data) { got.Add("SetData " + data); }
		void SetCount(int count) { got.Add("SetCount " + count); }
		void SetPickup(bool pickup) { got.Add("SetPickup " + pickup); }
	}

	// A creature's health without the bars and name label that Health's Start sets up.
	public class Mob : Health
	{
		protected override void Start() { }
	}

	// Terrain of air only, so nothing solid stands between the player and a target.
	class Air : IWorld
	{
		public Block this[int x, int y, int z] { get { return new Block(BlockTypes.None); } set { } }
		public Block this[Vector3i p] { get { return new Block(BlockTypes.None); } }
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

	TerrainLoader terrain;
	string version = GeneratorVersion.version;

	public ItemsTests()
	{
		Engine.Reset();
		NGUITools.mute = true;
		Notify.message.Clear();
		MasterDatabase.anvilLocation.Clear();
		typeof(PlayerMounted).GetField("_mounted", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
	}

	public void Dispose()
	{
		if (terrain != null)
			terrain.world.Stop();
		TerrainLoader.GlobalPersistence = null;
		GeneratorVersion.version = version;
		NGUITools.mute = false;
		Placer.isUsing = false;
	}

	static GameObject Off(string name)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		return go;
	}

	static T Add<T>(string name) where T : Component
	{
		return new GameObject(name).AddComponent<T>();
	}

	static T[] Many<T>(int count) where T : Component
	{
		T[] all = new T[count];
		for (int i = 0; i < count; i++)
			all[i] = Add<T>(typeof(T).Name);
		return all;
	}

	static GameObject Prefab(string name)
	{
		GameObject go = new GameObject(name);
		Engine.RegisterAsset("prefabs/" + name, go);
		return go;
	}

	static InvBaseItem Item(string name, int durability = 1, int price = 0, Slot slot = Slot.Weapon)
	{
		InvBaseItem item = new InvBaseItem();
		item.name = name;
		item.durability = durability;
		item.price = price;
		item.slot = slot;
		item.iconName = name + " icon";
		item.effects = new List<InvEffect>();
		return item;
	}

	static InvBaseItem Effect(InvBaseItem item, InvEffect.Identifier id, float amount, float duration = 0)
	{
		InvEffect effect = new InvEffect();
		effect.id = id;
		effect.amount = amount;
		effect.duration = duration;
		item.effects.Add(effect);
		return item;
	}

	static void Items(params InvBaseItem[] items)
	{
		GameObject go = Off("Items");
		go.AddComponent<InvDatabase>().items = new List<InvBaseItem>(items);
		go.SetActive(true);
	}

	// The player's inventory, tagged as the game finds it: a bag of the given size and the equipment.
	static InventoryCollector Collector(int size)
	{
		InventoryStorage bag = Add<InventoryStorage>("Inventory");
		bag.gameObject.tag = "Inventory";
		bag.storageName = "Bag";
		bag.size = size;
		InventoryCollector collector = bag.gameObject.AddComponent<InventoryCollector>();
		collector.storage = new ItemStorage[] { bag };
		collector.equipment = bag.gameObject.AddComponent<InvEquipment>();
		return collector;
	}

	static ItemSlot Bag(InventoryCollector collector, int index)
	{
		return new List<ItemSlot>(collector.storage[0])[index];
	}

	static InvGameItem New(string name, int count)
	{
		return InvDatabase.CreateItem(name, 0, count);
	}

	// An inventory (see Collector) that holds count of the first item in that item's slot.
	static InventoryCollector Holding(out ItemSlot held, int count, params InvBaseItem[] items)
	{
		Items(items);
		InventoryCollector collector = Collector(2);
		held = new ItemSlot();
		held.item = New(items[0].name, count);
		collector.equipment.Equip(items[0].slot, held);
		return collector;
	}

	// The player at the origin facing +z, with health 100 and mana 50, on terrain of air.
	PlayerHealth Player()
	{
		terrain = Off("Terrain").AddComponent<TerrainLoader>();
		terrain.world = new Air();
		Add<MasterDatabase>("Master").terrain = terrain;
		GameObject go = Off("Player");
		go.tag = "Player";
		go.AddComponent<TerrainCharacterController>();
		go.AddComponent<Receiver>();
		CharacterAttributeList list = go.AddComponent<CharacterAttributeList>();
		list.attributes = new CharacterAttribute[] { Add<CharacterAttributeScaled>("Health"), Add<CharacterAttributeScaled>("Mana") };
		list.attributes[0].gameObject.tag = "PlayerHealth";
		foreach (CharacterAttributeScaled attribute in list.attributes)
		{
			attribute.transform.parent = go.transform;
			attribute.maxValue = 100;
			attribute.value = attribute.name == "Mana" ? 50 : 100;
		}
		PlayerHealth health = go.AddComponent<PlayerHealth>();
		health.attributes = list;
		health.allergies = new Allergy.Effect[0];
		go.SetActive(true);
		return health;
	}

	static CharacterAttributeScaled Health(PlayerHealth player)
	{
		return player.attributes.GetScaled(InvStat.Identifier.Health);
	}

	static CharacterAttributeScaled Mana(PlayerHealth player)
	{
		return player.attributes.GetScaled(InvStat.Identifier.Mana);
	}

	static List<string> Got(Component c)
	{
		return c.GetComponent<Receiver>().got;
	}

	// The settings window (Inventory) with an object for each of its inspector fields.
	static Inventory Settings()
	{
		Add<UICustomCursor>("Cursor");
		Inventory inv = Off("Settings").AddComponent<Inventory>();
		MethodInfo add = typeof(GameObject).GetMethod("AddComponent", Type.EmptyTypes);
		foreach (FieldInfo f in typeof(Inventory).GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			if (f.FieldType == typeof(GameObject))
				f.SetValue(inv, Off(f.Name));
			else if (typeof(Component).IsAssignableFrom(f.FieldType))
				f.SetValue(inv, add.MakeGenericMethod(f.FieldType).Invoke(new GameObject(f.Name), null));
		}
		inv.quickSlots = new List<GameObject>();
		return inv;
	}

	static bool Near(Vector3 a, Vector3 b)
	{
		return (a - b).magnitude < 1e-4f;
	}

	static bool Logged(string text)
	{
		return Engine.Log.Contains(text);
	}

	// A 2x2 recipe card of the recipe book, with a price experiment and a buy button.
	static DisplayRecipe Card()
	{
		DisplayRecipe card = Add<DisplayRecipe>("Card");
		card.rows = card.columns = 2;
		card.buttons = Many<RecipeItemClick>(4);
		card.craftTableIcons = Many<UISprite>(4);
		card.craftTableCounts = Many<UILabel>(4);
		card.craftTableIndicator = Many<UISprite>(4);
		card.resultCount = Add<UILabel>("Result count");
		card.titleLabel = Add<UILabel>("Title");
		card.titleLabel.font = Add<UIFont>("Font");
		card.titleLabel.lineWidth = 100;
		card.number = Add<NumberExperiment>("Price");
		card.price = Add<UILabel>("Price label");
		card.buy = new GameObject("Buy");
		card.output = Add<RecipeItemClick>("Output");
		return card;
	}

	// Two torches (price 100 each) from two coal and 45 minutes of energy.
	static Recipe Torch()
	{
		Items(Item("Torch", 1, 100), Item("Coal Ore"), Item("Energy"));
		Recipe recipe = new Recipe();
		recipe.name = "Torch";
		recipe.minutes = 45;
		recipe.result = New("Torch", 2);
		recipe.ingredients = new InvGameItem[2, 2];
		recipe.ingredients[0, 0] = recipe.ingredients[1, 0] = New("Coal Ore", 1);
		recipe.ingredients[0, 1] = New("Energy", 1);
		return recipe;
	}

	[Fact]
	public void RecipeCardShowsTitlePriceResultAndIngredientsHeld()
	{
		DisplayRecipe card = Card();
		Recipe torch = Torch();
		InventoryCollector collector = Collector(2);
		collector.Collect("Coal Ore", 0, 3);
		card.ShowRecipe(torch, collector);

		Assert.Equal("Torch", card.titleLabel.text);
		Assert.Equal(200, card.number.Value);
		Assert.Equal("200", card.price.text);
		Assert.Equal("2", card.resultCount.text);
		Assert.Equal(new[] { "", "3", "", "" }, Array.ConvertAll(card.craftTableCounts, l => l.text));
		Assert.Equal("Coal Ore", card.buttons[1].item.name);
		// Coal is held (3 for 2 cells), energy is not.
		Assert.Equal(new[] { true, false, true, false }, Array.ConvertAll(card.craftTableIndicator, s => s.enabled));
		Assert.Same(torch.result, card.output.item);

		torch.name = "";
		torch.result = New("Coal Ore", 1);
		card.ShowRecipe(torch, null);
		Assert.True(Logged("DISPLAY RECIPE: Invalid recipe name"));
		Assert.False(card.buy.activeSelf);
	}

	[Fact]
	public void BuyingARecipeResultTakesDiamondsOnlyWithRoomAndBalance()
	{
		DisplayRecipe card = Card();
		InventoryCollector collector = Collector(1);
		card.ShowRecipe(Torch(), collector);
		Bag(collector, 0).item = New("Coal Ore", 1);
		DiamondManager.Award(250);

		card.SendMessage("PurchaseResult");
		Assert.Equal(250, DiamondManager.balance);
		Assert.True(Logged("NOTIFY: Collect_Failed"));

		Bag(collector, 0).item = null;
		card.SendMessage("PurchaseResult");
		card.SendMessage("PurchaseResult");
		Assert.Equal(50, DiamondManager.balance);
		Assert.Equal(2, collector.Count("Torch", 0));
	}

	[Fact]
	public void RecipeBookListsUnlockedThenLockedRecipesAndClearsOnDisable()
	{
		RecipeBook book = Off("Book").AddComponent<RecipeBook>();
		book.gameObject.AddComponent<UITable>();
		book.template = Prefab("Recipe");
		book.template.AddComponent<DisplayRecipe>();
		book.lockedTemplate = Prefab("Locked recipe");
		book.lockedTemplate.AddComponent<DisplayLockedRecipe>().titleLabel = book.lockedTemplate.AddComponent<UILabel>();
		foreach (GameObject template in new[] { book.template, book.lockedTemplate })
			template.AddComponent<UIPanel>();
		book.gameObject.SetActive(true);
		Recipe torch = Torch(), lamp = Torch();
		lamp.name = "Lamp";
		lamp.locked = true;

		book.LoadRecipes(new List<Recipe> { lamp, torch });
		Engine.RunFrame();
		Transform locked = book.transform.GetChild(0), shown = book.transform.GetChild(1);
		Assert.Equal("a_recipe", shown.name);
		Assert.Same(torch, shown.GetComponent<DisplayRecipe>().recipe);
		Assert.Null(shown.GetComponent<UIPanel>());
		Assert.Equal(new Vector3(1.2f, 1.2f, 1.2f), shown.localScale);
		Assert.Equal("z_recipe", locked.name);
		Assert.Equal("Lamp", locked.GetComponent<UILabel>().text);

		book.gameObject.SetActive(false);
		Engine.RunFrame();
		Assert.Equal(0, book.transform.childCount);
	}

	// A closed anvil window of world "W" at (1,2,3), for iron (2 points each) and a sword of price
	// 100 and durability 40.
	static RepairSlot Anvil(double costPerMinute)
	{
		Add<MasterDatabase>("Master");
		WorldManager.loadedWorldName = "W";
		RepairSlot.location = new Vector3i(1, 2, 3);
		Items(Item("Iron"), Item("Sword", 40, 100), Item("Stone"));
		GameObject panel = Off("Anvil");
		Func<string, GameObject> slot = name => {
			BoxCollider box = Add<BoxCollider>(name);
			box.transform.parent = panel.transform;
			return box.gameObject;
		};
		RepairSlot repair = slot("Material").AddComponent<RepairSlot>();
		repair.repairItemSlot = slot("Item").AddComponent<RepairItemSlot>();
		repair.repairItemSlot.repairSlot = repair;
		repair.consumables = new List<RepairSlot.ConsumableItem> { new RepairSlot.ConsumableItem() };
		repair.consumables[0].name = "Iron";
		repair.consumables[0].repair = 2;
		repair.speedUp = panel.AddComponent<PurchaseSpeedUpRepair>();
		repair.speedUp.costPerMinute = costPerMinute;
		repair.speedUp.displayTime = repair.timedFill = panel.AddComponent<UITimedFill>();
		repair.storage = panel.AddComponent<RepairItemStorage>();
		repair.storage.size = 2;
		repair.storage.repairSlot = repair;
		repair.storage.repairItemSlot = repair.repairItemSlot;
		return repair;
	}

	// Opens the anvil and lays 10 iron and a sword 10 points short of whole on it.
	static GameObject Repair(RepairSlot anvil)
	{
		GameObject panel = anvil.transform.parent.gameObject;
		panel.SetActive(true);
		anvil.slot.item = New("Iron", 10);
		anvil.repairItemSlot.slot.item = New("Sword", 30);
		return panel;
	}

	[Fact]
	public void AnvilRepairTicksWhileOpenAsFarAsTheMaterialGoes()
	{
		// 10 points of a 40-point sword cost 9.375; at 1125 a minute that is half a second.
		RepairSlot anvil = Anvil(1125);
		Repair(anvil);
		Assert.Equal(10, anvil.RepairCount);
		Assert.Equal(0.1, anvil.RepairRate * 60, 3);

		Thread.Sleep(120);
		Engine.RunFrame();
		Assert.Equal(9, anvil.observedItem.count);
		Assert.Equal(32, anvil.repairItemSlot.observedItem.count);
		Assert.True(Logged("REPAIR: amount = 2"));

		// Three iron mend 6 of the 8 points; other material stops the repair.
		anvil.slot.item = New("Iron", 3);
		Assert.Equal(6, anvil.RepairCount);
		anvil.slot.item = New("Stone", 3);
		Assert.Equal(0, anvil.RepairCount);
		Assert.False(anvil.timedFill.enabled);
	}

	[Fact]
	public void AnvilCatchesUpOnReopenAndPostsItsFinishNotice()
	{
		RepairSlot anvil = Anvil(1);
		GameObject panel = Repair(anvil);
		DateTime end = DateTime.Now.AddMinutes(9.375);
		Action<double> away = minutes => {
			anvil.storage.start = anvil.storage.start.AddMinutes(-minutes);
			anvil.storage.tick = anvil.storage.tick.AddMinutes(-minutes);
			end = end.AddMinutes(-minutes);
			panel.SetActive(true);
		};

		panel.SetActive(false);
		Assert.Equal("Finished repairing...\nSword\nLocation: (1, 2, 3)", Notify.message.Values[0].text);
		Assert.InRange((Notify.message.Keys[0] - end).TotalSeconds, -2, 2);
		Assert.Equal(Notify.message.Keys[0].ToString(), PlayerPrefs.GetString("WAnvil", ""));

		// Four minutes away: two ticks are due, and no notice waits while the window is open.
		away(4);
		Assert.Equal(8, anvil.observedItem.count);
		Assert.Equal(34, anvil.repairItemSlot.observedItem.count);
		Assert.Empty(Notify.message);
		Assert.Equal("", PlayerPrefs.GetString("WAnvil", ""));
		panel.SetActive(false);
		Assert.InRange((Notify.message.Keys[0] - end).TotalSeconds, -2, 2);
		away(0);
		Assert.Equal(34, anvil.repairItemSlot.observedItem.count);
		panel.SetActive(false);

		// Back after the end: the rest is repaired at once.
		away(10);
		Assert.Equal(5, anvil.observedItem.count);
		Assert.Equal(40, anvil.repairItemSlot.observedItem.count);
		Assert.True(Logged("REPAIR: Complete"));
		Assert.False(anvil.timedFill.enabled);
	}

	[Fact]
	public void AnvilSpeedUpCostsDiamondsForTheTimeLeftAndFinishesAtOnce()
	{
		RepairSlot anvil = Anvil(1);
		GameObject panel = Repair(anvil);
		DiamondManager.Award(5);
		panel.SendMessage("Purchase");
		Assert.Equal(30, anvil.repairItemSlot.observedItem.count);

		DiamondManager.Award(10);
		panel.SendMessage("Purchase");
		Assert.Equal(5, DiamondManager.balance);
		Assert.Equal(40, anvil.repairItemSlot.observedItem.count);
		Assert.Equal(5, anvil.observedItem.count);
		Assert.True(Logged("REPAIR: Purchase") && Logged("REPAIR: Complete"));
		Assert.False(anvil.speedUp.enabled || anvil.timedFill.enabled);
	}

	[Fact]
	public void DailyGiftComesAfterTwelveHoursAndIsNotClaimedTwice()
	{
		Items(Item("Apple", 2), Item("Stone"));
		InventoryCollector collector = Collector(1);
		Bag(collector, 0).item = New("Stone", 1);
		Func<GiftInventory> start = () => {
			GiftInventory gift = Off("Gift").AddComponent<GiftInventory>();
			gift.settings = Settings();
			gift.collector = collector;
			gift.button = Off("Gift button");
			gift.icon = Add<UISlicedSprite>("Icon");
			gift.count = gift.itemName = Add<UILabel>("Label");
			gift.gifts = new List<InvDatabase.GameItem> { new InvDatabase.GameItem() };
			gift.gifts[0].name = "Apple";
			gift.gifts[0].count = 3;
			gift.gameObject.SetActive(true);
			Engine.RunFrame();
			return gift;
		};
		GiftInventory first = start();
		int saved = PlayerPrefs.GetInt("Gift Date", 0);
		Assert.Equal(Helper.SerializeDate(DateTime.Now.AddHours(-12)), saved & 0x1FFFFF);
		Assert.Equal(0, saved >> 21);

		Engine.RunFrame(12 * 3600 + 1);
		Assert.True(first.button.activeSelf);
		first.SendMessage("Receive");
		Assert.True(Logged("NOTIFY: Collect_Failed"));
		Bag(collector, 0).item = null;
		first.SendMessage("Receive");
		Assert.Equal(6, collector.Count("Apple", 0));
		Assert.False(first.button.activeSelf);
		Assert.Equal(511, PlayerPrefs.GetInt("Gift Date", 0) >> 21);

		// A restart half a day later offers nothing yet.
		Object.DestroyImmediate(first.gameObject);
		GiftInventory again = start();
		Engine.RunFrame(13 * 3600);
		Assert.False(again.button.activeSelf);
	}

	[Fact]
	public void DurabilityMigrationRunsOnceOverUnlockedAndEquippedArmour()
	{
		ItemSlot ring;
		InventoryCollector collector = Holding(out ring, 1, Item("Ring", 10, 0, Slot.Ring), Item("Hat", 50, 0, Slot.Hat));
		Bag(collector, 0).item = New("Hat", 3);
		Bag(collector, 1).item = New("Hat", 2);
		Bag(collector, 1).Locked = true;
		for (int run = 0; run < 2; run++)
		{
			collector.gameObject.AddComponent<UpdateItemsDurability>();
			Engine.RunFrames(2, 5f);
			Engine.RunFrames(8);
		}
		Assert.Equal(150, Bag(collector, 0).item.count);
		Assert.Equal(2, Bag(collector, 1).item.count);
		Assert.Equal(10, ring.item.count);
		Assert.Equal(0, CharPrefs.Current().GetInt("InventoryUpdate", 1));
	}

	[Fact]
	public void EatingAppliesTheFoodAndUsesOneUp()
	{
		PlayerHealth player = Player();
		InvBaseItem apple = Effect(Item("Apple"), InvEffect.Identifier.HealthMagic, 10);
		apple.options = InvBaseItem.Option.Consumable;
		ItemSlot held;
		InventoryCollector collector = Holding(out held, 3, apple, Item("Stick"));
		EatTool eat = Off("Eat").AddComponent<EatTool>();
		eat.inventoryCollector = collector;
		eat.equipment = collector.equipment;
		eat.useButton = Off("Use");
		eat.player = player.gameObject;
		eat.gameObject.SetActive(true);
		Engine.RunFrame();
		Health(player).value = 50;
		string eaten = null;
		Action<string, InvBaseItem> onConsume = (who, item) => eaten = who + " " + item.name;
		EatTool.OnConsume += onConsume;

		eat.SendMessage("UseButton");
		Assert.Equal(2, held.item.count);
		held.item = New("Stick", 3);
		eat.SendMessage("UseButton");
		EatTool.OnConsume -= onConsume;
		Assert.Equal("Player Apple", eaten);
		Assert.Equal(60, Health(player).value);
		Assert.Equal(3, held.item.count);
	}

	[Fact]
	public void ChanceDropPutsTheLootNearWithItsCount()
	{
		ItemDropLoot drop = Add<ItemDropLoot>("Mine");
		drop.lootDrop = new LootDrop();
		drop.lootDrop.prefab = Prefab("Diamond");
		drop.lootDrop.prefab.AddComponent<Receiver>();
		drop.lootDrop.chance = 1;
		drop.lootDrop.count = 2;

		Assert.True(drop.AttemptDrop(new Vector3(1, 2, 3), Quaternion.identity));
		GameObject dropped = GameObject.Find("Diamond(Clone)");
		Assert.True((dropped.transform.position - new Vector3(1, 2, 3)).magnitude <= 0.3f);
		Assert.Equal(new[] { "SetCount 2", "SetPickup True" }, Got(dropped.transform).ToArray());
		Assert.True(Logged("Attempt drop of Diamond with chance: 100%") && Logged("Diamond dropped!"));

		drop.lootDrop.chance = 0;
		Object.DestroyImmediate(dropped);
		Assert.False(drop.AttemptDrop(drop.transform));
		Assert.Null(GameObject.Find("Diamond(Clone)"));
	}

	// A teleport staff held with 3 uses as the scene wires it: 20 mana a use, the settings window,
	// the shaking GUI camera and an effect.
	static T Staff<T>(PlayerHealth player, out InventoryCollector collector) where T : MonoBehaviour
	{
		ItemSlot held;
		collector = Holding(out held, 3, Item("Staff"));
		GUIShaking shaking = Add<GUIShaking>("GUI Camera");
		shaking.enabled = false;
		T tool = Off("Staff").AddComponent<T>();
		string[] names = { "needMana", "inventoryCollector", "mana", "guiShaking", "player", "inventory", "teleportEffect" };
		object[] values = { 20f, collector, Mana(player), shaking, player.gameObject, Settings(), Prefab("Effect") };
		for (int i = 0; i < names.Length; i++)
			typeof(T).GetField(names[i]).SetValue(tool, values[i]);
		tool.gameObject.SetActive(true);
		return tool;
	}

	[Fact]
	public void BedTeleportSpendsManaAndRespawnsAtTheBed()
	{
		PlayerHealth player = Player();
		InventoryCollector collector;
		TeleportTool tool = Staff<TeleportTool>(player, out collector);
		Bed bed = new Bed(new Vector3i(5, 6, 7), "Home");
		int children = player.transform.childCount;

		tool.TeleportToBed(bed);
		Assert.Equal(30, tool.mana.value);
		Assert.False(player.hittable);
		Assert.Equal(children + 1, player.transform.childCount);
		Engine.RunFrames(18, 0.1f);
		Assert.Equal(new List<string> { "RespawnAt Home" }, Got(player));
		Assert.True(tool.guiShaking.shake);
		Engine.RunFrames(27, 0.1f);
		Assert.True(player.hittable);
		Assert.False(tool.guiShaking.enabled);
		Assert.Equal(children, player.transform.childCount);
		Assert.Equal(2, collector.equipment.GetItem(Slot.Weapon).count);

		tool.mana.value = 10;
		tool.TeleportToBed(bed);
		Assert.Equal(10, tool.mana.value);
		Assert.True(Logged("NOTIFY: Not enough Mana..."));
	}

	[Fact]
	public void WorldTeleportLoadsTheWorldThenRespawns()
	{
		PlayerHealth player = Player();
		InventoryCollector collector;
		WorldTeleportTool tool = Staff<WorldTeleportTool>(player, out collector);
		tool.terrain = terrain;
		terrain.manager = terrain.gameObject.AddComponent<WorldManager>();
		string folder = Path.Combine(Path.Combine(Application.persistentDataPath, "worlds"), "World2");
		Directory.CreateDirectory(folder);
		File.WriteAllText(Path.Combine(folder, "world.txt"), "seed=flat\nversion=2\n");

		tool.TeleportTo("World2");
		Assert.Equal(30, tool.mana.value);
		Assert.True(Logged("Teleporting to world World2"));
		Engine.RunFrames(18, 0.1f);
		Assert.Equal("World2", WorldManager.loadedWorldName);
		Assert.IsType<PriorityWorld>(terrain.world);
		Assert.Equal(new List<string> { "Respawn" }, Got(player));
		Engine.RunFrames(27, 0.1f);
		Assert.True(player.hittable);
		Assert.Equal(2, collector.equipment.GetItem(Slot.Weapon).count);
	}

	[Fact]
	public void TeleportArrowPullsTheCreatureOrMovesThePlayerToTheGround()
	{
		GameObject player = new GameObject("Player");
		player.tag = "Player";
		player.transform.position = new Vector3(0, 1, 0);
		GameObject effect = Prefab("Effect");
		Func<Vector3, GameObject> shoot = from => {
			TeleportArrow arrow = Add<TeleportArrow>("Arrow");
			arrow.gameObject.AddComponent<AudioSource>();
			arrow.hitEffect = effect;
			arrow.transform.position = from;
			arrow.transform.rotation = Quaternion.Euler(from.y > 5 ? 90 : 0, 0, 0);
			Engine.RunFrame();
			return arrow.gameObject;
		};
		BoxCollider wolf = Add<BoxCollider>("Wolf");
		wolf.tag = "Enemy";
		wolf.transform.position = new Vector3(0, 1, 0.8f);
		Assert.True(shoot(new Vector3(0, 1, 0)) == null);
		Assert.Equal(new Vector3(0, 1, 2), wolf.transform.position);

		Object.DestroyImmediate(wolf.gameObject);
		Add<BoxCollider>("Ground").transform.position = new Vector3(5, 9.5f, 5);
		Assert.True(shoot(new Vector3(5, 10.4f, 5)) == null);
		Assert.True(Near(new Vector3(5, 10.5f, 5), player.transform.position));
		Assert.Equal(1, player.transform.childCount);
	}

	// The player a vehicle takes over (motor, input controllers, mount record, camera pivots).
	PlayerHealth Driver()
	{
		PlayerHealth player = Player();
		GameObject go = player.gameObject;
		go.AddComponent<CharacterMotor>();
		go.AddComponent<FPSInputController>();
		go.AddComponent<TouchControl>();
		go.AddComponent<MOGAInput>();
		PlayerMounted mounted = go.AddComponent<PlayerMounted>();
		mounted.button = new GameObject("Unmount");
		mounted.button.AddComponent<UnmountButton>();
		mounted.tools = new PlayerMounted.HandTools[0];
		new GameObject("Tools").tag = "Tools";
		Add<Camera>("Camera").gameObject.tag = "MainCamera";
		Engine.RunFrame();
		return player;
	}

	// A car with its saddle 1 above it.
	static GameObject Car()
	{
		Car car = Add<Car>("Car");
		car.tag = "Vehicle";
		car.gameObject.AddComponent<CharacterMotor>();
		car.gameObject.AddComponent<AudioSource>();
		car.gameObject.AddComponent<BoxCollider>();
		car.saddlePivot = new GameObject("Saddle").transform;
		car.saddlePivot.parent = car.transform;
		car.saddlePivot.localPosition = new Vector3(0, 1, 0);
		return car.gameObject;
	}

	static VehicleTool CarTool(PlayerHealth player)
	{
		VehicleTool tool = Off("Car").AddComponent<VehicleTool>();
		tool.player = player.transform;
		tool.summonEffect = Prefab("Summon");
		tool.useButton = new GameObject("Use");
		tool.coalCountObj = Off("Coal");
		tool.gameObject.SetActive(true);
		Engine.RunFrame();
		return tool;
	}

	[Fact]
	public void VehicleToolSummonsTheCarFromResourcesAndDismissesIt()
	{
		PlayerHealth player = Driver();
		GameObject mobs = new GameObject("Mobs");
		mobs.tag = "MOBManager";
		Engine.RegisterAsset("Vehicles/Car", Car());
		VehicleTool tool = CarTool(player);

		tool.UseButton();
		Engine.RunFrames(8);
		Assert.Equal(mobs.transform, tool.vehicle.transform.parent);
		Assert.Equal(new Vector3(0, 0, 5), tool.vehicle.transform.position);
		tool.vehicle.SendMessage("OnMount");
		Assert.True(tool.coalCountObj.activeSelf);

		tool.UseButton();
		Engine.RunFrames(2);
		Assert.True(tool.vehicle == null);
		Assert.False(PlayerMounted.isMounted);
		Assert.False(tool.coalCountObj.activeSelf);
	}

	[Fact]
	public void PointingTheVehicleToolAtACarBoardsItOncePerPress()
	{
		PlayerHealth player = Driver();
		GameObject car = Car();
		car.transform.position = new Vector3(0, 0, 3);
		VehicleTool tool = CarTool(player);
		Ray ray = new Ray(Vector3.zero, Vector3.forward);

		tool.SendMessage("Pressed", ray);
		tool.SendMessage("Pressed", ray);
		Assert.Same(car, PlayerMounted.mounted);
		Assert.Single(Engine.Log.FindAll(l => l == "NOTIFY: Driving"));

		tool.SendMessage("Releasing");
		car.tag = "Animal";
		tool.SendMessage("Pressed", ray);
		Assert.True(Logged("NOTIFY: Can't use this tool on creatures!"));
	}

	[Fact]
	public void RidingHandsTheControlsToTheVehicleUntilDismountOrDeath()
	{
		PlayerHealth player = Driver();
		GameObject car = Car();
		car.transform.position = new Vector3(0, 0, 5);
		Engine.RunFrame();
		CharacterMotor motor = player.GetComponent<CharacterMotor>();

		car.SendMessage("OnClick");
		Engine.RunFrame(1);
		Assert.Same(car.GetComponent<CharacterMotor>(), player.GetComponent<FPSInputController>().motor);
		Assert.Equal(GameObject.FindWithTag("Tools").transform, player.GetComponent<TouchControl>().cameraPivot);
		Assert.False(motor.enabled);
		Assert.True(Near(new Vector3(0, 1, 5), player.transform.position));

		Health(player).value = 0;
		Assert.False(PlayerMounted.isMounted);
		Assert.Same(motor, player.GetComponent<MOGAInput>().motor);
		Assert.True(motor.enabled);

		car.SendMessage("OnMount");
		PlayerMounted.unmountButton.SendMessage("OnClick");
		Assert.False(PlayerMounted.isMounted);
	}

	[Fact]
	public void SaddleMountsOnlyWhatMayBeRidden()
	{
		Player();
		ItemSlot saddles;
		InventoryCollector collector = Holding(out saddles, 5, Item("Saddle"));
		Saddle saddle = Off("Saddle").AddComponent<Saddle>();
		saddle.collector = collector;
		saddle.handTool = new GameObject("Hand");
		saddle.gameObject.SetActive(true);
		Func<string, float, string> ride = (tag, level) => {
			Mob target = Add<Mob>(tag);
			target.tag = tag;
			target.gameObject.layer = 20;
			target.gameObject.AddComponent<BoxCollider>().transform.position = new Vector3(0, 0, 3);
			target.gameObject.AddComponent<PetExperience>().curLvl = (int)level;
			target.maxHealth = 100;
			target.curHealth = level;
			List<string> got = target.gameObject.AddComponent<Receiver>().got;
			saddle.SendMessage("Pressed", new Ray(Vector3.zero, Vector3.forward));
			saddle.SendMessage("Releasing");
			Object.DestroyImmediate(target.gameObject);
			return string.Join(",", got.ToArray());
		};

		Assert.Equal("", ride("Pet", 28));
		Assert.Equal("", ride("Enemy", 60));
		Assert.Equal("", ride("Animal", 0));
		Assert.Equal("", ride("Vehicle", 0));
		Assert.Equal(5, saddles.item.count);
		Assert.Equal("OnClick", ride("Untagged", 0));
		Assert.Equal("OnMount", ride("Pet", 29));
		Assert.Equal("OnMount", ride("Enemy", 40));
		Assert.Equal(3, saddles.item.count);
		Assert.Equal(4, Engine.Log.FindAll(l => l.StartsWith("NOTIFY: Can't mount")).Count);
	}

	[Fact]
	public void SoulCatcherTurnsAWeakenedCreatureIntoASpawnerThenCoolsDown()
	{
		PlayerHealth player = Player();
		InvBaseItem spawner = Item("Antique Spawner");
		spawner.loot = Prefab("Spawner loot");
		spawner.loot.AddComponent<Receiver>();
		ItemSlot held;
		InventoryCollector collector = Holding(out held, 5, Item("Soul Catcher"), spawner);
		SoulCatcher catcher = Off("Soul catcher").AddComponent<SoulCatcher>();
		catcher.collector = collector;
		catcher.mana = Mana(player);
		catcher.player = player.transform;
		catcher.staffObj = new GameObject("Staff");
		catcher.staffObj.AddComponent<Receiver>();
		catcher.attackDistance = 10;
		catcher.coolDown = 5;
		catcher.spellEffect = catcher.magicEffect = Prefab("Spell");
		catcher.lineEffect = Prefab("Beam");
		catcher.lineEffect.AddComponent<LineWave>();
		catcher.indicator = Add<Cooldown>("Cooldown");
		catcher.indicator.bar = Add<UIFilledSprite>("Bar");
		catcher.gameObject.SetActive(true);
		Func<Mob> wolf = () => {
			Mob mob = Add<BoxCollider>("Wolf").gameObject.AddComponent<Mob>();
			mob.gameObject.tag = "Animal";
			mob.transform.position = new Vector3(0, 0, 3);
			mob.mobID = 7;
			mob.maxHealth = mob.curHealth = 200;
			return mob;
		};
		Action<int> hold = frames => {
			for (int i = 0; i < frames; i++)
			{
				catcher.SendMessage("Pressed", new Ray(Vector3.zero, Vector3.forward));
				Engine.RunFrame(0.1f);
			}
		};
		Mob first = wolf();

		// 200 health: 2 s of casting and 20 mana.
		hold(10);
		Assert.InRange(catcher.indicator.bar.fillAmount, 0.3f, 0.6f);
		hold(13);
		Assert.True(first == null);
		Assert.Equal(30, catcher.mana.value);
		Assert.Equal(4, held.item.count);
		Assert.Contains("AddSpellForce", Got(catcher.staffObj.transform));
		GameObject loot = GameObject.Find("Spawner loot(Clone)");
		Assert.Equal(new Vector3(-0.5f, 0, 2.5f), loot.transform.position);
		Assert.Contains("SetData 7", Got(loot.transform));

		// Within the 5 s cooldown a second creature is not caught.
		Mob second = wolf();
		hold(30);
		Assert.False(second == null);
		catcher.SendMessage("Releasing");
		Assert.Equal(0, catcher.indicator.bar.fillAmount);
	}

	[Fact]
	public void SandClockSlowsTimeOnceUntilItsEffectEnds()
	{
		Player();
		ItemSlot held;
		InventoryCollector collector = Holding(out held, 3, Effect(Item("Sand Clock", 1, 0, Slot.LeftHand), InvEffect.Identifier.SlowTime, 0.5f, 1));
		SandClock sand = Off("Sand clock").AddComponent<SandClock>();
		sand.collector = collector;
		sand.handToolObj = new GameObject("Hand");
		sand.timeButton = Off("Time");
		sand.gameObject.SetActive(true);
		Assert.True(sand.timeButton.activeSelf);

		sand.UseClock();
		sand.UseClock();
		Assert.Equal(0.5f, Time.timeScale);
		Assert.Equal(2, held.item.count);
		Assert.Single(Engine.Log.FindAll(l => l == "Used sand clock"));

		Engine.RunFrames(60, 0.1f);
		Assert.Equal(1f, Time.timeScale);
		sand.UseClock();
		Assert.Equal(1, held.item.count);
	}

	[Fact]
	public void ShieldBlocksByChanceAndWearsOut()
	{
		PlayerHealth player = Player();
		ItemSlot held;
		InventoryCollector collector = Holding(out held, 3, Item("Shield", 1, 0, Slot.LeftHand));
		Func<Shield> equip = () => {
			Shield s = Off("Shield").AddComponent<Shield>();
			s.inventoryCollector = collector;
			s.health = player;
			s.random = 2;
			s.gameObject.SetActive(true);
			return s;
		};
		Shield shield = equip();
		Assert.Same(shield, player.equippedShield);

		player.SendMessage("Attack", -10);
		Assert.Equal(100, Health(player).value);
		Assert.Equal(2, held.item.count);

		// Blocks only on a roll of 2 or less out of a million.
		shield.random = 1000000;
		player.SendMessage("Attack", -10);
		Assert.Equal(90, Health(player).value);
		Assert.Equal(2, held.item.count);

		Shield other = equip();
		shield.gameObject.SetActive(false);
		Assert.Same(other, player.equippedShield);
	}
}
