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
		public IList<Bed> GetBeds() { return new List<Bed>(); }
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

	static GameObject Prefab(string name)
	{
		GameObject go = new GameObject(name);
		Engine.RegisterAsset("prefabs/" + name, go);
		return go;
	}

	static InvBaseItem Item(string name, int durability = 1, int price = 0, InvBaseItem.Slot slot = InvBaseItem.Slot.Weapon)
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

	static void Items(params InvBaseItem[] items)
	{
		GameObject go = Off("Items");
		go.AddComponent<InvDatabase>().items = new List<InvBaseItem>(items);
		go.SetActive(true);
	}

	// The player's inventory, tagged as the game finds it: a bag of the given size and the equipment.
	static InventoryCollector Collector(int size)
	{
		GameObject go = new GameObject("Inventory");
		go.tag = "Inventory";
		InventoryStorage bag = go.AddComponent<InventoryStorage>();
		bag.storageName = "Bag";
		bag.size = size;
		InventoryCollector collector = go.AddComponent<InventoryCollector>();
		collector.storage = new ItemStorage[] { bag };
		collector.equipment = go.AddComponent<InvEquipment>();
		return collector;
	}

	static ItemSlot Bag(InventoryCollector collector, int index)
	{
		return new List<ItemSlot>(collector.storage[0])[index];
	}

	static ItemSlot Equip(InventoryCollector collector, InvBaseItem.Slot kind, string name, int count)
	{
		ItemSlot slot = new ItemSlot();
		slot.item = InvDatabase.CreateItem(name, 0, count);
		collector.equipment.Equip(kind, slot);
		return slot;
	}

	static CharacterAttributeScaled Attribute(GameObject owner, string name, float value)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = owner.transform;
		if (name == "Health")
			go.tag = "PlayerHealth";
		CharacterAttributeScaled attribute = go.AddComponent<CharacterAttributeScaled>();
		attribute.maxValue = 100;
		attribute.value = value;
		return attribute;
	}

	// The player at the origin facing +z, with health 100 and mana 50, on terrain of air.
	PlayerHealth Player()
	{
		Terrain();
		GameObject go = Off("Player");
		go.tag = "Player";
		go.AddComponent<TerrainCharacterController>();
		go.AddComponent<Receiver>();
		CharacterAttributeList list = go.AddComponent<CharacterAttributeList>();
		list.attributes = new CharacterAttribute[] { Attribute(go, "Health", 100), Attribute(go, "Mana", 50) };
		PlayerHealth health = go.AddComponent<PlayerHealth>();
		health.attributes = list;
		health.allergies = new Allergy.Effect[0];
		go.SetActive(true);
		return health;
	}

	static List<string> Got(Component c)
	{
		return c.GetComponent<Receiver>().got;
	}

	static CharacterAttributeScaled Mana(PlayerHealth player)
	{
		return player.attributes.GetScaled(InvStat.Identifier.Mana);
	}

	TerrainLoader Terrain()
	{
		terrain = Off("Terrain").AddComponent<TerrainLoader>();
		terrain.world = new Air();
		new GameObject("Master").AddComponent<MasterDatabase>().terrain = terrain;
		return terrain;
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
				f.SetValue(inv, new GameObject(f.Name));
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
		card.buttons = new RecipeItemClick[4];
		card.craftTableIcons = new UISprite[4];
		card.craftTableCounts = new UILabel[4];
		card.craftTableIndicator = new UISprite[4];
		for (int i = 0; i < 4; i++)
		{
			card.buttons[i] = Add<RecipeItemClick>("Button");
			card.craftTableIcons[i] = Add<UISprite>("Icon");
			card.craftTableCounts[i] = Add<UILabel>("Count");
			card.craftTableIndicator[i] = Add<UISprite>("Have");
		}
		card.resultIcon = Add<UISprite>("Result");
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
		recipe.result = InvDatabase.CreateItem("Torch", 0, 2);
		recipe.ingredients = new InvGameItem[2, 2];
		recipe.ingredients[0, 0] = InvDatabase.CreateItem("Coal Ore", 0, 1);
		recipe.ingredients[0, 1] = InvDatabase.CreateItem("Energy", 0, 1);
		recipe.ingredients[1, 0] = InvDatabase.CreateItem("Coal Ore", 0, 1);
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
		Assert.Equal(3, card.titleLabel.lineWidth);
		Assert.Equal(200, card.number.Value);
		Assert.Equal("200", card.price.text);
		Assert.Equal("2", card.resultCount.text);
		Assert.Equal(new[] { "", "3", "", "" }, Array.ConvertAll(card.craftTableCounts, l => l.text));
		Assert.False(card.craftTableIcons[3].enabled);
		Assert.Equal("Coal Ore", card.buttons[1].item.name);
		Assert.Same(torch.ingredients[1, 0], card.buttons[2].item);
		// Coal is held (3 for 2 cells), energy is not.
		Assert.Equal(new[] { true, false, true, false }, Array.ConvertAll(card.craftTableIndicator, s => s.enabled));
		Assert.Same(torch.result, card.output.item);
		Assert.Same(card.number, card.output.number);

		torch.name = "";
		torch.result = InvDatabase.CreateItem("Coal Ore", 0, 1);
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
		Bag(collector, 0).item = InvDatabase.CreateItem("Coal Ore", 0, 1);
		DiamondManager.Award(250);

		card.SendMessage("PurchaseResult");
		Assert.Equal(250, DiamondManager.balance);
		Assert.True(Logged("NOTIFY: Collect_Failed"));

		Bag(collector, 0).item = null;
		card.SendMessage("PurchaseResult");
		Assert.Equal(50, DiamondManager.balance);
		Assert.Equal(2, collector.Count("Torch", 0));

		card.SendMessage("PurchaseResult");
		Assert.Equal(50, DiamondManager.balance);
		Assert.Equal(2, collector.Count("Torch", 0));
	}

	[Fact]
	public void RecipeBookListsUnlockedThenLockedRecipesAndClearsOnDisable()
	{
		GameObject template = Prefab("Recipe");
		template.AddComponent<DisplayRecipe>();
		template.AddComponent<UIPanel>();
		GameObject lockedTemplate = Prefab("Locked recipe");
		lockedTemplate.AddComponent<DisplayLockedRecipe>().titleLabel = lockedTemplate.AddComponent<UILabel>();
		lockedTemplate.AddComponent<UIPanel>();
		RecipeBook book = Off("Book").AddComponent<RecipeBook>();
		book.gameObject.AddComponent<UITable>();
		book.template = template;
		book.lockedTemplate = lockedTemplate;
		book.gameObject.SetActive(true);
		Recipe torch = Torch(), lamp = Torch();
		lamp.name = "Lamp";
		lamp.locked = true;

		book.LoadRecipes(new List<Recipe> { lamp, torch });
		Engine.RunFrame();

		Assert.Equal(2, book.transform.childCount);
		Transform shown = book.transform.GetChild(1), hidden = book.transform.GetChild(0);
		Assert.Equal("a_recipe", shown.name);
		Assert.Same(torch, shown.GetComponent<DisplayRecipe>().recipe);
		Assert.Null(shown.GetComponent<UIPanel>());
		Assert.Equal("z_recipe", hidden.name);
		Assert.Equal("Lamp", hidden.GetComponent<UILabel>().text);
		Assert.Equal(new Vector3(1.2f, 1.2f, 1.2f), shown.localScale);

		book.gameObject.SetActive(false);
		Engine.RunFrame();
		Assert.Equal(0, book.transform.childCount);
	}

	[Fact]
	public void RecipeUnlockedByAnAchievementStaysUnlockedForTheCharacter()
	{
		RecipeManager manager = Add<RecipeManager>("Recipes");
		Recipe lamp = new Recipe();
		lamp.name = "Lamp";
		lamp.locked = true;
		manager.recipes.Add(lamp);
		Assert.Null(manager.search("Lamp", true));

		manager.search("Lamp", false).Unlock();

		Recipe again = new Recipe();
		again.name = "Lamp";
		again.locked = true;
		GameObject next = Off("Recipes");
		next.AddComponent<RecipeManager>().recipes.Add(again);
		next.SetActive(true);
		Assert.False(again.locked);
	}

	// A closed anvil window of world "W" at (1,2,3), for iron (2 points each) and a sword of
	// price 100 and durability 40.
	static RepairSlot Anvil(double costPerMinute)
	{
		new GameObject("Master").AddComponent<MasterDatabase>();
		WorldManager.loadedWorldName = "W";
		RepairSlot.location = new Vector3i(1, 2, 3);
		Items(Item("Iron"), Item("Sword", 40, 100), Item("Stone"));
		GameObject panel = Off("Anvil");
		GameObject material = new GameObject("Material"), item = new GameObject("Item");
		material.transform.parent = item.transform.parent = panel.transform;
		material.AddComponent<BoxCollider>();
		item.AddComponent<BoxCollider>();
		RepairSlot repair = material.AddComponent<RepairSlot>();
		repair.consumables = new List<RepairSlot.ConsumableItem> { new RepairSlot.ConsumableItem() };
		repair.consumables[0].name = "Iron";
		repair.consumables[0].repair = 2;
		repair.repairItemSlot = item.AddComponent<RepairItemSlot>();
		repair.repairItemSlot.repairSlot = repair;
		repair.timedFill = panel.AddComponent<UITimedFill>();
		repair.speedUp = panel.AddComponent<PurchaseSpeedUpRepair>();
		repair.speedUp.costPerMinute = costPerMinute;
		repair.speedUp.displayTime = repair.timedFill;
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
		anvil.slot.item = InvDatabase.CreateItem("Iron", 0, 10);
		anvil.repairItemSlot.slot.item = InvDatabase.CreateItem("Sword", 0, 30);
		return panel;
	}

	[Fact]
	public void AnvilRepairTicksWhileOpen()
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
	}

	[Fact]
	public void AnvilCatchesUpOnReopenAndPostsItsFinishNotice()
	{
		RepairSlot anvil = Anvil(1);
		GameObject panel = Repair(anvil);
		DateTime start = DateTime.Now;
		Assert.Equal(9.375, anvil.ConsumptionTime, 3);
		Assert.Equal(1.875, anvil.RepairRate, 3);

		panel.SetActive(false);
		Assert.Single(Notify.message);
		Assert.Equal("Finished repairing...\nSword\nLocation: (1, 2, 3)", Notify.message.Values[0].text);
		Assert.InRange((Notify.message.Keys[0] - start.AddMinutes(9.375)).TotalSeconds, -2, 2);
		Assert.Same(Notify.message.Values[0], MasterDatabase.anvilLocation[RepairSlot.location]);
		Assert.Equal(Notify.message.Keys[0].ToString(), PlayerPrefs.GetString("WAnvil", ""));

		// Four minutes away: two ticks are due, and the notice waits while the window is open.
		anvil.storage.start = anvil.storage.start.AddMinutes(-4);
		anvil.storage.tick = anvil.storage.tick.AddMinutes(-4);
		panel.SetActive(true);
		Assert.Equal(8, anvil.observedItem.count);
		Assert.Equal(34, anvil.repairItemSlot.observedItem.count);
		Assert.Empty(Notify.message);
		Assert.Equal("", PlayerPrefs.GetString("WAnvil", ""));

		// The finish time stays where it was, not the remaining work after the first start.
		panel.SetActive(false);
		Assert.InRange((Notify.message.Keys[0] - start.AddMinutes(9.375 - 4)).TotalSeconds, -2, 2);

		// Back after the end: the rest is repaired at once.
		anvil.storage.start = anvil.storage.start.AddMinutes(-10);
		anvil.storage.tick = anvil.storage.tick.AddMinutes(-10);
		panel.SetActive(true);
		Assert.Equal(5, anvil.observedItem.count);
		Assert.Equal(40, anvil.repairItemSlot.observedItem.count);
		Assert.True(Logged("REPAIR: Complete"));
		Assert.False(anvil.timedFill.enabled);
	}

	[Fact]
	public void AnvilRepairIsBoundByTheMaterialHeldAndStopsForOtherMaterial()
	{
		RepairSlot anvil = Anvil(1);
		Repair(anvil);
		anvil.slot.item = InvDatabase.CreateItem("Iron", 0, 3);
		Assert.Equal(6, anvil.RepairCount);
		Assert.Equal(5.625, anvil.ConsumptionTime, 3);

		anvil.slot.item = InvDatabase.CreateItem("Stone", 0, 3);
		Assert.Equal(0, anvil.RepairCount);
		Assert.False(anvil.timedFill.enabled);
	}

	[Fact]
	public void AnvilSpeedUpCostsDiamondsForTheTimeLeftAndFinishesAtOnce()
	{
		RepairSlot anvil = Anvil(1);
		GameObject panel = Repair(anvil);
		DiamondManager.Award(5);

		panel.SendMessage("Purchase");
		Assert.Equal(5, DiamondManager.balance);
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
		Inventory settings = Settings();
		settings.giftWindow.SetActive(false);
		Items(Item("Apple", 2), Item("Stone"));
		InventoryCollector collector = Collector(1);
		Bag(collector, 0).item = InvDatabase.CreateItem("Stone", 0, 1);
		GameObject go = Off("Gift");
		GiftInventory gift = go.AddComponent<GiftInventory>();
		gift.settings = settings;
		gift.collector = collector;
		gift.button = Off("Gift button");
		gift.icon = Add<UISlicedSprite>("Icon");
		gift.count = Add<UILabel>("Count");
		gift.itemName = Add<UILabel>("Name");
		gift.gifts = new List<InvDatabase.GameItem> { new InvDatabase.GameItem() };
		gift.gifts[0].name = "Apple";
		gift.gifts[0].count = 3;
		go.SetActive(true);
		Engine.RunFrame();
		int saved = PlayerPrefs.GetInt("Gift Date", 0);
		Assert.Equal(Helper.SerializeDate(DateTime.Now.AddHours(-12)), saved & 0x1FFFFF);
		Assert.Equal(0, saved >> 21);
		Assert.False(gift.button.activeSelf);

		Engine.RunFrame(12 * 3600 + 1);
		Assert.True(gift.button.activeSelf);
		Assert.Equal("Apple icon", gift.icon.spriteName);
		Assert.Equal("3", gift.count.text);

		// No room: the gift waits.
		go.SendMessage("Receive");
		Assert.True(Logged("NOTIFY: Collect_Failed"));
		Assert.True(gift.button.activeSelf);

		Bag(collector, 0).item = null;
		go.SendMessage("Receive");
		Assert.Equal(6, collector.Count("Apple", 0));
		Assert.False(gift.button.activeSelf);
		Assert.Equal(511, PlayerPrefs.GetInt("Gift Date", 0) >> 21);

		// A restart half a day later offers nothing yet.
		UnityEngine.Object.DestroyImmediate(go);
		GiftInventory again = Off("Gift").AddComponent<GiftInventory>();
		again.settings = settings;
		again.button = gift.button;
		again.gifts = gift.gifts;
		again.gameObject.SetActive(true);
		Engine.RunFrame(13 * 3600);
		Assert.False(gift.button.activeSelf);
	}

	[Fact]
	public void DurabilityMigrationRunsOnceOverUnlockedAndEquippedArmour()
	{
		Items(Item("Hat", 50, 0, InvBaseItem.Slot.Hat), Item("Ring", 10, 0, InvBaseItem.Slot.Ring));
		InventoryCollector collector = Collector(2);
		Bag(collector, 0).item = InvDatabase.CreateItem("Hat", 0, 3);
		Bag(collector, 1).item = InvDatabase.CreateItem("Hat", 0, 2);
		Bag(collector, 1).Locked = true;
		ItemSlot ring = Equip(collector, InvBaseItem.Slot.Ring, "Ring", 1);

		collector.gameObject.AddComponent<UpdateItemsDurability>();
		Engine.RunFrames(2, 5f);
		Engine.RunFrames(8);
		Assert.Equal(150, Bag(collector, 0).item.count);
		Assert.Equal(2, Bag(collector, 1).item.count);
		Assert.Equal(10, ring.item.count);
		Assert.Equal(0, CharPrefs.Current().GetInt("InventoryUpdate", 1));

		collector.gameObject.AddComponent<UpdateItemsDurability>();
		Engine.RunFrames(2, 5f);
		Engine.RunFrames(8);
		Assert.Equal(150, Bag(collector, 0).item.count);
	}

	[Fact]
	public void EatingAppliesTheFoodAndUsesOneUp()
	{
		PlayerHealth player = Player();
		InvBaseItem apple = Item("Apple");
		apple.options = InvBaseItem.Option.Consumable;
		apple.effects.Add(new InvEffect());
		apple.effects[0].id = InvEffect.Identifier.HealthMagic;
		apple.effects[0].amount = 10;
		Items(apple, Item("Stick"));
		InventoryCollector collector = Collector(1);
		ItemSlot held = Equip(collector, InvBaseItem.Slot.Weapon, "Apple", 3);
		GameObject go = Off("Eat");
		EatTool eat = go.AddComponent<EatTool>();
		eat.inventoryCollector = collector;
		eat.equipment = collector.equipment;
		eat.useButton = Off("Use");
		eat.player = player.gameObject;
		go.SetActive(true);
		Engine.RunFrame();
		Assert.True(eat.useButton.activeSelf);
		CharacterAttributeScaled health = player.attributes.GetScaled(InvStat.Identifier.Health);
		health.value = 50;
		string eaten = null;
		Action<string, InvBaseItem> onConsume = (who, item) => eaten = who + " " + item.name;
		EatTool.OnConsume += onConsume;

		go.SendMessage("UseButton");
		Assert.Equal(2, held.item.count);
		held.item = InvDatabase.CreateItem("Stick", 0, 3);
		go.SendMessage("UseButton");
		EatTool.OnConsume -= onConsume;

		Assert.Equal("Player Apple", eaten);
		Assert.Equal(60, health.value);
		Assert.Equal(3, held.item.count);
		go.SetActive(false);
		Assert.False(eat.useButton.activeSelf);
	}

	[Fact]
	public void ChanceDropPutsTheLootNearWithItsCount()
	{
		GameObject diamond = Prefab("Diamond");
		diamond.AddComponent<Receiver>();
		GameObject go = Off("Mine");
		ItemDropLoot drop = go.AddComponent<ItemDropLoot>();
		drop.lootDrop = new LootDrop();
		drop.lootDrop.prefab = diamond;
		drop.lootDrop.chance = 1;
		drop.lootDrop.count = 2;
		go.SetActive(true);

		Assert.True(drop.AttemptDrop(new Vector3(1, 2, 3), Quaternion.identity));
		GameObject dropped = GameObject.Find("Diamond(Clone)");
		Assert.True((dropped.transform.position - new Vector3(1, 2, 3)).magnitude <= 0.3f);
		Assert.Equal(new[] { "SetCount 2", "SetPickup True" }, Got(dropped.transform).ToArray());
		Assert.True(Logged("Attempt drop of Diamond with chance: 100%") && Logged("Diamond dropped!"));

		drop.lootDrop.chance = 0;
		UnityEngine.Object.DestroyImmediate(dropped);
		Assert.False(drop.AttemptDrop(go.transform));
		Assert.Null(GameObject.Find("Diamond(Clone)"));
	}

	// A teleport staff's scene: the settings window, the shaking GUI camera and 3 staffs held.
	static InventoryCollector Staff(out Inventory settings, out GUIShaking shaking)
	{
		settings = Settings();
		shaking = Off("GUI Camera").AddComponent<GUIShaking>();
		shaking.gameObject.SetActive(true);
		shaking.enabled = false;
		Items(Item("Staff"));
		InventoryCollector collector = Collector(1);
		Equip(collector, InvBaseItem.Slot.Weapon, "Staff", 3);
		return collector;
	}

	[Fact]
	public void BedTeleportSpendsManaAndRespawnsAtTheBed()
	{
		PlayerHealth player = Player();
		Inventory settings;
		GUIShaking shaking;
		InventoryCollector collector = Staff(out settings, out shaking);
		GameObject go = Off("Bed staff");
		TeleportTool tool = go.AddComponent<TeleportTool>();
		tool.needMana = 20;
		tool.inventoryCollector = collector;
		tool.mana = Mana(player);
		tool.guiShaking = shaking;
		tool.player = player.gameObject;
		tool.inventory = settings;
		tool.teleportEffect = Prefab("Effect");
		go.SetActive(true);
		Engine.RunFrame();
		Bed bed = new Bed(new Vector3i(5, 6, 7), "Home");
		int children = player.transform.childCount;

		tool.TeleportToBed(bed);
		Assert.Equal(30, tool.mana.value);
		Assert.False(player.hittable);
		Assert.Equal(children + 1, player.transform.childCount);
		Engine.RunFrames(18, 0.1f);
		Assert.Equal(new List<string> { "RespawnAt Home" }, Got(player));
		Assert.True(shaking.shake);
		Engine.RunFrames(27, 0.1f);
		Assert.True(player.hittable);
		Assert.False(shaking.enabled);
		Assert.Equal(children, player.transform.childCount);
		Assert.Equal(2, collector.equipment.GetItem(InvBaseItem.Slot.Weapon).count);

		tool.mana.value = 10;
		tool.TeleportToBed(bed);
		Assert.Equal(10, tool.mana.value);
		Assert.True(Logged("NOTIFY: Not enough Mana..."));
	}

	[Fact]
	public void WorldTeleportLoadsTheWorldThenRespawns()
	{
		PlayerHealth player = Player();
		Inventory settings;
		GUIShaking shaking;
		InventoryCollector collector = Staff(out settings, out shaking);
		terrain.manager = terrain.gameObject.AddComponent<WorldManager>();
		string folder = Path.Combine(Path.Combine(Application.persistentDataPath, "worlds"), "World2");
		Directory.CreateDirectory(folder);
		File.WriteAllText(Path.Combine(folder, "world.txt"), "seed=flat\nversion=2\n");
		GameObject go = Off("World staff");
		WorldTeleportTool tool = go.AddComponent<WorldTeleportTool>();
		tool.terrain = terrain;
		tool.needMana = 20;
		tool.inventoryCollector = collector;
		tool.mana = Mana(player);
		tool.guiShaking = shaking;
		tool.player = player.gameObject;
		tool.inventory = settings;
		tool.teleportEffect = Prefab("Effect");
		go.SetActive(true);

		tool.TeleportTo("World2");
		Assert.Equal(30, tool.mana.value);
		Assert.True(Logged("Teleporting to world World2"));
		Engine.RunFrames(18, 0.1f);
		Assert.Equal("World2", WorldManager.loadedWorldName);
		Assert.IsType<PriorityWorld>(terrain.world);
		Assert.Equal(new List<string> { "Respawn" }, Got(player));
		Engine.RunFrames(27, 0.1f);
		Assert.True(player.hittable);
		Assert.Equal(2, collector.equipment.GetItem(InvBaseItem.Slot.Weapon).count);
	}

	[Fact]
	public void TeleportArrowPullsTheCreatureOrMovesThePlayerToTheGround()
	{
		GameObject player = new GameObject("Player");
		player.tag = "Player";
		player.transform.position = new Vector3(0, 1, 0);
		GameObject wolf = new GameObject("Wolf");
		wolf.tag = "Enemy";
		wolf.AddComponent<BoxCollider>();
		wolf.transform.position = new Vector3(0, 1, 0.8f);
		TeleportArrow arrow = Add<TeleportArrow>("Arrow");
		arrow.gameObject.AddComponent<AudioSource>();
		arrow.transform.position = new Vector3(0, 1, 0);
		Engine.RunFrame();
		Assert.Equal(new Vector3(0, 1, 2), wolf.transform.position);
		Assert.True(arrow == null);

		UnityEngine.Object.Destroy(wolf);
		GameObject ground = new GameObject("Ground");
		ground.AddComponent<BoxCollider>();
		ground.transform.position = new Vector3(5, 9.5f, 5);
		arrow = Add<TeleportArrow>("Arrow");
		arrow.gameObject.AddComponent<AudioSource>();
		arrow.hitEffect = Prefab("Effect");
		arrow.transform.position = new Vector3(5, 10.4f, 5);
		arrow.transform.rotation = Quaternion.Euler(90, 0, 0);
		Engine.RunFrame();
		Assert.True(Near(new Vector3(5, 10.5f, 5), player.transform.position));
		Assert.Equal(1, player.transform.childCount);
		Assert.True(arrow == null);
	}

	// The player a vehicle takes over (motor, input controllers, mount record, camera pivots), and a
	// car with a saddle 1 above it.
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
		new GameObject("Camera").AddComponent<Camera>().gameObject.tag = "MainCamera";
		Engine.RunFrame();
		return player;
	}

	static GameObject Car()
	{
		GameObject car = new GameObject("Car");
		car.tag = "Vehicle";
		car.AddComponent<CharacterMotor>();
		car.AddComponent<AudioSource>();
		car.AddComponent<BoxCollider>();
		Car vehicle = car.AddComponent<Car>();
		vehicle.saddlePivot = new GameObject("Saddle").transform;
		vehicle.saddlePivot.parent = car.transform;
		vehicle.saddlePivot.localPosition = new Vector3(0, 1, 0);
		return car;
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
		Assert.Same(tool.vehicle, PlayerMounted.mounted);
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
		Engine.RunFrame();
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

		player.attributes.GetScaled(InvStat.Identifier.Health).value = 0;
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
		Items(Item("Saddle"));
		InventoryCollector collector = Collector(1);
		ItemSlot saddles = Equip(collector, InvBaseItem.Slot.Weapon, "Saddle", 5);
		Saddle saddle = Off("Saddle").AddComponent<Saddle>();
		saddle.collector = collector;
		saddle.handTool = new GameObject("Hand");
		saddle.gameObject.SetActive(true);
		Func<string, Action<GameObject>, string> ride = (tag, setup) => {
			GameObject target = new GameObject(tag);
			target.tag = tag;
			target.layer = 20;
			target.AddComponent<BoxCollider>().transform.position = new Vector3(0, 0, 3);
			Receiver got = target.AddComponent<Receiver>();
			setup(target);
			saddle.SendMessage("Pressed", new Ray(Vector3.zero, Vector3.forward));
			saddle.SendMessage("Releasing");
			UnityEngine.Object.DestroyImmediate(target);
			return string.Join(",", got.got.ToArray());
		};
		Action<GameObject, float> health = (go, cur) => {
			Mob mob = go.AddComponent<Mob>();
			mob.maxHealth = 100;
			mob.curHealth = cur;
		};

		Assert.Equal("", ride("Pet", go => go.AddComponent<PetExperience>().curLvl = 28));
		Assert.Equal("OnMount", ride("Pet", go => go.AddComponent<PetExperience>().curLvl = 29));
		Assert.Equal("", ride("Enemy", go => health(go, 60)));
		Assert.Equal("OnMount", ride("Enemy", go => health(go, 40)));
		Assert.Equal("", ride("Animal", go => { }));
		Assert.Equal("", ride("Vehicle", go => { }));
		Assert.Equal("OnClick", ride("Untagged", go => { }));
		Assert.Equal(3, saddles.item.count);
		foreach (string warning in new[] { "Can't mount this pet until it reaches lvl 30!", "Can't mount enemy creature with less than 50% health!", "Can't mount this creature!", "Can't mount a vehicle with the Saddle!" })
			Assert.True(Logged("NOTIFY: " + warning), warning);
	}

	[Fact]
	public void SoulCatcherTurnsAWeakenedCreatureIntoASpawnerThenCoolsDown()
	{
		PlayerHealth player = Player();
		InvBaseItem spawner = Item("Antique Spawner");
		spawner.loot = Prefab("Spawner loot");
		spawner.loot.AddComponent<Receiver>();
		Items(Item("Soul Catcher"), spawner);
		InventoryCollector collector = Collector(1);
		ItemSlot held = Equip(collector, InvBaseItem.Slot.Weapon, "Soul Catcher", 5);
		SoulCatcher catcher = Off("Soul catcher").AddComponent<SoulCatcher>();
		catcher.collector = collector;
		catcher.mana = Mana(player);
		catcher.player = player.transform;
		catcher.staffObj = new GameObject("Staff");
		catcher.staffObj.AddComponent<Receiver>();
		catcher.attackDistance = 10;
		catcher.coolDown = 5;
		catcher.spellEffect = Prefab("Spell");
		catcher.lineEffect = Prefab("Beam");
		catcher.lineEffect.AddComponent<LineWave>();
		catcher.magicEffect = Prefab("Magic");
		catcher.indicator = Add<Cooldown>("Cooldown");
		catcher.indicator.bar = Add<UIFilledSprite>("Bar");
		catcher.gameObject.SetActive(true);
		Func<Mob> wolf = () => {
			Mob mob = Off("Wolf").AddComponent<Mob>();
			mob.gameObject.tag = "Animal";
			mob.mobID = 7;
			mob.maxHealth = mob.curHealth = 200;
			mob.gameObject.AddComponent<BoxCollider>().transform.position = new Vector3(0, 0, 3);
			mob.gameObject.SetActive(true);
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

		// 200 health costs 20 mana: with 10 the player is told once.
		catcher.mana.value = 10;
		hold(3);
		Assert.Single(Engine.Log.FindAll(l => l.StartsWith("NOTIFY: Not enough mana!")));
		catcher.mana.value = 50;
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
		Assert.Equal(30, catcher.mana.value);
		catcher.SendMessage("Releasing");
		Assert.Equal(0, catcher.indicator.bar.fillAmount);
	}

	[Fact]
	public void SandClockSlowsTimeOnceUntilItsEffectEnds()
	{
		PlayerHealth player = Player();
		InvBaseItem clock = Item("Sand Clock", 1, 0, InvBaseItem.Slot.LeftHand);
		clock.effects.Add(new InvEffect());
		clock.effects[0].id = InvEffect.Identifier.SlowTime;
		clock.effects[0].amount = 0.5f;
		clock.effects[0].duration = 1;
		Items(clock);
		InventoryCollector collector = Collector(1);
		ItemSlot held = Equip(collector, InvBaseItem.Slot.LeftHand, "Sand Clock", 3);
		SandClock sand = Off("Sand clock").AddComponent<SandClock>();
		sand.collector = collector;
		sand.handToolObj = new GameObject("Hand");
		sand.timeButton = Off("Time");
		sand.gameObject.SetActive(true);
		Engine.RunFrame();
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
		NGUITools.mute = false;
		PlayerHealth player = Player();
		Items(Item("Shield", 1, 0, InvBaseItem.Slot.LeftHand));
		InventoryCollector collector = Collector(1);
		ItemSlot held = Equip(collector, InvBaseItem.Slot.LeftHand, "Shield", 3);
		Shield shield = Off("Shield").AddComponent<Shield>();
		shield.inventoryCollector = collector;
		shield.health = player;
		shield.random = 2;
		shield.soundSource = new GameObject("Sound");
		AudioSource sound = shield.soundSource.AddComponent<AudioSource>();
		shield.protectSounds = new AudioClip[] { new AudioClip() };
		shield.gameObject.SetActive(true);
		Assert.Same(shield, player.equippedShield);
		CharacterAttributeScaled health = player.attributes.GetScaled(InvStat.Identifier.Health);

		player.SendMessage("Attack", -10);
		Assert.Equal(100, health.value);
		Assert.Equal(2, held.item.count);
		Assert.True(sound.isPlaying);

		// Blocks only on a roll of 2 or less out of a million.
		shield.random = 1000000;
		player.SendMessage("Attack", -10);
		Assert.Equal(90, health.value);
		Assert.Equal(2, held.item.count);

		Shield other = Off("Shield 2").AddComponent<Shield>();
		other.health = player;
		other.gameObject.SetActive(true);
		shield.gameObject.SetActive(false);
		Assert.Same(other, player.equippedShield);
	}
}
