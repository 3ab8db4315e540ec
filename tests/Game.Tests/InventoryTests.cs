/*
 * Exercises the inventory screen, its crafting stations and windows, touch controls, and the item,
 * effect, storage and equipment logic with xUnit tests run against Unity objects. Most tests call
 * Build. It resets the engine and creates one GameObject per Inventory inspector field while the
 * settings object is inactive. It then wires ten quick slots, activates everything and puts the
 * inventory into game mode with a cleared log. The Database, Storage and Slot helpers work the
 * same way: they configure components on an inactive object, then activate it so start-up code
 * sees the fields. Tests advance time with Engine.RunFrame(s) and press keys through Release, then
 * check active states, Clicks counters, TestHealth hit lists and Engine.Log lines; tests that need
 * blocks call World, whose world Dispose stops.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using Blocksters.MathLib;
using Blocksters.Terrain.chunk;
using Blocksters.Terrain.generator;
using UnityEngine;
using Xunit;
using Id = InvEffect.Identifier;
using Part = InvBaseItem.Slot;

/// <summary>
/// xUnit builds a fresh instance for each test, so the world field and Dispose apply to one test at
/// a time.
/// </summary>
public class InventoryTests : IDisposable
{
	// The scene's buttons.
	public class Clicks : MonoBehaviour
	{
		/// <summary>
		/// Raised by each OnClick message that Unity's SendMessage delivers; tests read it through
		/// Clicked to check that a key or call pressed exactly this button.
		/// </summary>
		public int count;
		void OnClick() { count++; }
	}

	/// <summary>
	/// Set only by World; it stays null for tests that never need blocks, which is why Dispose
	/// checks it first.
	/// </summary>
	PriorityWorld world;

	/// <summary>
	/// Stops the world's background loading after a test that called World, so no world outlives
	/// its test.
	/// </summary>
	public void Dispose()
	{
		if (world != null)
			world.Stop();
	}

	/// <summary>
	/// Health component that never dies and reports fixed values of 100 of 200; it records the
	/// amount of each attack so effect tests can check damage and its timing.
	/// </summary>
	public class TestHealth : HealthBase
	{
		/// <summary>
		/// One entry per Attacked call in arrival order; damage arrives negative, for example -5
		/// for a 5 point hit.
		/// </summary>
		public List<float> hits = new List<float>();
		/// <summary>
		/// Overridden with an empty body so the base start-up does not run.
		/// </summary>
		protected override void Start() { }
		public override float GetHealth() { return 100; }
		public override float GetMaxHealth() { return 200; }
		public override bool IsDead() { return false; }
		public override void AddjustCurrentHealth(float adj) { }
		public override void Attacked(float adj, bool player, Id type)
		{
			hits.Add(adj);
		}
	}

	// A flat world in the master database, loaded around the start.
	void World()
	{
		// The terrain object stays inactive, so Unity runs no Awake or OnEnable on the
		// TerrainLoader added to it; the loader only carries the world reference.
		GameObject terrain = new GameObject("Terrain");
		terrain.SetActive(false);
		// Flat generator with 16 wide chunks and a 32 wide loaded area, saved in memory so a test
		// can reload it through the same persistence object.
		world = new PriorityWorld(new ChunkGeneratorFlat("flat"), new Vector3i(16, 16, 16), new Vector3i(32, 32, 32), new MemoryWorldPersistence("flat"));
		// Loading is centred on the origin, the area the bed and bomb tests use.
		world.FollowPlayer(new Vector3i(0, 0, 0));
		terrain.AddComponent<TerrainLoader>().world = world;
		// The master database gets the loader as its terrain, which is how game code in the tests
		// reaches this world.
		Add<MasterDatabase>("Master").terrain = terrain.GetComponent<TerrainLoader>();
		// Polls every 5 ms until both (8,-8,8), inside the bomb test's cube, and (3,0,0), the
		// ground under the bed test's ray, are no longer Unknown, giving up after ten seconds; the
		// empty loop step is deliberate because the condition does all the work.
		for (DateTime end = DateTime.Now.AddSeconds(10); (world[8, -8, 8].type == BlockTypes.Unknown || world[3, 0, 0].type == BlockTypes.Unknown) && DateTime.Now < end; )
			Thread.Sleep(5);
	}

	/// <summary>
	/// Each call makes a new GameObject with the given name, so two calls with one name give two
	/// separate objects.
	/// </summary>
	static T Add<T>(string name) where T : Component
	{
		return new GameObject(name).AddComponent<T>();
	}

	/// <summary>
	/// Builds a template with an empty effects list that callers can add to; durability defaults to
	/// 1 and slot to the weapon slot, and both are used by InvDatabase.CreateItem counts in the
	/// tests.
	/// </summary>
	static InvBaseItem Item(string name, int durability = 1, Part slot = Part.Weapon)
	{
		InvBaseItem item = new InvBaseItem();
		item.name = name;
		item.durability = durability;
		item.slot = slot;
		item.effects = new List<InvEffect>();
		return item;
	}

	/// <summary>
	/// The object is activated only after the items list is set, so InvDatabase's start-up sees the
	/// tests' items; a later call adds another database object instead of replacing this one.
	/// </summary>
	static void Database(params InvBaseItem[] items)
	{
		GameObject go = new GameObject("Database");
		go.SetActive(false);
		go.AddComponent<InvDatabase>().items = new List<InvBaseItem>(items);
		go.SetActive(true);
	}

	/// <summary>
	/// Name and size are set while the object is inactive so the storage builds its slots for that
	/// size on activation; the collector test shows a second storage with the same name reading
	/// back the first one's items.
	/// </summary>
	static T Storage<T>(string name, int size) where T : InventoryStorage
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		T storage = go.AddComponent<T>();
		storage.storageName = name;
		storage.size = size;
		go.SetActive(true);
		return storage;
	}

	/// <summary>
	/// A null parent leaves the slot at the scene root. The collider, bar and sprites fill the
	/// fields that the lock tests check, such as collider.enabled and LockedSprite's active state.
	/// </summary>
	static T Slot<T>(Transform parent) where T : UIStorageSlot
	{
		GameObject go = new GameObject("Slot");
		go.transform.parent = parent;
		go.AddComponent<BoxCollider>();
		T slot = go.AddComponent<T>();
		slot.durabilityBar = new GameObject("Bar");
		slot.icon = Add<UISprite>("Icon");
		slot.LockedSprite = Add<UISprite>("Locked");
		return slot;
	}

	/// <summary>
	/// Throws if the object has no Clicks component, so only buttons set up in Build or by a test
	/// can be passed.
	/// </summary>
	static int Clicked(GameObject go)
	{
		return go.GetComponent<Clicks>().count;
	}

	/// <summary>
	/// Copies the storage's enumeration into a new list on every call, so index means position in
	/// enumeration order; an index at or past the slot count throws.
	/// </summary>
	static ItemSlot At(ItemStorage storage, int index)
	{
		return new List<ItemSlot>(storage)[index];
	}

	// The inventory's scene: an object per inspector field, ten quick slots, the start-up's tagged objects.
	static Inventory Build()
	{
		// Clears state left by earlier tests, such as static fields, the log and time scale,
		// before any object is made.
		Engine.Reset();
		Add<UICustomCursor>("Cursor");
		// The tags let the inventory's start-up find these objects; the first test checks that the
		// tagged drop becomes Digger.dropChance.
		Add<ItemDropLoot>("Drop").gameObject.tag = "DiamondMineDrop";
		Add<PlayerStateSave>("Player").gameObject.tag = "Player";
		GameObject go = new GameObject("Settings");
		go.tag = "Settings";
		go.SetActive(false);
		Inventory inv = go.AddComponent<Inventory>();
		// Type.EmptyTypes selects the generic AddComponent<T>() rather than the overload that
		// takes a Type, so MakeGenericMethod can close it over each field's type.
		MethodInfo add = typeof(GameObject).GetMethod("AddComponent", Type.EmptyTypes);
		// Every public instance field of type GameObject gets a new object named after the field,
		// and every Component-typed field gets that component on a new object; other field types
		// are left as they are.
		foreach (FieldInfo f in typeof(Inventory).GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			if (f.FieldType == typeof(GameObject))
				f.SetValue(inv, new GameObject(f.Name));
			else if (typeof(Component).IsAssignableFrom(f.FieldType))
				f.SetValue(inv, add.MakeGenericMethod(f.FieldType).Invoke(new GameObject(f.Name), null));
		}
		// These four buttons count clicks so the key tests can check that each key pressed the
		// matching button.
		foreach (GameObject button in new GameObject[] { inv.radar, inv.UseButton, inv.UseClockButton, inv.UnmountButton })
			button.AddComponent<Clicks>();
		// Five function buttons; the tests expect Screenshot to press index 0, Settings index 1
		// and Quests index 3.
		inv.functionButtons = new GameObject[5];
		for (int i = 0; i < 5; i++)
			inv.functionButtons[i] = Add<Clicks>("Function").gameObject;
		// Three tabs so the pad keys can wrap: Prev from the first tab clicks the third, and Next
		// from there clicks the first again.
		inv.invTabs = new GameObject[] { Add<Clicks>("Tab0").gameObject, Add<Clicks>("Tab1").gameObject, Add<Clicks>("Tab2").gameObject };
		inv.touchLook = new TouchLook[] { Add<TouchLook>("Look") };
		// Configured before activation so the quick storage starts with ten slots.
		inv.quickSlotStorage.storageName = "Quick";
		inv.quickSlotStorage.size = 10;
		InvEquipment equipment = Add<InvEquipment>("Equipment");
		inv.quickSlots = new List<GameObject>();
		for (int i = 0; i < 10; i++)
		{
			UIQuickStorageSlot slot = Slot<UIQuickStorageSlot>(inv.quickSlotBar.transform);
			// Places the slots one unit apart at x = -52 through -43, so only the first few fall
			// inside the modifier's box collider.
			slot.transform.position = new Vector3(-52 + i, 0, 0);
			slot.gameObject.AddComponent<UIEquip>().equipment = equipment;
			slot.gameObject.AddComponent<UIAutoButtonKey>();
			inv.quickSlots.Add(slot.gameObject);
		}
		// Binds the quick bar's view to the same storage that tests read through At.
		inv.quickSlotBar.AddComponent<UIItemStorage>().storage = inv.quickSlotStorage;
		// The modifier is 5 units wide; the slots that overlap it decide how many quick slots the
		// inventory keeps.
		inv.quickSlotModifier.AddComponent<BoxCollider>().size = new Vector3(5, 1, 1);
		go.AddComponent<StatsCollector>().pointsLabel = Add<UILabel>("Points");
		go.SetActive(true);
		// Three frames let the start-up run before GameMode; one more frame applies it, and the
		// log is cleared so tests see only their own analytics and message lines.
		Engine.RunFrames(3);
		inv.GameMode();
		Engine.RunFrame();
		Engine.Log.Clear();
		return inv;
	}

	/// <summary>
	/// A key only takes effect after a frame, so every test key press is a release followed by one
	/// frame.
	/// </summary>
	static void Release(string button)
	{
		Engine.ReleaseButton(button);
		Engine.RunFrame();
	}

	/// <summary>
	/// Checks the start-up: instance and drop registration, the jump button shown with the
	/// inventory hidden, 8 of the 10 quick slots kept with storage slot 8 locked, OnJump reaching
	/// the motor's private inputJump flag, and a deactivated drop removing its handler from the
	/// private static OnInit event.
	/// </summary>
	[Fact]
	public void StartUpFitsTheQuickSlotsAndHidesTheInventory()
	{
		Inventory inv = Build();
		Assert.Same(inv, Inventory.Instance);
		Assert.Same(GameObject.FindWithTag("DiamondMineDrop").GetComponent<ItemDropLoot>(), Digger.dropChance);
		Assert.True(inv.JumpButton.activeSelf && !inv.inventoryGameObject.activeSelf);
		// Five slots of width 1 inside the 5 wide modifier at x = -37.5 * 4/3: floor(10 - 1.4) = 8.
		Assert.Equal(8, inv.quickSlots.Count);
		Assert.True(!At(inv.quickSlotStorage, 7).Locked && At(inv.quickSlotStorage, 8).Locked && UICustomCursor.current.Locked);
		inv.SendMessage("OnJump", true);
		Assert.True((bool)typeof(CharacterMotor).GetField("inputJump", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(inv.motor));
		// A disabled drop no longer waits for the A/B service's init.
		Digger.dropChance.gameObject.SetActive(false);
		Delegate init = (Delegate)typeof(ABTestingManager).GetField("OnInit", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		// Passes when the event has no handlers at all or when none of them targets the drop
		// object.
		Assert.True(init == null || Array.TrueForAll(init.GetInvocationList(), d => d.Target != Digger.dropChance));
	}

	/// <summary>
	/// Opening the stats panel hides the HUD, GUI camera and motor, unlocks the cursor and logs an
	/// analytics event; GameMode reverses every one of these.
	/// </summary>
	[Fact]
	public void PanelsOpenOverTheGameAndGameModeClosesThem()
	{
		Inventory inv = Build();
		inv.SendMessage("ShowStatsPanel");
		Assert.True(inv.statsGameObject.activeSelf && inv.isWindowOpen());
		Assert.False(inv.hud.activeSelf || inv.guiCamera.enabled || inv.motor.enabled || UICustomCursor.current.Locked);
		Assert.Contains("Analytics event: Show Stats", Engine.Log);
		// The points label shows "0" because no points have been collected since Engine.Reset.
		Assert.Equal("0", inv.GetComponent<StatsCollector>().pointsLabel.text);
		inv.GameMode();
		Assert.False(inv.statsGameObject.activeSelf || inv.isWindowOpen() || UICustomCursor.current.Visible);
		Assert.True(inv.hud.activeSelf && inv.motor.enabled && inv.guiCamera.enabled && UICustomCursor.current.Locked);
	}

	/// <summary>
	/// Anvil and cauldron messages carry the clicked block's location, which the station classes
	/// store in static fields; GameMode restores the item store the player had open, even after a
	/// KillGUI.
	/// </summary>
	[Fact]
	public void StationsShowTheirPanelAndGameModeHidesTheAnvil()
	{
		Inventory inv = Build();
		// The player's item store, left open, comes back after the anvil.
		inv.invItemStore.SetActive(true);
		inv.GameMode();
		inv.SendMessage("ShowAnvil", new BlockHit { location = new Vector3i(1, 2, 3) });
		Assert.Equal(new Vector3i(1, 2, 3), RepairSlot.location);
		Assert.Equal(new Vector3i(1, 2, 3), Notify.location);
		Assert.True(inv.invAnvil.activeSelf && inv.inventoryGameObject.activeSelf && inv.invCrafting.activeSelf);
		Assert.False(inv.invItemStore.activeSelf || inv.invPlayerSlots.activeSelf);
		inv.GameMode();
		Assert.True(inv.invItemStore.activeSelf && !inv.invAnvil.activeSelf);
		inv.SendMessage("ShowCauldron", new BlockHit { location = new Vector3i(4, 5, 6) });
		Assert.Equal(new Vector3i(4, 5, 6), CraftingOutputSlotSpeedUp.location);
		Assert.True(inv.invCauldron.activeSelf);
		Assert.Contains("Analytics event: Show Cauldron", Engine.Log);
		Assert.DoesNotContain("Analytics event: Show Furnace", Engine.Log);
		inv.KillGUI();
		Assert.False(inv.invCauldron.activeSelf || inv.invAnvil.activeSelf);
		// A default BlockHit opens the anvil at the default location; KillGUI then GameMode must
		// still bring the item store back.
		inv.SendMessage("ShowAnvil", new BlockHit());
		inv.KillGUI();
		inv.GameMode();
		Assert.True(inv.invItemStore.activeSelf);
	}

	// Opens a block of one kind at (7,8,9), then one at (1,1,1), then the first again: it alone keeps its item.
	static void KeepsItsOwn(Inventory inv, BlockStorage storage, Action<Vector3i> open)
	{
		// The item needs a database entry so CreateItem can build 3 Dirt.
		Database(Item("Dirt"));
		open(new Vector3i(7, 8, 9));
		// Three Dirt go only into the first block's view of the storage.
		At(storage, 0).item = InvDatabase.CreateItem("Dirt", 0, 3);
		inv.GameMode();
		open(new Vector3i(1, 1, 1));
		// The second block sees its own contents, and since the test never filled it, its first
		// slot is empty.
		Assert.Null(At(storage, 0).item);
		inv.GameMode();
		open(new Vector3i(7, 8, 9));
		// Back at the first block, its 3 Dirt are shown again, so contents are kept per block
		// location.
		Assert.Equal(3, At(storage, 0).item.count);
	}

	/// <summary>
	/// UseBlock sends the message named in its action for a matching block type to the inventory;
	/// both the craft table and the colouring block must keep separate items for each location.
	/// </summary>
	[Fact]
	public void EachCraftTableAndColouringBlockKeepsItsOwnItems()
	{
		Inventory inv = Build();
		BlockStorage craft = Storage<BlockStorage>("Craft", 9), coloring = Storage<BlockStorage>("Coloring", 2);
		inv.craftTableStorage = craft.gameObject;
		inv.coloringStorage = coloring.gameObject;
		UseBlock use = Add<UseBlock>("Use");
		// Any Stone block sends ShowCraft to the inventory's object; the second half changes only
		// the message.
		use.blockAction = new[] { new UseBlock.BlockAction { name = "Stone", target = inv.gameObject, message = "ShowCraft" } };
		KeepsItsOwn(inv, craft, p => use.Use(new BlockHit(new Block(BlockTypes.Stone), p)));
		Assert.True(inv.invCraftTable.activeSelf && inv.invPlayerTabs.activeSelf);
		use.blockAction[0].message = "ShowColoringBlock";
		KeepsItsOwn(inv, coloring, p => use.Use(new BlockHit(new Block(BlockTypes.Stone), p)));
		Assert.True(inv.invColoringBlock.activeSelf && inv.coloringIndexIcon.activeSelf);
		// Opening the colouring block hides the craft table and leaves the motor disabled while
		// the window is open.
		Assert.False(inv.invCraftTable.activeSelf || inv.motor.enabled);
	}

	/// <summary>
	/// Two chests share one storage component, yet each one's click must show only its own items;
	/// closing through GameMode must log no CloseChest line.
	/// </summary>
	[Fact]
	public void AChestOpensWithItsOwnItems()
	{
		Inventory inv = Build();
		Chest chest = Add<Chest>("Chest"), other = Add<Chest>("Other");
		// Both chests point at one storage of 4 slots, so any separation comes from the chest's
		// position, not from separate storages.
		chest.storage = other.storage = Storage<BlockStorage>("Chests", 4);
		chest.transform.position = new Vector3(7.5f, 8, 9);
		other.transform.position = Vector3.one;
		// The chest at x = 7.5 serves location (7,8,9), picked by p.X == 7; every other location
		// clicks the chest at (1,1,1).
		KeepsItsOwn(inv, chest.storage, p => (p.X == 7 ? chest : other).SendMessage("OnClick"));
		Assert.True(inv.invChest.activeSelf && inv.inventoryGameObject.activeSelf && !inv.hud.activeSelf);
		inv.GameMode();
		Assert.Empty(Engine.Log.FindAll(l => l.Contains("CloseChest")));
	}

	/// <summary>
	/// The Inventory key opens the tool view with the open-slot indicator and logs the analytics
	/// event. The pad keys then click tabs with wrap-around, and a second Inventory press returns
	/// to the HUD.
	/// </summary>
	[Fact]
	public void InventoryKeyOpensAndClosesAndPadKeysCycleTabs()
	{
		Inventory inv = Build();
		Release("Inventory");
		Assert.True(inv.inventoryGameObject.activeSelf && inv.invPlayerTool.activeSelf && inv.inventorySlotOpen.activeSelf && !inv.inventorySlotClosed.activeSelf);
		Assert.Contains("Analytics event: Show Inventory", Engine.Log);
		Release("Quick Slot Prev");
		Assert.Equal(1, Clicked(inv.invTabs[2]));
		Release("Quick Slot Next");
		Assert.Equal(1, Clicked(inv.invTabs[0]));
		Release("Inventory");
		Assert.True(inv.hud.activeSelf && !inv.inventoryGameObject.activeSelf);
	}

	/// <summary>
	/// The pad's Next and Prev keys walk the quick slots and equip each one's item as the weapon,
	/// wrapping from the first kept slot to the last.
	/// </summary>
	[Fact]
	public void PadPicksQuickSlotsAsTheWeapon()
	{
		Inventory inv = Build();
		// Sword has durability 10 and Dirt 1, so CreateItem builds one Sword from 10 and three
		// Dirt from 3.
		Database(Item("Sword", 10), Item("Dirt"));
		At(inv.quickSlotStorage, 0).item = InvDatabase.CreateItem("Dirt", 0, 3);
		At(inv.quickSlotStorage, 1).item = InvDatabase.CreateItem("Sword", 0, 10);
		// Every quick slot's UIEquip shares the one equipment built in Build, so slot 0's
		// reference sees all changes.
		InvEquipment equipment = inv.quickSlots[0].GetComponent<UIEquip>().equipment;
		Release("Quick Slot Next");
		Assert.Equal("Dirt", equipment.GetItem(Part.Weapon).name);
		Release("Quick Slot Next");
		Assert.Equal("Sword", equipment.GetItem(Part.Weapon).name);
		Assert.True(inv.quickSlots[1].GetComponent<UIEquip>().IsEquipped());
		// Two Prev presses from slot 1 go to slot 0 and then wrap to slot 7, which is empty, so no
		// weapon is held.
		Release("Quick Slot Prev");
		Release("Quick Slot Prev");
		// From the first slot the pad wraps round to the last of the eight that fit.
		Assert.Null(equipment.GetItem(Part.Weapon));
		Assert.True(inv.quickSlots[7].GetComponent<UIEquip>().IsEquipped());
	}

	/// <summary>
	/// Checks key to button mapping: Quests presses function button 3, Screenshot 0, Use Radar the
	/// radar and Use and Unmount their buttons. Settings presses button 1 but, once the settings
	/// window is open, closes it without a second press.
	/// </summary>
	[Fact]
	public void KeysPressTheHudButtons()
	{
		Inventory inv = Build();
		Release("Quests");
		Release("Screenshot");
		Release("Use Radar");
		Release("Use");
		Release("Unmount");
		foreach (GameObject b in new[] { inv.functionButtons[3], inv.functionButtons[0], inv.radar, inv.UseButton, inv.UnmountButton })
			Assert.Equal(1, Clicked(b));
		Release("Settings");
		Assert.Equal(1, Clicked(inv.functionButtons[1]));
		inv.SendMessage("MainSettings");
		Engine.RunFrame();
		Release("Settings");
		Assert.False(inv.settingsCamera.gameObject.activeSelf);
		Assert.Equal(1, Clicked(inv.functionButtons[1]));
	}

	/// <summary>
	/// With the furnace open, the recipe book must open on the furnace tab, hide the furnace and
	/// log its own analytics event. The book's first child is checked by name after the one locked
	/// recipe is shown.
	/// </summary>
	[Fact]
	public void RecipeBookOpensOnTheOpenStationsTab()
	{
		Inventory inv = Build();
		Database(Item("Iron"));
		RecipeBook book = Add<RecipeBook>("Book");
		book.gameObject.AddComponent<UITable>();
		book.lockedTemplate = new GameObject("Locked");
		book.lockedTemplate.AddComponent<DisplayLockedRecipe>();
		inv.recipeBookManager.book = book;
		GameObject furnace = new GameObject("Furnace Recipes");
		furnace.SetActive(false);
		// The book manager reads station recipes by index; only index 1, the furnace's manager, is
		// filled, and it is set up while inactive so its recipes exist on activation.
		inv.recipeBookManager.managers = new RecipeManager[] { null, furnace.AddComponent<RecipeManager>() };
		// A single locked recipe whose result is one Iron, so the book shows it through the locked
		// template.
		inv.recipeBookManager.managers[1].recipes = new List<Recipe> { new Recipe { locked = true, result = InvDatabase.CreateItem("Iron", 0, 1) } };
		furnace.SetActive(true);
		inv.SendMessage("ShowFurnace", new BlockHit { location = new Vector3i(0, 0, 0) });
		inv.SendMessage("InitRecipeBook");
		Engine.RunFrame();
		Assert.True(inv.recipeBookFurnace.isChecked && inv.recipeBookGo.activeSelf);
		Assert.False(inv.recipeBookStandard.isChecked || inv.recipeBookAnvil.isChecked || inv.invFurnace.activeSelf);
		Assert.Contains("Analytics event: Show Furnace Recipe Book", Engine.Log);
		Assert.Equal("z_recipe", book.transform.GetChild(0).name);
		inv.SendMessage("CloseRecipeBook");
		Assert.False(inv.recipeBookGo.activeSelf);
	}

	/// <summary>
	/// The more-diamond and purchase-diamond calls each toggle their window. The first also hides
	/// the GUI camera and unlocks the cursor while open. A verify request with a zero balance opens
	/// its window with no default key and logs the purchase as unpaid.
	/// </summary>
	[Fact]
	public void DiamondWindowsToggleAndAPurchaseNeedsPayment()
	{
		Inventory inv = Build();
		Database(Item("Diamond"), Item("Sword", 10));
		inv.ShowMoreDiamond();
		Assert.True(inv.moreDiamondWindow.activeSelf && !inv.guiCamera.gameObject.activeSelf && !UICustomCursor.current.Locked);
		inv.ShowMoreDiamond();
		Assert.True(!inv.moreDiamondWindow.activeSelf && inv.guiCamera.gameObject.activeSelf && UICustomCursor.current.Locked);
		inv.ShowPurchaseDiamond();
		Assert.True(inv.purchaseDiamondWindow.activeSelf);
		inv.ShowPurchaseDiamond();
		Assert.False(inv.purchaseDiamondWindow.activeSelf);
		ItemExperiment offer = Add<ItemExperiment>("Offer");
		offer.offer.name = "Sword";
		offer.ask.name = "Diamond";
		inv.ShowVerifyPurchase(offer, "A sword for a diamond");
		Assert.True(inv.verifyPurchaseWindow.gameObject.activeSelf && UIAutoButtonKey.currentDefault == null);
		Assert.Equal(0, DiamondManager.balance);
		Assert.Contains("VERIFY PURCHASE: A sword for a diamond (unpaid)", Engine.Log);
		inv.CloseVerifyPurchase();
		Assert.False(inv.verifyPurchaseWindow.gameObject.activeSelf);
	}

	/// <summary>
	/// The coupon request is answered with an amount of 5. The balance is checked two frames later,
	/// and the message window's OK button closes it.
	/// </summary>
	[Fact]
	public void CouponAwardsTheAmountTheServerAnswers()
	{
		Inventory inv = Build();
		inv.couponCode.text = "12a3456 7";
		// The typed "12a3456 7" shows up in the request path as 123-456-7, with the letter and
		// space gone and digits grouped in threes.
		Engine.AnswerWebRequest("https://www.game-service.example/api/diamond/123-456-7/redeem", "{\"amount\": 5}");
		inv.ShowRedeemCoupon();
		Assert.True(inv.couponMessage.enabled && inv.petNameWindow.activeSelf);
		inv.RedeemCoupon();
		Assert.False(inv.petNameWindow.activeSelf);
		// Two frames give the answered web request time to complete and update the balance.
		Engine.RunFrames(2);
		Assert.Equal(5, DiamondManager.balance);
		Assert.Equal("Awarded 5 Diamonds!", inv.messageWindow.message);
		Assert.True(inv.messageWindow.gameObject.activeSelf && inv.messageWindow.ok.visible);
		inv.messageWindow.SendMessage("OnOk");
		Assert.False(inv.messageWindow.gameObject.activeSelf);
	}

	[Fact]
	public void CouponFailsWithoutAPositiveAmount()
	{
		// Covers no answer at all (null registers nothing), a zero amount and a body that is not
		// JSON; each must leave the balance at 0 and offer a cancel that opens the diamond
		// purchase window.
		foreach (string answer in new string[] { null, "{\"amount\":0}", "not json" })
		{
			// Build resets the engine each time round, so the three cases do not share balance,
			// windows or registered answers.
			Inventory inv = Build();
			inv.couponCode.text = "111";
			if (answer != null)
				Engine.AnswerWebRequest("https://www.game-service.example/api/diamond/111/redeem", answer);
			inv.RedeemCoupon();
			Engine.RunFrames(2);
			Assert.Equal(0, DiamondManager.balance);
			Assert.True(inv.messageWindow.gameObject.activeSelf);
			Assert.Equal("ShowPurchaseDiamond", inv.messageWindow.cancel.function);
			inv.messageWindow.SendMessage("OnCancel");
			Assert.True(inv.purchaseDiamondWindow.activeSelf);
		}
	}

	/// <summary>
	/// One name window serves pets and beds: the pet panel shows the current pet's label and pet
	/// message, and saving a name closes it. The bed panel reuses the window with the bed label and
	/// message.
	/// </summary>
	[Fact]
	public void NameWindowsAskForThePetAndTheBed()
	{
		Inventory inv = Build();
		PetNames names = Add<PetNames>("Names");
		names.mobManager = new GameObject("Mobs");
		names.petInputLabel = Add<UILabel>("Input");
		// One frame lets the PetNames start-up run before static current is set.
		Engine.RunFrame();
		PetNames.current = PetNames.Type.Cat;
		inv.ShowPetNamePanel();
		Assert.Equal("Please enter pet name", inv.petNameTitle.text);
		Assert.Equal("Cat_Pet", inv.petNameWindowLabel.text);
		Assert.True(inv.petNameMessage.enabled);
		Assert.False(inv.bedNameMessage.enabled || inv.couponMessage.enabled);
		names.petInputLabel.text = "Tom";
		names.OnChangePetName();
		Assert.Equal("Tom", PetNames.GetPetName(PetNames.Type.Cat));
		Assert.False(inv.petNameWindow.activeSelf);
		inv.ShowBedNamePanel();
		Assert.Equal("Bed", inv.petNameWindowLabel.text);
		Assert.True(inv.bedNameMessage.enabled && inv.petNameWindow.activeSelf);
	}

	/// <summary>
	/// Places a bed by ray, names it through the shared name window, and checks the name survives a
	/// save and reload. Then it opens the bed list with the staff and teleports, and does the same
	/// for the world list built from folders on disk.
	/// </summary>
	[Fact]
	public void ANewBedTakesTheTypedNameAndItsListTeleports()
	{
		Inventory inv = Build();
		World();
		Database(Item("Bed"));
		InventoryCollector hand = Add<InventoryCollector>("Hand");
		hand.equipment = hand.gameObject.AddComponent<InvEquipment>();
		// A one-slot storage holding one Bed, equipped as the weapon, is what the placer uses.
		hand.storage = new ItemStorage[] { Storage<InventoryStorage>("Beds", 1) };
		At(hand.storage[0], 0).item = InvDatabase.CreateItem("Bed", 0, 1);
		hand.equipment.Equip(Part.Weapon, At(hand.storage[0], 0));
		GameObject tool = new GameObject("Placer");
		tool.SetActive(false);
		BedPlacer placer = tool.AddComponent<BedPlacer>();
		placer.equipment = hand.equipment;
		placer.collector = hand;
		placer.bedLocator = Add<BedLocator>("Locator");
		placer.bedLocator.inventory = inv;
		placer.bedLocator.bedName = inv.petNameWindowLabel;
		// The bed message's button sends OnChangeBedName to the locator, which reads the name from
		// the window label.
		inv.bedNameMessage.target = placer.bedLocator.gameObject;
		inv.bedNameMessage.functionName = "OnChangeBedName";
		tool.SetActive(true);
		// The ray starts at (3.5, 3.5, 0.5) and points straight down; the bed must land on block
		// (3,1,0), just above the ground that World waited for at (3,0,0).
		tool.SendMessage("Pressed", new Ray(new Vector3(3.5f, 3.5f, 0.5f), new Vector3(0, -1, 0)));
		tool.SendMessage("Releasing");
		Engine.RunFrame();
		Assert.Equal(BlockTypes.Bed, world[3, 1, 0].type);
		Assert.True(inv.petNameWindow.activeSelf && inv.bedNameMessage.enabled);
		// The world keeps its beds in one text, split at ';'.
		inv.petNameWindowLabel.text = "Ho;me";
		inv.bedNameMessage.SendMessage("OnClick");
		Assert.Equal("Home", Assert.Single(world.GetBeds()).name);
		world.Save();
		// A second world over the same persistence object reads the saved beds; stopping it right
		// away leaves GetBeds answering from what was loaded.
		PriorityWorld reloaded = new PriorityWorld(new ChunkGeneratorFlat("flat"), new Vector3i(16, 16, 16), new Vector3i(32, 32, 32), world.persistence);
		reloaded.Stop();
		Assert.Equal("Home", Assert.Single(reloaded.GetBeds()).name);
		Assert.False(inv.petNameWindow.activeSelf);
		// The staff opens the bed list; the entry's button calls back into the list.
		TeleportTool staff = Add<TeleportTool>("Staff");
		staff.inventory = inv;
		staff.mana = Add<CharacterAttributeScaled>("Mana");
		staff.teleportEffect = new GameObject("Effect");
		staff.soundSource = Add<AudioSource>("Sound").gameObject;
		staff.teleportSounds = new AudioClip[1];
		staff.player = new GameObject("Body");
		staff.player.SetActive(false);
		staff.player.AddComponent<PlayerHealth>();
		// The list's template is cloned for each bed, and its button sends OnClickItem back to the
		// list object.
		TeleportList list = inv.bedList.AddComponent<TeleportList>();
		list.bedStaff = staff;
		list.template = Add<UILabel>("Entry");
		UIButtonMessage button = list.template.gameObject.AddComponent<UIButtonMessage>();
		button.target = inv.bedList;
		button.functionName = "OnClickItem";
		staff.UseButton();
		GameObject entry = inv.bedList.transform.GetChild(0).gameObject;
		Assert.Equal("Home", entry.GetComponent<UILabel>().text);
		entry.SendMessage("OnClick");
		Assert.Contains("Teleporting to bed Home", Engine.Log);
		// After the teleport the list closes and the player's health is not hittable.
		Assert.False(inv.bedList.activeSelf || staff.player.GetComponent<PlayerHealth>().hittable);
		// The world list shows the world folders; a click teleports there.
		string folder = Path.Combine(Application.persistentDataPath, "worlds", "Far");
		// The folder exists only while ShowWorldList runs, so the list is built from what was on
		// disk at that moment.
		Directory.CreateDirectory(folder);
		list = inv.worldList.AddComponent<TeleportList>();
		// Reuses the bed entry's label and button as the world template, with the button now
		// targeting the world list.
		list.template = button.GetComponent<UILabel>();
		list.worldStaff = Add<WorldTeleportTool>("World staff");
		list.worldStaff.inventory = inv;
		list.worldStaff.mana = staff.mana;
		button.target = inv.worldList;
		inv.ShowWorldList();
		Directory.Delete(folder);
		// Clicks only the "Far" entry, since other world folders may already exist under the data
		// path.
		foreach (Transform t in inv.worldList.transform)
			if (t.GetComponent<UILabel>().text == "Far")
				t.SendMessage("OnClick");
		Assert.Contains("Teleporting to world Far", Engine.Log);
	}

	/// <summary>
	/// Each Exit press closes one open window without pressing the settings button. Exit on the
	/// more-diamond window gives the GUI camera back. GameMode and KillGUI both close the purchase
	/// window.
	/// </summary>
	[Fact]
	public void ExitGameModeAndKillGUICloseTheWindows()
	{
		Inventory inv = Build();
		// Exit closes the NPC quest, achievements, message and NPC store windows.
		foreach (GameObject window in new[] { inv.questNPCGameObject, inv.achieveGameObject, inv.messageWindow.gameObject, inv.storeNPC })
		{
			window.SetActive(true);
			Release("Exit");
			Assert.False(window.activeSelf);
			// A frame between presses lets each window's closing finish before the next one opens.
			Engine.RunFrame();
		}
		Assert.Equal(0, Clicked(inv.functionButtons[1]));
		// More-Diamond closed by Exit gives the GUI camera back.
		inv.ShowMoreDiamond();
		Release("Exit");
		Assert.True(inv.guiCamera.gameObject.activeSelf);
		inv.ShowPurchaseItem("sku");
		inv.GameMode();
		Assert.False(inv.purchaseItemWindow.activeSelf);
		inv.ShowPurchaseItem("sku");
		inv.KillGUI();
		Assert.False(inv.purchaseItemWindow.activeSelf);
		inv.SendMessage("ByFullApple");
		Assert.Contains("Sending to Apple for buy", Engine.Log);
	}

	/// <summary>
	/// The pet inventory shows the pet's 16-slot storage with the stations hidden. The experiment's
	/// third variant is named after the pet's fourth row, and slot 8 is locked, showing its lock
	/// sprite, refusing items and disabling its collider while slot 0 still accepts.
	/// </summary>
	[Fact]
	public void PetInventoryShowsThePetsStorageWithItsPaidRowsLocked()
	{
		Inventory inv = Build();
		Database(Item("Bone"));
		InventoryStorage rex = Storage<InventoryStorage>("Rex", 16);
		At(rex, 0).item = InvDatabase.CreateItem("Bone", 0, 2);
		UIItemStorage view = inv.invPetStorage.AddComponent<UIItemStorage>();
		inv.invPetStorage.AddComponent<StorageLockedRows>();
		ABTestingStorageExperiment experiment = inv.invPetStorage.AddComponent<ABTestingStorageExperiment>();
		// Three empty variants to be named by the pet inventory when it opens.
		experiment.variant = new NumberExperiment.ExperimentVariant[3];
		for (int i = 0; i < 3; i++)
			experiment.variant[i] = new NumberExperiment.ExperimentVariant();
		List<UIStorageSlot> slots = new List<UIStorageSlot>();
		for (int i = 0; i < 16; i++)
			slots.Add(Slot<UIStorageSlot>(inv.invPetStorage.transform));
		// Cauldron and anvil are open beforehand so the test can check that the pet dialog closes
		// them.
		inv.invCauldron.SetActive(true);
		inv.invAnvil.SetActive(true);
		inv.ShowPetInventoryDialog(rex);
		Engine.RunFrame();
		Assert.True(inv.invPetInventory.activeSelf && inv.inventoryGameObject.activeSelf);
		Assert.False(inv.invCauldron.activeSelf || inv.invAnvil.activeSelf || inv.invColoringBlock.activeSelf);
		Assert.Same(rex, view.storage);
		Assert.Equal("Rex Inventory Row 4", experiment.variant[2].variantName);
		Assert.Equal("Bone", slots[0].observedItem.name);
		Assert.True(slots[0].CanAccept(null) && slots[8].LockedSprite.gameObject.activeSelf);
		Assert.False(slots[8].CanAccept(null) || slots[8].collider.enabled);
	}

	/// <summary>
	/// Rotation settings switch between the right joystick and touch-drag look. Cursor moves become
	/// tilt, shown on the tilt dot, and calibrating makes the current cursor position the zero
	/// point.
	/// </summary>
	[Fact]
	public void LookModeAndTiltFollowTheSettings()
	{
		Inventory inv = Build();
		inv.Rotation("Joy");
		Assert.True(inv.rightJoystick.activeSelf && inv.control.joyRotation);
		Assert.False(inv.touchLook[0].enabled || inv.control.tiltRotation);
		inv.Rotation("Drag");
		Assert.True(inv.touchLook[0].enabled && !inv.rightJoystick.activeSelf);
		UICustomCursor.current.Position = new Vector2(512, 576);
		Engine.RunFrame();
		// Cursor (512, 576) of 1024x768 reads as a tilt of (0.75, 0.5).
		Assert.Equal(new Vector3(-50, 75, 0), inv.tiltDot.transform.localPosition);
		inv.SendMessage("CalibrateTilt");
		Engine.RunFrame();
		Assert.Equal(new Vector3(0, 0, 0), inv.tiltDot.transform.localPosition);
	}

	/// <summary>
	/// Built without Build: the move joystick drives whichever motor the control currently holds.
	/// The rotation joystick turns the view by rate, and a drag on the control turns it at once,
	/// with the pitch capped at straight up.
	/// </summary>
	[Fact]
	public void TouchJoysticksMoveTheMotorAndTheJoystickOrADragTurnsTheView()
	{
		Engine.Reset();
		TouchControl control = Add<TouchControl>("Player");
		control.motor = control.gameObject.AddComponent<CharacterMotor>();
		control.gameObject.AddComponent<TouchLook>();
		control.cameraPivot = Add<InputLook>("Camera").transform;
		control.moveJoystick = Add<UIJoystick>("Move");
		control.rotationJoystick = Add<UIJoystick>("Turn");
		control.joyRotation = true;
		control.moveJoystick.SendMessage("OnPress", true);
		control.moveJoystick.SendMessage("OnDrag", new Vector2(0, 80));
		// One frame of 0.5 seconds.
		Engine.RunFrame(0.5f);
		// A full push forward, at the motor's 10 a second; a motor handed back stops.
		Assert.Equal(new Vector3(0, 0, 5), control.transform.position);
		control.motor = Add<CharacterMotor>("Vehicle");
		// Two more half-second frames move nothing, since the control now holds a different motor.
		Engine.RunFrames(2, 0.5f);
		Assert.Equal(new Vector3(0, 0, 5), control.transform.position);
		control.motor = control.GetComponent<CharacterMotor>();
		control.moveJoystick.SendMessage("OnPress", false);
		control.rotationJoystick.SendMessage("OnDrag", new Vector2(20, 0));
		// A 20 drag is half a push, and one second at 45 degrees a second gives a yaw of 45.
		Engine.RunFrame(1);
		// Half a push right turns the view 45 degrees a second.
		Assert.Equal(45, control.cameraPivot.eulerAngles.y, 3);
		Assert.True(control.joystickRotation.turning && InputLook.turning);
		control.rotationJoystick.SendMessage("OnPress", false);
		// With the joystick released, a direct 10 drag adds 10 degrees at once: 45 + 10 = 55.
		control.SendMessage("OnDrag", new Vector2(10, 0));
		Engine.RunFrame();
		Assert.Equal(55, control.cameraPivot.eulerAngles.y, 3);
		Assert.False(control.joystickRotation.turning);
		// One more frame clears InputLook's static turning flag and leaves the position at 5
		// because the move joystick is released.
		Engine.RunFrame();
		Assert.Equal(new Vector3(0, 0, 5), control.transform.position);
		Assert.False(InputLook.turning);
		// The view turns up no farther than straight up.
		control.SendMessage("OnDrag", new Vector2(0, 200));
		Engine.RunFrame();
		Assert.Equal(1, control.cameraPivot.forward.y, 3);
	}

	/// <summary>
	/// ExitToMenu writes the current character file with its prefs and hides the HUD. After 80
	/// frames of 0.05 seconds, 4 seconds in all, the Menu level is loaded. RateApp records the
	/// store link it opens.
	/// </summary>
	[Fact]
	public void ExitSavesTheCharacterAndLoadsTheMenu()
	{
		Inventory inv = Build();
		CharPrefs.Current().SetInt("Current Level", 7);
		inv.SendMessage("ExitToMenu");
		string[] files = Directory.GetFiles(Path.Combine(Application.persistentDataPath, "characters"), "*.chr");
		Assert.Contains(files, f => File.ReadAllText(f).Contains("\"Current Level\":7"));
		Assert.False(inv.hud.activeSelf);
		Engine.RunFrames(80, 0.05f);
		Assert.Equal("Menu", Application.loadedLevelName);
		inv.SendMessage("RateApp");
		Assert.Contains("market://details?id=YOUR_LITE_APP_ID", Engine.OpenedUrls);
	}

	/// <summary>
	/// An empty cause gives the default death text; the death panel adds a Fade-tagged object and
	/// the Inventory key no longer opens anything.
	/// </summary>
	[Fact]
	public void DeathScreenStopsInput()
	{
		Inventory inv = Build();
		inv.SendMessage("DiePanel", "");
		Assert.Equal("You DIED!!!", inv.nonRewardedDieLabel.text);
		Assert.True(inv.dieGameObject.activeSelf && inv.nonRewardedDiePanel.activeSelf);
		Assert.NotNull(GameObject.FindWithTag("Fade"));
		Release("Inventory");
		Assert.False(inv.inventoryGameObject.activeSelf);
	}

	/// <summary>
	/// Option flags map to the item's bool properties, energy comes from the Energy effect as a
	/// whole number (2.9 reads as 2), and FindEffect gives the first matching effect or null. An
	/// item with no effects list reads energy 0.
	/// </summary>
	[Fact]
	public void ItemTemplateReadsItsOptionsAndEffects()
	{
		InvBaseItem item = Item("Apple");
		item.options = InvBaseItem.Option.Consumable | InvBaseItem.Option.TwoHanded;
		InvEffect energy = new InvEffect { id = Id.Energy, amount = 2.9f };
		InvEffect armor = new InvEffect { id = Id.Armor, modifier = InvEffect.Modifier.Percent };
		item.effects.Add(energy);
		item.effects.Add(armor);
		Assert.True(item.consumable && item.twoHanded);
		Assert.False(item.collectable);
		Assert.Equal(2, item.energy);
		Assert.Same(armor, item.FindEffect(160));
		Assert.Null(item.FindEffect(32));
		Assert.Equal(0, new InvBaseItem().energy);
	}

	/// <summary>
	/// A normal hit lands at once as -5. The poison is checked over 300 frames of 0.05 seconds, 15
	/// seconds in all: five more hits follow, the last -1. Then a bomb goes off in the flat world
	/// below ground.
	/// </summary>
	[Fact]
	public void EffectsDamageTheTargetNowOrOverTime()
	{
		Engine.Reset();
		TestHealth user = Add<TestHealth>("User");
		TestHealth target = Add<TestHealth>("Target");
		InvEffect hit = new InvEffect { id = Id.NormalDamage, amount = 5 };
		hit.Apply(user.gameObject, target.gameObject);
		Assert.Equal(new List<float> { -5 }, target.hits);
		InvEffect poison = new InvEffect { id = Id.PoisonDamage, amount = 5, duration = 5 };
		poison.Apply(user.gameObject, target.gameObject);
		// 15 seconds is longer than the 5 second poison, so every tick has arrived.
		Engine.RunFrames(300, 0.05f);
		Assert.Equal(6, target.hits.Count);
		Assert.Equal(-1, target.hits[5]);
		// A bomb underground: the blast hits what stands within 4, the explosion clears 57 cells.
		World();
		InvBaseItem bomb = Item("Bomb");
		bomb.effects.Add(new InvEffect { id = Id.RadialDamage, amount = 8, duration = 4 });
		bomb.effects.Add(new InvEffect { id = Id.Explode, duration = 2.5f });
		target.transform.position = new Vector3(8, -8, 9.5f);
		target.gameObject.AddComponent<BoxCollider>();
		TestHealth far = Add<TestHealth>("Far");
		// Six units from the blast's z of 8, beyond the 4 radius, so it must take no hit.
		far.transform.position = new Vector3(8, -8, 14);
		far.gameObject.AddComponent<BoxCollider>();
		bomb.ApplyEffects(user.gameObject, target.gameObject, new Vector3(8.5f, -7.5f, 8));
		// The box's nearest point is 1 away of the 4 radius: 75% of -8.
		Assert.Equal(-6, target.hits[6], 3);
		Assert.Empty(far.hits);
		int cleared = 0;
		// Checks a 7×7×7 cube, 343 cells, from (5,-11,5) to (11,-5,11): i % 7 steps x, i / 7 % 7
		// steps y, i / 49 steps z; for example i = 50 is (6,-11,6).
		for (int i = 0; i < 343; i++)
			if (world[5 + i % 7, -11 + i / 7 % 7, 5 + i / 49].type == BlockTypes.None)
				cleared++;
		Assert.Equal(57, cleared);
	}

	/// <summary>
	/// A sand clock slows time to 0.5 while its effect lasts. A second SlowTime applied later keeps
	/// its own full duration, and once both end the time scale goes back to 1 and no timed effect
	/// is left on the player.
	/// </summary>
	[Fact]
	public void SandClockSlowsTimeUntilTheEffectCompletes()
	{
		Engine.Reset();
		InvBaseItem clock = Item("Sand Clock");
		// The slow-time effect the sand clock applies; the database entry lets the clock find it
		// by item name.
		clock.effects.Add(new InvEffect { id = Id.SlowTime, modifier = InvEffect.Modifier.Value, amount = 0.1f, duration = 3 });
		Database(clock);
		TestHealth player = Add<TestHealth>("Player");
		player.gameObject.tag = "Player";
		InventoryCollector collector = Add<InventoryCollector>("Inventory");
		collector.equipment = collector.gameObject.AddComponent<InvEquipment>();
		SandClock sand = Add<SandClock>("Clock");
		sand.collector = collector;
		sand.handToolObj = new GameObject("Hand");
		sand.UseClock();
		Engine.RunFrames(200);
		// Checked to three places.
		Assert.Equal(0.5f, Time.timeScale, 3);
		// A second one late in the first's hold keeps its own full hold.
		clock.effects[0].Apply(player.gameObject, player.gameObject);
		Engine.RunFrames(200);
		Assert.Equal(0.5f, Time.timeScale, 3);
		Engine.RunFrames(500);
		Assert.Equal(1f, Time.timeScale);
		Assert.Null(player.FindTimedEffect(Id.SlowTime, InvEffect.Modifier.Value));
	}

	/// <summary>
	/// With a stack limit of 10 and two slots, 15 Dirt fill slot 0 with 10 and slot 1 with 5. Then
	/// no slot is left for a Hat, and Stone is not in the database. Five Consume calls use up the
	/// equipped 5, and with slot 0 full and slot 1 locked, even one more Dirt can't fit.
	/// </summary>
	[Fact]
	public void CollectorStacksItemsAndTheHeldItemWearsOut()
	{
		Engine.Reset();
		Database(Item("Dirt"), Item("Hat", 50, Part.Hat));
		InventoryCollector collector = Add<InventoryCollector>("Inventory");
		collector.maxStack = 10;
		collector.equipment = collector.gameObject.AddComponent<InvEquipment>();
		InventoryStorage bag = Storage<InventoryStorage>("Bag", 2);
		collector.storage = new ItemStorage[] { bag };
		Assert.True(collector.CanCollect("Dirt", 0, 15));
		collector.Collect("Dirt", 0, 15);
		Assert.Equal(15, collector.Count("Dirt", 0));
		Assert.Equal(10, At(bag, 0).item.count);
		Assert.False(collector.CanCollect("Hat", 0, 50) || collector.CanCollect("Stone", 0, 1));
		collector.equipment.Equip(Part.Weapon, At(bag, 1));
		for (int i = 0; i < 5; i++)
			collector.Consume();
		Assert.Null(At(bag, 1).item);
		Assert.Null(collector.equipment.GetItem(Part.Weapon));
		At(bag, 1).Locked = true;
		Assert.False(collector.CanCollect("Dirt", 0, 1));
		// The storage keeps its slots with the character.
		Assert.Equal(10, At(Storage<InventoryStorage>("Bag", 2), 0).item.count);
	}

	/// <summary>
	/// Equipping places a clone of the item's model under the attachment point for its slot.
	/// Setting the same item again keeps that clone, and a new item replaces it after a frame with
	/// one child at zero offset.
	/// </summary>
	[Fact]
	public void EquippedItemsHangTheirModelOnTheAttachmentPoint()
	{
		Engine.Reset();
		InvBaseItem hat = Item("Hat", 50, Part.Hat);
		hat.attachment = new GameObject("HatModel");
		InvBaseItem cap = Item("Cap", 50, Part.Hat);
		cap.attachment = new GameObject("CapModel");
		InvEquipment equipment = Add<InvEquipment>("Equipment");
		InvAttachmentPoint head = Add<InvAttachmentPoint>("Head");
		head.slot = Part.Hat;
		equipment.attachments = new InvAttachmentPoint[] { head };
		ItemSlot slot = new ItemSlot();
		slot.item = new InvGameItem(hat, 0, 50);
		equipment.Equip(Part.Hat, slot);
		Transform model = head.transform.GetChild(0);
		Assert.Equal("HatModel(Clone)", model.name);
		// Assigning the item already in the slot must not rebuild the model.
		slot.item = slot.item;
		Assert.Same(model, head.transform.GetChild(0));
		slot.item = new InvGameItem(cap, 0, 50);
		Engine.RunFrame();
		Assert.Equal(1, head.transform.childCount);
		Assert.Equal("CapModel(Clone)", head.transform.GetChild(0).name);
		Assert.Equal(Vector3.zero, head.transform.GetChild(0).localPosition);
	}

	/// <summary>
	/// With Sword durability 40, 70 points make an item whose bar shows. A locked slot hides its
	/// icon and collider and refuses the dragged item, then, once unlocked, takes it as 2 stacked
	/// with damage 10, matching 2 × 40 − 70.
	/// </summary>
	[Fact]
	public void StorageSlotShowsTheLockAndRefusesItems()
	{
		Engine.Reset();
		Database(Item("Sword", 40));
		UIStorageSlot a = Slot<UIStorageSlot>(null);
		UIStorageSlot b = Slot<UIStorageSlot>(null);
		a.Bind(new ItemSlot());
		b.Bind(new ItemSlot());
		a.slot.item = InvDatabase.CreateItem("Sword", 0, 70);
		Assert.True(a.durabilityBar.activeSelf);
		b.slot.Locked = true;
		Assert.True(b.LockedSprite.gameObject.activeSelf);
		Assert.False(b.icon.enabled || b.collider.enabled);
		// Clicking a filled slot picks its whole item up into the static dragged item and empties
		// the slot.
		a.SendMessage("OnClick");
		Assert.Equal(70, UIItemSlot.draggedItem.count);
		Assert.Null(a.slot.item);
		b.SendMessage("OnClick");
		Assert.NotNull(UIItemSlot.draggedItem);
		b.slot.Locked = false;
		b.SendMessage("OnClick");
		Assert.Null(UIItemSlot.draggedItem);
		Assert.Equal(2, b.observedItem.stackCount);
		Assert.Equal(10, b.observedItem.damage);
		// Replacing with a zero-count item gives nothing back and leaves the slot empty.
		Assert.Null(a.Replace(InvDatabase.CreateItem("Sword", 0, 0)));
		Assert.Null(a.slot.item);
		// An unbound slot shows empty and neither gives nor takes.
		a.Bind(null);
		Assert.False(a.icon.enabled || a.CanTake(null) || a.CanAccept(null));
	}
}
