/*
 * Tests for achievements, quests, settings sliders and radios, mode and device gates, a held
 * screen button, crafting reminders, cloud character and world lists, sync and logging. The
 * constructor points GAME_DATA_PATH and GAME_CLOUD_PATH at fresh temporary folders and resets
 * Engine. It also clears the global persistence so play is not creative, and makes the master
 * database and cursor that components use. Helpers build scenes by hand: Add makes one component
 * on a new object, Settings fills an Inventory's windows by reflection, Achievements and Quests
 * assemble their managers, and Raise fires an event directly. Dispose fails the test if any log
 * line reported an exception or a message with no receiver.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using Blocksters.Logger;
using Blocksters.Terrain.chunk;
using Boxit;
using UnityEngine;
using Xunit;

public class ProgressTests : IDisposable
{
	/// <summary>
	/// A new Guid per instance, and xUnit makes one instance per test, so no two tests share data
	/// or cloud folders.
	/// </summary>
	readonly string data = Path.Combine(Path.GetTempPath(), "progress-data-" + Guid.NewGuid().ToString("N"));
	readonly string cloud = Path.Combine(Path.GetTempPath(), "progress-cloud-" + Guid.NewGuid().ToString("N"));
	readonly byte spider = (byte) MOBTypes.Spider;

	/// <summary>
	/// The environment variables are set first, before the engine reset and the first components.
	/// </summary>
	public ProgressTests()
	{
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", data);
		Environment.SetEnvironmentVariable("GAME_CLOUD_PATH", cloud);
		Engine.Reset();
		// Null means no saved mode; Creative sets one.
		TerrainLoader.GlobalPersistence = null;
		// Kill sends every kill through MasterDatabase.instance.
		new GameObject("Master").AddComponent<MasterDatabase>();
		new GameObject("Cursor").AddComponent<UICustomCursor>();
	}

	public void Dispose()
	{
		// Any line mentioning an exception or a SendMessage with no receiver fails the test, even
		// when all its asserts passed.
		string bad = string.Join("\n", Engine.Log.Where(l => l.Contains("Exception") || l.Contains("has no receiver")));
		Engine.Reset();
		foreach (string dir in new[] { data, cloud })
			if (Directory.Exists(dir))
				Directory.Delete(dir, true);
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", null);
		Environment.SetEnvironmentVariable("GAME_CLOUD_PATH", null);
		// Asserted last, so folders and variables are cleaned up even when it fails.
		Assert.True(bad.Length == 0, bad);
	}

	static T Add<T>(string name, GameObject parent = null, bool active = true) where T : Component
	{
		GameObject go = new GameObject(name);
		// The active state is set before AddComponent, so a component made inactive does not start
		// until its object is switched on.
		go.SetActive(active);
		if (parent != null)
			go.transform.parent = parent.transform;
		return go.AddComponent<T>();
	}

	static GameObject Prefab(GameObject go)
	{
		// A fresh Guid in the asset name keeps each prefab's registration apart.
		Engine.RegisterAsset("prefabs/" + Guid.NewGuid(), go);
		return go;
	}

	// A radio button as UIRadios and AchievementCategories expect their prefab.
	static GameObject Radio()
	{
		GameObject go = new GameObject("Radio");
		go.AddComponent<UILabel>();
		go.AddComponent<UICheckbox>();
		go.AddComponent<UIRadioEvent>();
		go.AddComponent<UIAutoButtonKey>();
		return Prefab(go);
	}

	static void Raise(object owner, string evt, object arg)
	{
		// owner is either a Type, for a static event, or the object that owns the event.
		Type type = owner as Type ?? owner.GetType();
		// Reads the event's private delegate field by name; if nothing has subscribed it is null,
		// and the DynamicInvoke below throws.
		FieldInfo f = type.GetField(evt, BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance);
		((Delegate) f.GetValue(owner is Type ? null : owner)).DynamicInvoke(arg);
	}

	static void Creative()
	{
		TerrainLoader.GlobalPersistence = new MemoryWorldPersistence("1");
		// With mode saved as creative, the gate and achievement code in the tests below sees
		// creative play.
		TerrainLoader.GlobalPersistence.Save("mode", "creative");
	}

	static void Write(string path, string text)
	{
		// Parent folders are made first, because File.WriteAllText needs them to exist.
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllText(path, text);
	}

	// An inactive Inventory, as the scene holds it, with every window and camera it switches.
	static Inventory Settings()
	{
		// Made inactive as in the scene; nothing here activates it.
		Inventory inv = Add<Inventory>("Settings", null, false);
		foreach (FieldInfo f in typeof(Inventory).GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			// Each public GameObject field gets a new object named after the field. Component
			// fields get a component on a new object, added through the generic AddComponent by
			// reflection; abstract types and Transform are skipped, since neither can be added
			// this way.
			if (f.FieldType == typeof(GameObject))
				f.SetValue(inv, new GameObject(f.Name));
			else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract && f.FieldType != typeof(Transform))
				f.SetValue(inv, typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(f.FieldType).Invoke(new GameObject(f.Name), null));
		}
		// Both quest windows start closed, so each test opens them when it needs to.
		inv.questGameObject.SetActive(false);
		inv.questNPCGameObject.SetActive(false);
		return inv;
	}

	/// <summary>
	/// One achievement, T1: kill 3 spiders, then a notice and four rewards: 4 Stone, 5 Diamond, the
	/// Torch recipe and 7 experience.
	/// </summary>
	const string KillXml = "<achievements><achievement title='T1'><kill enemy='Spider' count='3'/><notify>Well done</notify>"
		+ "<reward item='Stone' count='4'/><reward item='Diamond' count='5'/><reward recipe='Torch'/><reward exp='7'/></achievement></achievements>";

	InventoryCollector collector;
	Recipe torch;

	AchievementManager Achievements(params string[] xmls)
	{
		InvDatabase db = Add<InvDatabase>("Items");
		string[] names = { "Stone", "Diamond", "Hand", "Sword", "Pick" };
		// Items get id16 values 1 to 5 in list order, so Pick is 5; only Stone has durability 2.
		for (int i = 0; i < names.Length; i++)
			db.items.Add(new InvBaseItem { name = names[i], id16 = i + 1, durability = i == 0 ? 2 : 1 });
		InventoryStorage bag = Add<InventoryStorage>("Bag");
		bag.storageName = "bag";
		// Two slots, so filling both leaves no room for rewards.
		bag.size = 2;
		collector = Add<InventoryCollector>("Inventory");
		collector.tag = "Inventory";
		collector.storage = new ItemStorage[] { bag };
		collector.equipment = collector.gameObject.AddComponent<InvEquipment>();
		RecipeManager recipes = Add<RecipeManager>("Recipes");
		// The Torch recipe starts locked; a claimed reward unlocks it.
		recipes.recipes = new List<Recipe> { (torch = new Recipe { name = "Torch", locked = true }) };

		AchievementManager m = Add<AchievementManager>("Achievements");
		// One category per XML, numbered by position; the first is General, as the loader test
		// shows.
		m.achievementsList = xmls.Select((x, i) => new AchievementManager.AchieveData { category = (Achievement.Category) i, achievements = new TextAsset(x) }).ToList();
		m.recipesList = new List<AchievementManager.RecipeData> { new AchievementManager.RecipeData { category = RecipeManager.Category.Table, manager = recipes } };
		m.attention = Add<Attention>("Badge");
		m.attention.enabled = false;
		// countLabel is private, so it is set by reflection, on the badge's own object.
		typeof(AchievementManager).GetField("countLabel", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(m, m.attention.gameObject.AddComponent<UILabel>());
		m.equipment = collector.equipment;
		// The player's Experience stays inactive until Gain gives it stats.
		m.playerExp = Add<Experience>("Player", null, false);
		m.collector = collector;
		// One frame lets the manager read its XML.
		Engine.RunFrame();
		return m;
	}

	static void Gain(AchievementManager m)
	{
		// Stats go in before activation, so Experience starts with them.
		m.playerExp.stats = Add<StatsCollector>("Stats");
		m.playerExp.gameObject.SetActive(true);
	}

	List<Achievement> Loaded(Achievement.Category category)
	{
		// The loaded achievements sit in a private static dictionary keyed by category.
		FieldInfo f = typeof(AchievementManager).GetField("achievements", BindingFlags.NonPublic | BindingFlags.Static);
		return ((Dictionary<Achievement.Category, List<Achievement>>) f.GetValue(null))[category];
	}

	void Kill(byte mob, int times = 1)
	{
		for (int i = 0; i < times; i++)
			MasterDatabase.instance.OnKilled(mob);
	}

	[Fact]
	public void AchievementManagerLoadsTheXmlAndNoneInCreative()
	{
		AchievementManager m = Achievements(KillXml);

		Assert.Same(m, AchievementManager.instance);
		Assert.Equal(new[] { Achievement.Category.General }, m.Categories().ToArray());
		Assert.Equal("T1", Loaded(Achievement.Category.General).Single().GetTitle());
		Assert.Equal("Kill 3 Spider.", Loaded(Achievement.Category.General).Single().GetDesc());
		// The manager clears both source lists once it has read them.
		Assert.Null(m.achievementsList);
		Assert.Null(m.recipesList);

		// In creative a second manager removes itself, and the first stays the instance.
		Creative();
		AchievementManager other = Add<AchievementManager>("Creative");
		Engine.RunFrame();
		Assert.True(other == null);
		Assert.Same(m, AchievementManager.instance);
	}

	[Fact]
	public void KillsAreCountedPerCharacterAndCompleteOnce()
	{
		AchievementManager m = Achievements(KillXml);

		// A kill of a different mob type, spider + 1, is not counted.
		Kill((byte) (spider + 1));
		Kill(spider, 2);
		// Progress is saved per character under "Achieve: <title> kill <mob id>".
		Assert.Equal(2, CharPrefs.Current().GetInt("Achieve: T1 kill " + spider, 0));
		Assert.Equal(0, m.complete);
		Kill(spider, 2);

		// Four spider kills store 3 because the count stops at the goal; the achievement completes
		// once, with one notice and the badge showing 1.
		Assert.Equal(3, CharPrefs.Current().GetInt("Achieve: T1 kill " + spider, 0));
		Assert.Equal(1, m.complete);
		Assert.True(m.attention.enabled);
		Assert.Equal("1", m.attention.GetComponent<UILabel>().text);
		Assert.Single(Engine.Log, "NOTIFY: Well done");
	}

	[Fact]
	public void WeaponToolAndLevelConditionsCompleteOnlyWhenMet()
	{
		// K needs two kills of any enemy with a Sword equipped, B needs one block broken with the
		// Pick, L needs player level 5, and P is a player condition with no type.
		AchievementManager m = Achievements("<achievements><achievement title='K'><kill enemy='Any' item='Sword' count='2'/></achievement>"
			+ "<achievement title='B'><breakblock tool='Pick' count='1'/></achievement><achievement title='L'><player level='5'/></achievement>"
			+ "<achievement title='P'><player/></achievement></achievements>");
		ItemSlot weapon = new ItemSlot();
		collector.equipment.Equip(InvBaseItem.Slot.Weapon, weapon);

		// With nothing in the weapon slot, neither the kill nor the break counts.
		Kill(spider);
		Raise(typeof(Digger), "OnDestroyBlock", (byte) 1);
		// For enemy Any the key carries 255; the break key carries 5, the Pick's id16.
		Assert.Equal(0, CharPrefs.Current().GetInt("Achieve: K kill 255", 0));
		Assert.Equal(0, CharPrefs.Current().GetInt("Achieve: B break 5", 0));

		weapon.item = InvDatabase.CreateItem("Sword", 0, 1);
		Kill(spider, 2);
		weapon.item = InvDatabase.CreateItem("Pick", 0, 1);
		Raise(typeof(Digger), "OnDestroyBlock", (byte) 1);

		Assert.Equal(2, CharPrefs.Current().GetInt("Achieve: K kill 255", 0));
		Assert.Equal(1, CharPrefs.Current().GetInt("Achieve: B break 5", 0));
		Assert.Equal(2, m.complete);

		// A level-up to 3 leaves L open; with curLvl 4, the level-up of 4 completes it.
		Raise(m.playerExp, "OnLevelUp", 3);
		Assert.Equal(2, m.complete);
		m.playerExp.curLvl = 4;
		Raise(m.playerExp, "OnLevelUp", 4);
		Assert.Equal(3, m.complete);
		// P, which has no type, is logged as invalid.
		Assert.Contains("ACHIEVE PLAYER: Invalid player type", Engine.Log);
	}

	[Fact]
	public void RewardsArePaidOnceAndOnlyWhenCompleteWithRoom()
	{
		AchievementManager m = Achievements(KillXml);
		Gain(m);
		Achievement achieve = Loaded(Achievement.Category.General).Single();

		// Nothing is paid before the three kills.
		Assert.False(achieve.ActivateRewards());
		Kill(spider, 3);
		// Both bag slots are filled, so with no room the claim fails, logs Collect_Failed and pays
		// nothing, not even the diamonds, which go to a balance rather than the bag.
		foreach (ItemSlot slot in collector.storage[0])
			slot.item = InvDatabase.CreateItem("Pick", 0, 1);
		Assert.False(achieve.ActivateRewards());
		Assert.Contains("NOTIFY: Collect_Failed", Engine.Log);
		Assert.Equal(0, DiamondManager.balance);

		collector.storage[0].First().item = null;
		// With one slot free the claim pays once; a second claim returns false.
		Assert.True(achieve.ActivateRewards());
		Assert.False(achieve.ActivateRewards());

		// Diamonds go to DiamondManager.balance and experience to the player, and the claim is
		// saved per character.
		Assert.Equal(8, collector.Count("Stone", 0));
		Assert.Equal(5, DiamondManager.balance);
		Assert.Equal(7, m.playerExp.curExp);
		Assert.False(torch.locked);
		Assert.Equal(1, CharPrefs.Current().GetInt("Achieve: T1 claimed", 0));
	}

	[Fact]
	public void ThePanelListsACategoryAndClaimsItsReward()
	{
		// Two categories: Other under the first, T1 under the second.
		AchievementManager m = Achievements("<achievements><achievement title='Other'><kill enemy='Spider' count='9'/></achievement></achievements>", KillXml);
		Gain(m);
		m.categoryPrefab = Radio();
		AchievementDisplay row = Add<AchievementDisplay>("Row");
		GameObject r = row.gameObject;
		row.title = Add<UILabel>("Title", r);
		row.desc = Add<UILabel>("Desc", r);
		row.rewardLabel = Add<UILabel>("RewardLabel", r);
		row.count = Add<UILabel>("Count", r);
		row.bar = Add<UIFilledSprite>("Bar", r);
		row.rewardTable = Add<UITable>("Rewards", r);
		// The row, reward, recipe and exp prefabs are registered so the manager can create them.
		m.achievePrefab = Prefab(r);
		QuestItemDisplay reward = Add<QuestItemDisplay>("Reward");
		reward.icon = reward.gameObject.AddComponent<UISprite>();
		reward.countLabel = reward.gameObject.AddComponent<UILabel>();
		m.rewardItemPrefab = Prefab(reward.gameObject);
		m.rewardRecipePrefab = Prefab(new GameObject("RecipeReward"));
		m.rewardExpPrefab = Prefab(Add<UILabel>("ExpReward").gameObject);
		m.contents = Add<UITable>("Contents");
		m.settings = Settings();

		// The panel is made inactive, wired, then activated.
		AchievementCategories categories = Add<AchievementCategories>("Panel", null, false);
		GameObject panel = categories.gameObject;
		categories.manager = m;
		categories.dragPanel = Add<UIDraggablePanel>("Drag");
		categories.dragPanel.verticalScrollBar = Add<UIScrollBar>("Scroll");
		panel.SetActive(true);
		Engine.RunFrames(2);

		// One radio per category, the second 30 below the first; the first category is shown at
		// start.
		Assert.Equal(2, panel.transform.childCount);
		Assert.Equal(-30f, panel.transform.GetChild(1).localPosition.y);
		Assert.Equal("Other", m.contents.transform.GetChild(0).GetComponent<AchievementDisplay>().title.text);

		// Clicking the second category replaces the rows with T1's.
		panel.transform.GetChild(1).SendMessage("OnClick");
		Engine.RunFrames(2);
		AchievementDisplay shown = m.contents.GetComponentInChildren<AchievementDisplay>();
		Assert.Equal(1, m.contents.transform.childCount);
		Assert.Equal("Kill 3 Spider.", shown.desc.text);
		Assert.Equal("You will receive:", shown.rewardLabel.text);
		// Four reward entries in XML order; the fourth shows the experience, 7.
		Assert.Equal(4, shown.rewardTable.transform.childCount);
		Assert.Equal("7", shown.rewardTable.transform.GetChild(3).GetComponent<UILabel>().text);
		// Progress reads kills so far over the goal.
		Assert.Equal("0/3", shown.count.text);

		Kill(spider, 3);
		// After three kills, the claim turns the label to Complete and hides the rewards.
		shown.SendMessage("ClaimReward");
		Assert.Equal("Complete", shown.rewardLabel.text);
		Assert.False(shown.rewardTable.gameObject.activeSelf);

		// Opening the panel clears the badge and shows the achievements window.
		m.ShowPanel();
		Assert.False(m.attention.enabled);
		Assert.True(m.settings.achieveGameObject.activeSelf);
	}

	/// <summary>
	/// Step s1 offers Yes, which goes to s2; s2 waits for two spider kills with reset set; s3 ends
	/// the quest.
	/// </summary>
	const string QuestXmlText = "<quest title='Q'><step id='s1'><text>Hello</text><option text='Yes' to='s2'/></step>"
		+ "<step id='s2'><text>Go</text><option><kill enemy='Spider' count='2' reset='true'/></option></step>"
		+ "<step id='s3'><text>Done</text></step></quest>";

	QuestManager Quests()
	{
		QuestManager q = Add<QuestManager>("Quests");
		q.settings = Settings();
		// A CharacterMotor on the player, for the movement test.
		q.settings.motor = Add<CharacterMotor>("Player");
		q.quests = new[] { new TextAsset(QuestXmlText) };
		q.text = Add<UILabel>("Text");
		QuestOptionMessage button = Add<QuestOptionMessage>("Option");
		button.label = button.gameObject.AddComponent<UILabel>();
		button.gameObject.AddComponent<UIButtonMessage>();
		// A single option button, reused for each step.
		q.options = new[] { button.gameObject };
		Engine.RunFrame();
		return q;
	}

	[Fact]
	public void AQuestOptionButtonAdvancesTheQuest()
	{
		QuestManager q = Quests();
		q.settings.questGameObject.SetActive(true);
		// One frame with the quest window open shows the first step.
		Engine.RunFrame();

		GameObject button = q.options[0];
		Assert.Equal("Hello", q.text.text);
		Assert.Equal("Yes", button.GetComponent<QuestOptionMessage>().label.text);

		button.SendMessage("OnClick");
		Assert.Equal("Go", q.text.text);
		// s2's option is a kill condition, so the button is hidden and the step waits for kills.
		Assert.False(button.activeSelf);
	}

	[Fact]
	public void AKillStepCountsKillsAndMovesOnWhileTheWindowIsClosed()
	{
		QuestManager q = Quests();
		q.settings.questGameObject.SetActive(true);
		Engine.RunFrame();
		q.options[0].SendMessage("OnClick");
		// The window is closed before the kills, and the step still counts them.
		q.settings.questGameObject.SetActive(false);
		Engine.RunFrame();

		Kill(spider, 3);
		// Three kills store 2, the goal; only two notices appear, red while short and green once
		// met.
		Assert.Equal(2, CharPrefs.Current().GetInt("Quest: Q s2 kill " + spider, 0));
		Assert.Equal(new[] { "NOTIFY: Kill Spider: [FF0000]1/2[-]", "NOTIFY: Kill Spider: [00FF00]2/2[-]" },
			Engine.Log.Where(l => l.StartsWith("NOTIFY: Kill")).ToArray());
		// The next frame resets the counter, as reset='true' asks, and the quest moves on to s3,
		// shown once the window opens.
		Engine.RunFrame();
		Assert.Equal(0, CharPrefs.Current().GetInt("Quest: Q s2 kill " + spider, 0));

		q.settings.questGameObject.SetActive(true);
		Engine.RunFrame();
		Assert.Equal("Done", q.text.text);
	}

	[Fact]
	public void DisableMovementHoldsThePlayerUntilTheQuestWindowOpens()
	{
		QuestManager q = Quests();
		UICustomCursor.current.Locked = true;
		// With the cursor locked, DisableMovement switches the player's motor off and unlocks the
		// cursor.
		new QuestDisableMovement().Activate();
		Engine.RunFrames(3);

		Assert.False(q.settings.motor.enabled);
		Assert.False(UICustomCursor.current.Locked);
		// Re-enabling the motor by hand does not last; the next frame turns it off again.
		q.settings.motor.enabled = true;
		Engine.RunFrame();
		Assert.False(q.settings.motor.enabled);

		// Once the NPC quest window is open the hold ends and the motor stays on.
		q.settings.questNPCGameObject.SetActive(true);
		Engine.RunFrame();
		q.settings.motor.enabled = true;
		Engine.RunFrames(2);
		Assert.True(q.settings.motor.enabled);
	}

	// A saved slider as a settings page holds it; its fields are named alike in both kinds.
	static P Preference<P>(string key, string function, GameSettings receiver) where P : MonoBehaviour
	{
		P pref = Add<P>(key);
		// FloatPreference and IntPreference share these public field names, so one table sets
		// either; the value is filled into the label format "key {0}".
		foreach (KeyValuePair<string, object> v in new Dictionary<string, object> { { "slider", pref.gameObject.AddComponent<UISlider>() },
			{ "label", pref.gameObject.AddComponent<UILabel>() }, { "sliderlabel", key + " {0}" }, { "Key", key },
			{ "eventReceiver", receiver.gameObject }, { "functionName", function } })
			typeof(P).GetField(v.Key).SetValue(pref, v.Value);
		return pref;
	}

	[Fact]
	public void AFloatSliderIsSavedAndSentToTheSettings()
	{
		FloatPreference pref = Preference<FloatPreference>("Fog", "SetFog", Add<GameSettings>("Game"));
		pref.max = 0.1f;
		// A default of 0.02 out of a maximum of 0.1 puts the slider at 0.2.
		pref.DefaultValue = 0.02f;
		Engine.RunFrames(4, 0.5f);
		Assert.Equal(0.02f, RenderSettings.fogDensity, 4);
		Assert.Equal(0.2f, pref.slider.sliderValue, 4);

		// Slider 0.5 gives 0.5 * 0.1 = 0.05, which is saved under Fog, applied as fog density with
		// fog on, and shown in the label.
		pref.slider.sliderValue = 0.5f;
		Assert.Equal(0.05f, PlayerPrefs.GetFloat("Fog", 0), 4);
		Assert.Equal(0.05f, RenderSettings.fogDensity, 4);
		Assert.True(RenderSettings.fog);
		Assert.Equal("Fog 0.05", pref.label.text);
	}

	[Fact]
	public void AnIntSliderTakesThePlatformRangeWithOneStopPerStep()
	{
		GameSettings settings = Add<GameSettings>("Game");
		settings.FOV_Camera = new[] { Add<Camera>("Camera") };
		IntPreference pref = Preference<IntPreference>("FOV", "CameraFOV", settings);
		pref.min = 60;
		pref.step = 10;
		// The Windows player entry gives default 70 and maximum 90; the test expects it to apply
		// here.
		pref.defaults = new[] { new IntPreference.PlatformDefault { platform = RuntimePlatform.WindowsPlayer, defaultValue = 70, maxValue = 90 } };
		Engine.RunFrames(4, 0.5f);
		// From 60 to 90 in steps of 10 there are 3 steps, so 4 slider stops.
		Assert.Equal(4, pref.slider.numberOfSteps);
		Assert.Equal(70f, settings.FOV_Camera[0].fieldOfView);
		Assert.Equal("FOV 70", pref.label.text);

		// 0.7 of 3 steps is 2.1, which lands on stop 2: 60 + 2 * 10 = 80.
		pref.slider.sliderValue = 0.7f;
		Assert.Equal(80, PlayerPrefs.GetInt("FOV", 0));
		Assert.Equal(80f, settings.FOV_Camera[0].fieldOfView);
	}

	[Fact]
	public void RadioButtonsAreLaidOutAndSendTheChosenValue()
	{
		GameSettings settings = Add<GameSettings>("Game");
		settings.touchControl = Add<TouchControl>("Touch");
		settings.moveJoy = new GameObject("Joy");
		settings.moveCross = new GameObject("Cross");
		UIRadios radios = Add<UIRadios>("Radios");
		radios.prefab = Radio();
		foreach (string v in new[] { "Joy", "Cross" })
		{
			UIRadios.Option o = new UIRadios.Option();
			o.name = o.value = v;
			radios.options.Add(o);
		}
		radios.value = "Joy";
		// Two columns put the second option 30 to the right of the first.
		radios.colums = 2;
		radios.eventReceiver = settings.gameObject;
		radios.functionName = "MoveControls";
		Engine.RunFrames(2);

		Transform joy = radios.transform.GetChild(0), cross = radios.transform.GetChild(1);
		Assert.Equal(new Vector3(30, 0, 0), cross.localPosition);
		Assert.True(joy.GetComponent<UICheckbox>().isChecked);
		// Each radio's UIAutoButtonKey points right to the next one.
		Assert.Same(cross.GetComponent<UIAutoButtonKey>(), joy.GetComponent<UIAutoButtonKey>().rightTarget);

		// Choosing Cross sends MoveControls, which turns off joystick movement and swaps the shown
		// control.
		cross.SendMessage("OnClick");
		Assert.Equal("Cross", radios.value);
		Assert.False(settings.touchControl.joyMove);
		Assert.True(settings.moveCross.activeSelf);
		Assert.False(settings.moveJoy.activeSelf);
	}

	[Fact]
	public void GameSettingsApplyWhatThePreferencesSend()
	{
		GameSettings s = Add<GameSettings>("Game");
		// The sound checkbox sends its state to the handler it names, at start and on a click.
		UICheckbox sound = Add<UICheckbox>("Sound");
		sound.eventReceiver = s.gameObject;
		sound.functionName = "Mute";
		// At start the checkbox's state turns mute on; the click further down turns it off.
		Engine.RunFrame();
		Assert.True(NGUITools.mute);
		s.mouse = new[] { Add<MouseLook>("Mouse") };
		s.touchLook = new[] { Add<TouchLook>("Touch") };
		// Empty arrays for the other look kinds, so only mouse and touch look are inverted.
		s.mogaLook = new MOGALook[0];
		s.controllerLook = new ControllerLook[0];
		s.swordTools = new GameObject("Tools");
		ButtonEnabler enabler = s.swordTools.AddComponent<ButtonEnabler>();
		enabler.button = new GameObject("Hit");
		SwordAttack sword = Add<SwordAttack>("Sword", null, false);
		sword.transform.parent = s.swordTools.transform;
		sword.handTool = new GameObject("Hand");
		sword.gameObject.SetActive(true);
		// The hit button starts hidden.
		Assert.False(enabler.button.activeSelf);

		GameObject go = s.gameObject;
		go.SendMessage("SwordHitButton", true);
		// The handler is sent 2, and the quality setting then reads 4.
		go.SendMessage("AntiAliasing", 2);
		go.SendMessage("ScreenResolution", "1280x720");
		sound.SendMessage("OnClick");
		go.SendMessage("InvertY", true);

		Assert.True(enabler.button.activeSelf);
		Assert.Equal(4, QualitySettings.antiAliasing);
		Assert.Equal(1280, Screen.width);
		Assert.False(NGUITools.mute);
		Assert.Equal(-1, s.mouse[0].yfactor);
		Assert.Equal(-1, s.touchLook[0].yfactor);
		// Native gives back the screen's own width, 1024 here.
		go.SendMessage("ScreenResolution", "Native");
		Assert.Equal(1024, Screen.width);
	}

	[Fact]
	public void ModeGatesKeepTheirObjectOnlyInTheirMode()
	{
		// Outside creative the creative-only object is removed and the other is kept.
		GameObject creativeOnly = Add<IfCreative>("C").gameObject;
		GameObject storyOnly = Add<IfNotCreative>("S").gameObject;
		Engine.RunFrame();
		Assert.True(creativeOnly == null);
		Assert.False(storyOnly == null);

		Creative();
		creativeOnly = Add<IfCreative>("C").gameObject;
		// Switching the kept object off and on makes its gate check again, now in creative, and it
		// is removed.
		storyOnly.SetActive(false);
		storyOnly.SetActive(true);
		Engine.RunFrame();
		Assert.False(creativeOnly == null);
		Assert.True(storyOnly == null);
	}

	[Fact]
	public void DeviceGatesShowTheirObjectOnlyWhenTheyApply()
	{
		// Made inactive so the behaviour can be attached before the gate starts.
		IfController gate = Add<IfController>("Pad hint", null, false);
		GameObject go = gate.gameObject;
		gate.behaviour = go.AddComponent<ButtonEnabler>();
		go.SetActive(true);
		Assert.True(go.activeSelf);
		// Without a controller the object stays active but its behaviour is off;
		// OnController(true) turns it on.
		Assert.False(gate.behaviour.enabled);

		Raise(typeof(ControllerCheck), "OnController", true);
		Assert.True(gate.behaviour.enabled);
		// A gate with no behaviour hides its own object instead.
		Assert.False(Add<IfController>("No behaviour").gameObject.activeSelf);

		// On Android, the desktop-only object and the touch warning start hidden.
		Engine.SetPlatform(RuntimePlatform.Android);
		go = Add<DesktopEnabler>("Desktop only").gameObject;
		IfTouch hazard = Add<IfTouch>("Hazard");
		hazard.target = new GameObject("Warning");
		hazard.controller = Add<TerrainCharacterController>("Player", null, false);
		Engine.RunFrame();
		Assert.False(go.activeSelf);
		Assert.False(hazard.target.activeSelf);
		HUDController hud = Add<HUDController>("HUD");
		hud.platforms = new[] { RuntimePlatform.WindowsPlayer };
		hud.hudsTweener = new[] { Add<UIButtonTween>("Bar") };
		// HideHud does nothing on a platform missing from the list; once Android is listed it
		// plays the tweens forward, and ShowHud plays them back.
		hud.SendMessage("HideHud");
		Assert.False(hud.hudsTweener[0].playedForward);
		hud.platforms = new[] { RuntimePlatform.Android };
		hud.SendMessage("HideHud");
		Assert.True(hud.hudsTweener[0].playedForward);
		hud.SendMessage("ShowHud");
		Assert.False(hud.hudsTweener[0].playedForward);

		// Touching lava shows the warning; it is up at 4 s and gone by 6 s.
		Raise(hazard.controller, "OnTouching", new Block(BlockTypes.Lava));
		Engine.RunFrames(4, 1f);
		Assert.True(hazard.target.activeSelf);
		Engine.RunFrames(2, 1f);
		Assert.False(hazard.target.activeSelf);
	}

	[Fact]
	public void GUITextureButtonSendsEveryFrameWhileHeldOverIt()
	{
		GUITextureButton button = Add<GUITextureButton>("Button");
		button.gameObject.AddComponent<GUITexture>();
		// Centred on the screen at a fifth of its size; the cursor at 512, 384 lies on it, and 10,
		// 10 does not.
		button.transform.position = new Vector3(0.5f, 0.5f, 0);
		button.transform.localScale = new Vector3(0.2f, 0.2f, 1);
		UICheckbox box = Add<UICheckbox>("Toggle");
		button.recipient = box.gameObject;
		button.message = "OnClick";
		UICustomCursor.current.Position = new Vector2(512, 384);
		// While Mouse0 is held the button sends OnClick every frame, so the checkbox flips on one
		// frame and off the next.
		Engine.PressButton("Mouse0");
		Engine.RunFrame();
		Assert.True(box.isChecked);
		Engine.RunFrame();
		Assert.False(box.isChecked);

		UICustomCursor.current.Position = new Vector2(10, 10);
		Engine.RunFrame();
		Assert.False(box.isChecked);
	}

	[Fact]
	public void CraftingRemindersAreScheduledOnPauseAndCancelledOnResume()
	{
		Directory.CreateDirectory(data + "/worlds/W");
		// The furnace finishes in 90.5 s; the cauldron finished 5 s ago.
		PlayerPrefs.SetString("WFurnace", DateTime.Now.AddSeconds(90.5).ToString());
		PlayerPrefs.SetString("WCauldron", DateTime.Now.AddSeconds(-5).ToString());
		DeviceNotificationManager manager = Add<DeviceNotificationManager>("Notifications");

		manager.SendMessage("OnApplicationPause", true);
		// Only the furnace gets a notice; its delay falls between 88 and 90, allowing for time
		// passing before the pause.
		UM_NotificationController.Notification n = UM_NotificationController.instance.scheduled.Single();
		Assert.Equal("Furnace crafting complete in W!", n.message);
		Assert.InRange(n.seconds, 88, 90);
		// The finished cauldron entry is deleted.
		Assert.Equal("none", PlayerPrefs.GetString("WCauldron", "none"));

		manager.SendMessage("OnApplicationPause", false);
		// Resuming cancels every scheduled notice.
		Assert.Empty(UM_NotificationController.instance.scheduled);
	}

	BoxitClient client;
	MenuActions menu;
	GameObject window;
	UILabel template;

	T CloudList<T>(GameObject go) where T : MonoBehaviour
	{
		client = Add<BoxitClient>("Cloud");
		// Link is run to its end right here, so the client is linked before any list starts.
		for (System.Collections.IEnumerator link = client.Link(t => { }, e => { }); link.MoveNext(); )
		{
		}
		menu = Add<MenuActions>("Menu");
		menu.confirmWindow = new GameObject("Confirm");
		menu.confirmLabel = Add<UILabel>("Message");
		window = new GameObject("Window");
		template = Add<UILabel>("Template");
		Prefab(template.gameObject);
		// The list's object is inactive while its fields are set, so it builds its rows only on
		// activation below.
		go.SetActive(false);
		go.AddComponent<UITable>();
		T list = go.AddComponent<T>();
		// Fields are filled by type, and the window by its name, myWindow.
		foreach (FieldInfo f in typeof(T).GetFields())
		{
			if (f.FieldType == typeof(BoxitClient)) f.SetValue(list, client);
			if (f.FieldType == typeof(MenuActions)) f.SetValue(list, menu);
			if (f.FieldType == typeof(UILabel)) f.SetValue(list, template);
			if (f.FieldType == typeof(UITable)) f.SetValue(list, go.GetComponent<UITable>());
			if (f.Name == "myWindow") f.SetValue(list, window);
			if (f.FieldType == typeof(DropboxLogin)) f.SetValue(list, Add<DropboxLogin>("Login", null, false));
		}
		go.SetActive(true);
		return list;
	}

	[Fact]
	public void DropboxLoginShowsTheAccountOnceLinked()
	{
		DropboxLogin login = Add<DropboxLogin>("Login", null, false);
		GameObject go = login.gameObject;
		login.client = go.AddComponent<BoxitClient>();
		login.label = Add<UILabel>("Name");
		login.loginLogout = Add<UILabel>("Button");
		// Logins and logouts are counted through the public events.
		int logins = 0, logouts = 0;
		login.LoginEvent += () => logins++;
		login.LogoutEvent += () => logouts++;
		go.SetActive(true);
		// Before linking, the label reads Not logged in.
		Assert.Equal("Not logged in", login.label.text);

		go.SendMessage("ToogleLogin");
		// Once linked, the label shows the account name, here the user running the tests.
		Assert.Equal(Environment.UserName, login.label.text);
		Assert.Equal(Color.green, login.label.color);
		Assert.Equal("Logout", login.loginLogout.text);
		go.SendMessage("ToogleLogin");
		Assert.Equal("Login", login.loginLogout.text);
		Assert.False(login.client.IsLinked);
		Assert.Equal(1, logins);
		// There is one logout more than the toggles alone would give, so one comes before any
		// toggle.
		Assert.Equal(2, logouts);
	}

	[Fact]
	public void CloudCharactersAndWorldsAreListedAndDownloaded()
	{
		// The cloud holds character Bob and world X as a zip of one file; locally, world X already
		// holds old.dat.
		Write(cloud + "/characters/Bob.chr", "{}");
		Write(data + "/zip/region.dat", "blocks");
		Directory.CreateDirectory(cloud + "/worlds");
		ZipFile.CreateFromDirectory(data + "/zip", cloud + "/worlds/X.zip");
		Write(data + "/worlds/X/old.dat", "old");

		ListAvailableChars chars = CloudList<ListAvailableChars>(new GameObject("Chars"));
		Transform bob = chars.transform.GetChild(0);
		Assert.Equal("Bob", bob.GetComponent<UILabel>().text);
		// Downloading Bob copies his file, shows a confirmation and hides the window until the
		// confirm closes.
		chars.OnClickItem(bob.gameObject);
		Assert.True(File.Exists(data + "/characters/Bob.chr"));
		Assert.Equal("Successfully downloaded character Bob", menu.confirmLabel.text);
		Assert.False(window.activeSelf);
		menu.SendMessage("CloseConfirm");
		Assert.True(window.activeSelf);

		ListAvailableWorlds worlds = CloudList<ListAvailableWorlds>(new GameObject("Worlds"));
		// The world is unpacked over the local folder, old.dat goes, and the temporary zip is
		// removed.
		worlds.OnClickItem(worlds.transform.GetChild(0).gameObject);
		Assert.Equal("blocks", File.ReadAllText(data + "/worlds/X/region.dat"));
		Assert.False(File.Exists(data + "/worlds/X/old.dat"));
		Assert.False(File.Exists(data + "/tmp/X.zip"));
	}

	[Fact]
	public void LocalCharactersAndWorldsAreUploaded()
	{
		// A fresh install: the upload list makes the worlds folder.
		CloudList<ListMyWorlds>(new GameObject("None"));
		Assert.True(Directory.Exists(data + "/worlds"));
		Write(data + "/characters/Bob.chr", "{}");
		Write(data + "/worlds/Castle/region.dat", "blocks");

		ListMyChars chars = CloudList<ListMyChars>(new GameObject("Chars"));
		// Uploading copies the character file as it is.
		chars.OnClickItem(chars.transform.GetChild(0).gameObject);
		Assert.Equal("{}", File.ReadAllText(cloud + "/characters/Bob.chr"));
		Assert.Equal("Successfully uploaded character Bob", menu.confirmLabel.text);

		ListMyWorlds worlds = CloudList<ListMyWorlds>(new GameObject("Worlds"));
		Assert.Equal("Castle", worlds.transform.GetChild(0).GetComponent<UILabel>().text);
		// A world uploads as a zip holding its files at the root, here just region.dat; the
		// temporary zip is removed.
		worlds.OnClickItem(worlds.transform.GetChild(0).gameObject);
		using (ZipArchive zip = ZipFile.OpenRead(cloud + "/worlds/Castle.zip"))
			Assert.Equal("region.dat", zip.Entries.Single().FullName);
		Assert.False(File.Exists(data + "/tmp/Castle.zip"));
	}

	[Fact]
	public void SyncBringsBothSidesTogetherAndRetriesAFailedUpload()
	{
		Synchronize sync = Add<Synchronize>("Sync", null, false);
		GameObject go = sync.gameObject;
		// The client is added while the object is inactive.
		sync.client = go.AddComponent<BoxitClient>();
		sync.fillLevel = Add<UIFilledSprite>("Bar");
		sync.indicator = new GameObject("Busy");
		go.SetActive(true);
		Engine.RunFrame();
		// A fresh install, with no worlds folder yet, syncs nothing and ends.
		go.SendMessage("Sync");
		Engine.RunFrames(40);
		Assert.False(sync.indicator.activeSelf);

		Write(cloud + "/worlds/A/x.dat", "remote");
		Write(data + "/worlds/B/y.dat", "local");
		// A link to a path that does not exist, so it cannot be read for upload.
		File.CreateSymbolicLink(data + "/worlds/B/gone.dat", data + "/nowhere");
		go.SendMessage("Sync");
		Engine.RunFrames(40);
		Assert.Equal("remote", File.ReadAllText(data + "/worlds/A/x.dat"));
		Assert.Equal("local", File.ReadAllText(cloud + "/worlds/B/y.dat"));
		// Remote A is downloaded and local B uploaded; the bar ends full and the busy sign off.
		Assert.Equal(1f, sync.fillLevel.fillAmount);
		Assert.False(sync.indicator.activeSelf);
		// The unreadable link shows up in five log lines; none of them may mention an exception,
		// or Dispose fails the test.
		Assert.Equal(5, Engine.Log.Count(l => l.Contains("gone.dat")));
	}

	[Fact]
	public void LoggingGoesToTheUnityConsole()
	{
		Add<ConfigureLog4net>("Log");
		Engine.RunFrame();
		// The appender lives in a private static field of LogManager.
		IAppender appender = (IAppender) typeof(LogManager).GetField("appender", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		Assert.IsType<UnityAppender>(appender);

		appender.Log(GetType(), Level.Warn, "careful", null);
		// A null level is still written, with a note naming the message.
		appender.Log(GetType(), null, "lost", null);
		// NullAppender writes nothing.
		new NullAppender().Log(GetType(), Level.Error, "nothing", null);
		Assert.Contains("careful", Engine.Log);
		Assert.Contains("got null level with message lost", Engine.Log);
		Assert.DoesNotContain("nothing", Engine.Log);
	}
}
