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

/// <summary>
/// Each test gets a fresh instance, and Dispose undoes the static state a test may leave behind:
/// the streaming world and the global persistence that Mode sets.
/// </summary>
public class StatsTests : IDisposable
{
	// Answers the messages the game sends to spawners, tickets and pets that the scene would hold.
	public class Receiver : MonoBehaviour
	{
		/// <summary>
		/// Static so that every Receiver, whichever object it sits on, writes to one list the tests
		/// can read. It survives from test to test, so the constructor clears it.
		/// </summary>
		public static List<string> got = new List<string>();
		/// <summary>
		/// Reached only through messages by name, so the names and parameter types must match what
		/// the game sends.
		/// </summary>
		void killEnemy(int id) { got.Add("killEnemy " + id); }
		void TryDropTicket(Transform t) { got.Add("TryDropTicket"); }
		void ReloadNames() { got.Add("ReloadNames"); }
	}

	PriorityWorld world;

	/// <summary>
	/// xUnit builds a new instance for every test, so this runs once before each one.
	/// </summary>
	public StatsTests() { Receiver.got.Clear(); }

	public void Dispose()
	{
		// World() may never have been called, so the world can be null here.
		if (world != null)
			world.Stop();
		// Mode() sets this static, and a test that follows would otherwise still see that mode.
		TerrainLoader.GlobalPersistence = null;
	}

	/// <summary>
	/// Fetched on every use, never cached, so each read goes to whatever CharPrefs.Current()
	/// returns at that moment.
	/// </summary>
	static CharPrefs CP { get { return CharPrefs.Current(); } }

	static GameObject Go(string name, Transform parent = null, string tag = null)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		if (tag != null)
			go.tag = tag;
		return go;
	}

	static UILabel Label(string name, Transform parent = null) { return Go(name, parent).AddComponent<UILabel>(); }

	// The floating number prefab: a HealthLable over its label.
	static GameObject LablePrefab()
	{
		GameObject go = Go("Lable");
		Label("Text", go.transform);
		// At 1 unit a second a label rises 0.5 in two quarter-second frames, which is what the
		// floating number test expects.
		go.AddComponent<HealthLable>().upSpeed = 1;
		return go;
	}

	/// <summary>
	/// The newest label is the last child, so the transform must have at least one.
	/// </summary>
	static UILabel LastLable(Transform t) { return t.GetChild(t.childCount - 1).GetComponentInChildren<UILabel>(); }

	static T Attr<T>(string name, float max) where T : CharacterAttribute
	{
		T a = Go(name).AddComponent<T>();
		a.baseMaxValue = max;
		// Scaled attributes start full, with value equal to max.
		if (a is CharacterAttributeScaled)
			(a as CharacterAttributeScaled).value = max;
		return a;
	}

	static CharacterAttributeScaled Scaled(string name, float max) { return Attr<CharacterAttributeScaled>(name, max); }

	static T Mod<T>(CharacterAttribute attribute, float value) where T : CharacterAttributeModifier
	{
		T m = Go(typeof(T).Name).AddComponent<T>();
		m.attribute = attribute;
		m.value = value;
		return m;
	}

	// The player as the scene holds it: attributes, health, the stats collector and the level.
	static Experience Player(params CharacterAttribute[] stats)
	{
		// Kept inactive while every field is set, so the components only wake once they are fully
		// wired. The frame after activation runs their Start.
		GameObject go = Go("Player", null, "Player");
		go.SetActive(false);
		// Disabled so the player never looks at terrain, which most tests do not build.
		go.AddComponent<TerrainCharacterController>().enabled = false;
		CharacterAttributeList list = go.AddComponent<CharacterAttributeList>();
		list.attributes = stats;
		PlayerHealth health = go.AddComponent<PlayerHealth>();
		health.attributes = list;
		health.allergies = new Allergy.Effect[0];
		StatsCollector collector = go.AddComponent<StatsCollector>();
		collector.attributes = list;
		collector.pointsLabel = Label("Points");
		Experience exp = go.AddComponent<Experience>();
		exp.stats = collector;
		exp.levelUpEffect = Go("LevelUpEffect");
		// Two level-ups at 5 each give the 10 diamonds the levelling test expects.
		exp.diamondAward = 5;
		go.SetActive(true);
		Engine.RunFrame();
		return exp;
	}

	// A mob of 100 health; its body only looks at the world when touching is asked for.
	static T Mob<T>(string name, bool touching = false) where T : Health
	{
		GameObject go = Go(name);
		// This is the cell at x 0, y 10 that World() fills, so a touching mob stands in the first
		// block of the row.
		go.transform.position = new Vector3(0.5f, 10.5f, 0.5f);
		go.SetActive(false);
		go.AddComponent<TerrainCharacterController>().enabled = touching;
		T h = go.AddComponent<T>();
		h.allergies = new Allergy.Effect[0];
		h.maxHealth = h.curHealth = 100;
		h.goodHealthLvl = Color.green;
		h.normalHealthLvl = Color.blue;
		h.lowHealthLvl = Color.red;
		h.barObject = Go("Bar", go.transform);
		h.barObject.AddComponent<UISprite>();
		// The bar is 400 wide at full health, so 70 of 100 health gives 280.
		h.barObject.transform.localScale = new Vector3(400, 1, 1);
		h.HPLabel = Label("HP", go.transform);
		h.NameLabel = Label("Name", go.transform);
		h.NameLabel.gameObject.AddComponent<NameColor>().angryNameColor = Color.black;
		h.hitLable = LablePrefab();
		// Records the messages the game sends to the mob, such as its spawner and ticket calls.
		go.AddComponent<Receiver>();
		return h;
	}

	static T Live<T>(T c) where T : Component
	{
		// One frame after activation, so Start has run before the caller uses the component.
		c.gameObject.SetActive(true);
		Engine.RunFrame();
		return c;
	}

	// A flat world (air above y 0) loaded around the origin, with the given blocks at x, 10, 0.
	void World(params BlockType[] row)
	{
		GameObject go = Go("Terrain");
		go.SetActive(false);
		TerrainLoader terrain = go.AddComponent<TerrainLoader>();
		terrain.generator = new ChunkGeneratorFlat("flat");
		// Kept in the field so Dispose can stop the world's streaming thread.
		world = new PriorityWorld(terrain.generator, new Vector3i(16, 16, 16), new Vector3i(32, 32, 32), new MemoryWorldPersistence("flat"));
		world.FollowPlayer(new Vector3i(0, 0, 0));
		terrain.world = world;
		// Polls every 5 ms for up to 10 s until the chunk holding row y 10 has loaded. At the
		// deadline the loop ends and the row is written anyway.
		DateTime end = DateTime.Now.AddSeconds(10);
		while (world[0, 10, 0].type == BlockTypes.Unknown && DateTime.Now < end)
			Thread.Sleep(5);
		for (int x = 0; x < row.Length; x++)
			world[x, 10, 0] = new Block(row[x]);
		Go("Database").AddComponent<MasterDatabase>().terrain = terrain;
	}

	static void Mode(string mode)
	{
		// A fresh persistence that holds only the mode, installed globally. Dispose sets it back
		// to null.
		MemoryWorldPersistence persistence = new MemoryWorldPersistence("1");
		persistence.Save("mode", mode);
		TerrainLoader.GlobalPersistence = persistence;
	}

	// The settings window (Inventory) as the scene holds it, an object for each inspector field.
	static Inventory Settings()
	{
		Go("Cursor").AddComponent<UICustomCursor>();
		GameObject settings = Go("Settings", null, "Settings");
		settings.SetActive(false);
		Inventory inv = settings.AddComponent<Inventory>();
		// The parameterless generic AddComponent<T>, closed below for each field's type.
		MethodInfo add = typeof(GameObject).GetMethod("AddComponent", Type.EmptyTypes);
		// Every public GameObject or Component field of Inventory gets a new object named after
		// the field, so none is left null when the window wakes.
		foreach (FieldInfo f in typeof(Inventory).GetFields(BindingFlags.Public | BindingFlags.Instance))
			if (f.FieldType == typeof(GameObject))
				f.SetValue(inv, Go(f.Name));
			else if (typeof(Component).IsAssignableFrom(f.FieldType))
				f.SetValue(inv, add.MakeGenericMethod(f.FieldType).Invoke(Go(f.Name), null));
		inv.quickSlots = new List<GameObject>();
		// Disabled before activation so its Update does not run in these tests.
		inv.enabled = false;
		settings.SetActive(true);
		return inv;
	}

	[Fact]
	public void ExperienceLevelsUpWithPointsDiamondsAndSaves()
	{
		Engine.Reset();
		Experience exp = Player(Scaled("Health", 100));
		List<int> levels = new List<int>();
		exp.OnLevelUp += levels.Add;
		// 40 is short of the first level, so the level stays 0.
		exp.AddjustCurrentExperience(40);
		Assert.Equal(0, exp.curLvl);

		// 100 in all crosses two levels and leaves 18 toward a maximum of 44. Each level grants a
		// skill point.
		exp.AddjustCurrentExperience(60);
		Assert.Equal(new[] { 1, 2 }, levels);
		Assert.Equal(2, exp.curLvl);
		Assert.Equal(18, exp.curExp);
		Assert.Equal(44, exp.maxExp);
		Assert.Equal(2, exp.stats.skillPoints);
		Assert.Equal("2", exp.stats.pointsLabel.text);
		Assert.Equal(10, DiamondManager.balance);
		Assert.Equal(2, exp.transform.childCount);
		Assert.Contains("Analytics event: LvlUp lvl:2", Engine.Log);
		Assert.Equal(2, CP.GetInt("Current Level", 0));

		// Losing experience halves it: 18 becomes 9.
		exp.LostExp();
		Assert.Equal(9, exp.curExp);
		// In TEST mode gained experience is ignored.
		Mode("TEST");
		exp.AddjustCurrentExperience(100);
		Assert.Equal(9, exp.curExp);
	}

	static CharacterAttribute[] AllStats(float health)
	{
		List<CharacterAttribute> list = new List<CharacterAttribute>();
		foreach (InvStat.Identifier id in Enum.GetValues(typeof(InvStat.Identifier)))
			list.Add(Scaled(id.ToString(), id == InvStat.Identifier.Health ? health : id == InvStat.Identifier.Mana ? 100 : id == InvStat.Identifier.Breath ? 30 : id == InvStat.Identifier.DigSpeed ? 1 : 0));
		return list.ToArray();
	}

	[Fact]
	public void LevelDownTakesBackRaisedStats()
	{
		Engine.Reset();
		// Saved before the player wakes, so the player starts at level 11.
		CP.SetInt("Current Level", 11);
		Experience exp = Player(AllStats(120));
		CharacterAttribute health = exp.stats[InvStat.Identifier.Health];

		// Health raised to 120 drops back to 100 over two reductions, and the lowered value is
		// saved.
		exp.LvlDown();
		Assert.Equal(100, health.baseMaxValue);
		Assert.Equal(100, health.maxValue);
		Assert.Equal(2, Engine.Log.FindAll(l => l == "EXPERIENCE: Reducing skill Health").Count);
		Assert.Equal(10, exp.curLvl);
		Assert.Equal(65, exp.maxExp);
		Assert.Equal(0, exp.curExp);
		Assert.Equal(100, CP.GetFloat("Health"));
	}

	[Fact]
	public void ExperienceAndLevelDisplaysFollowTheLevel()
	{
		Engine.Reset();
		// Saved level 8 is shown as " 9", padded to two characters. After levelling it shows "10".
		CP.SetInt("Current Level", 8);
		Experience exp = Player(Scaled("Health", 100));
		ExpValueDisplay value = Go("Value").AddComponent<ExpValueDisplay>();
		value.stat = exp;
		ExpMaxValueDisplay max = Go("Max").AddComponent<ExpMaxValueDisplay>();
		max.stat = exp;
		LvlValueDisplay lvl = Go("Lvl").AddComponent<LvlValueDisplay>();
		lvl.stat = exp;
		Engine.RunFrame();
		Assert.Equal(" 9", lvl.GetComponent<UILabel>().text);

		exp.AddjustCurrentExperience(90);
		Assert.Equal(31, exp.curExp);
		Assert.Equal(62, exp.maxExp);
		Assert.Equal(1f, value.transform.localScale.x, 4);
		Assert.Equal(2f, max.transform.localScale.x);
		Assert.Equal("10", lvl.GetComponent<UILabel>().text);
	}

	[Fact]
	public void MobHealthTakesEffectsShowsHitsAndDies()
	{
		Engine.Reset();
		Player(Scaled("Health", 100));
		// The "(Clone)" suffix is dropped from the name GetName returns.
		Health mob = Mob<Health>("Spider(Clone)");
		mob.effects = new InvEffect[] { new InvEffect() };
		mob.effects[0].id = InvEffect.Identifier.PoisonDamage;
		mob.effects[0].modifier = InvEffect.Modifier.Percent;
		// Poison is halved for this mob, so a poison hit of 40 takes only 20: health goes from 70
		// to 50.
		mob.effects[0].amount = 0.5f;
		Live(mob);
		Assert.Equal(2, mob.mobID);
		Assert.Equal("Spider", mob.GetName());

		mob.Attacked(-30, true);
		Assert.Equal(70, mob.curHealth);
		Assert.Equal(280, mob.barObject.transform.localScale.x, 3);
		Assert.Equal("70/100", mob.HPLabel.text);
		// Green at 70 of 100, blue at 50.
		Assert.Equal(Color.green, mob.HPLabel.color);
		Assert.Equal("-30", LastLable(mob.transform).text);

		mob.Attacked(-40, false, InvEffect.Identifier.PoisonDamage);
		Assert.Equal(50, mob.curHealth);
		Assert.Equal(Color.blue, mob.HPLabel.color);
		int deaths = 0;
		mob.OnDeath += () => deaths++;
		mob.Attacked(-50, false);
		Assert.True(mob.IsDead());
		Assert.Equal(1, deaths);
		Assert.False(mob.barObject.activeSelf);
		Assert.False(mob.HPLabel.gameObject.activeSelf);
		// A hit on a dead mob raises OnDeath no more than once.
		mob.Attacked(-10, false);
		Assert.Equal(1, deaths);
	}

	[Fact]
	public void MobAngerEndsWhenThePlayerDiesAndIsDroppedWhenTheMobDies()
	{
		Engine.Reset();
		// The window the player's death needs.
		Settings();
		PlayerHealth player = Player(Scaled("Health", 100)).GetComponent<PlayerHealth>();
		Health mob = Live(Mob<Health>("Spider"));
		Health other = Live(Mob<Health>("Dog"));
		Color nameColor = mob.NameLabel.color;
		mob.Attacked(-1, true);
		other.Attacked(-1, true);
		Assert.True(mob.angry);
		Assert.Equal(Color.black, mob.NameLabel.color);

		// Only the mob still alive is calmed when the player dies. Its name colour returns to what
		// it was before the anger.
		other.Attacked(-200, false);
		player.GetAttacked(-100, false);
		Assert.True(player.IsDead());
		Assert.False(mob.angry);
		Assert.Equal(nameColor, mob.NameLabel.color);
		Assert.True(other.angry);
	}

	[Fact]
	public void MobKilledByThePlayerCountsDropsPaysAndStopsBiting()
	{
		Engine.Reset();
		Experience exp = Player(Scaled("Health", 100));
		Go("Spawner", null, "Spawner").AddComponent<Receiver>();
		Go("Database").AddComponent<MasterDatabase>();
		AchieveXml.Kill kill = new AchieveXml.Kill();
		kill.enemy = "Dog";
		kill.count = 2;
		// The achievement counts kills of "Dog", two needed. Its progress is read back under the
		// key as written below.
		new AchieveKill(kill, new Achievement(new AchieveXml.Achievement())).Start();
		Health mob = Mob<Health>("Dog(Clone)");
		mob.transform.position = new Vector3(0, 0, -1);
		mob.SpawnerID = 7;
		mob.gameObject.AddComponent<CharacterController>();
		mob.gameObject.AddComponent<AICharacterMotor>();
		// The experience paid to the player for this kill.
		mob.gameObject.AddComponent<BehaviourController>().experienceGain = 25;
		EnemyAttack bite = mob.gameObject.AddComponent<EnemyAttack>();
		bite.target = exp.gameObject;
		// The mob bites once on start, which takes the player from 100 to 90.
		bite.attackDamage = 10;
		bite.coolDown = 1;
		mob.loot = new Health.LootDrop[] { new Health.LootDrop() };
		mob.loot[0].prefab = Go("Pickup");
		mob.loot[0].prefab.AddComponent<Loot>();
		Live(mob);
		Assert.Equal(90, exp.GetComponent<PlayerHealth>().GetHealth());

		// Only a kill by the player (true) counts for the achievement, drops the loot, tells the
		// spawner with the SpawnerID and pays experience.
		mob.Attacked(-100, true);
		Assert.Equal(1, CP.GetInt("Achieve:  kill 4", 0));
		Assert.True(GameObject.Find("Pickup(Clone)").GetComponent<Loot>().pickup);
		Assert.Equal(new[] { "killEnemy 7", "TryDropTicket" }, Receiver.got);
		Assert.False(mob.GetComponent<CharacterController>().enabled);
		Assert.Contains("Analytics event: Kill Enemy type:Dog", Engine.Log);
		Assert.Equal(25, exp.curExp);
		// Three one-second frames after the death: the dead mob must not bite again.
		Engine.RunFrames(3, 1);
		Assert.Equal(90, exp.GetComponent<PlayerHealth>().GetHealth());

		// Killed by anything else, its spawner is told, but it counts no kill and pays nothing.
		Health other = Live(Mob<Health>("Dog"));
		other.gameObject.AddComponent<BehaviourController>().experienceGain = 25;
		Engine.RunFrame();
		other.Attacked(-100, false);
		// SpawnerID was never set, so the spawner hears 0.
		Assert.Equal("killEnemy 0", Receiver.got[2]);
		Assert.Equal(1, CP.GetInt("Achieve:  kill 4", 0));
		Assert.Equal(25, exp.curExp);
	}

	static InvEffect[] Damage(float amount)
	{
		// The modifier is left at its default. The timed effect lookup finds it as Added.
		InvEffect e = new InvEffect();
		e.id = InvEffect.Identifier.NormalDamage;
		e.amount = amount;
		return new InvEffect[] { e };
	}

	[Fact]
	public void TouchedBlocksHurtOnceASecondAndTimedEffectsRemoveThemselves()
	{
		Engine.Reset();
		// Lava at x 0 and Acid at x 3 on row y 10. The mobs stand in those cells.
		World(BlockTypes.Lava, BlockTypes.None, BlockTypes.None, BlockTypes.Acid);
		GameObject global = Go("Allergies");
		global.SetActive(false);
		Allergy allergy = global.AddComponent<Allergy>();
		allergy.effects = new Allergy.Effect[] { new Allergy.Effect() };
		// The global allergy applies to every mob. The lava mob has its own list instead.
		allergy.effects[0].type = Allergy.BlockName.Acid;
		allergy.effects[0].effects = Damage(7);
		global.SetActive(true);
		Health lava = Mob<Health>("Dragon", true);
		lava.allergies = new Allergy.Effect[] { new Allergy.Effect() };
		lava.allergies[0].type = Allergy.BlockName.Lava;
		lava.allergies[0].effects = Damage(5);
		Health acid = Mob<Health>("Dog", true);
		acid.transform.position = new Vector3(3.5f, 10.5f, 0.5f);
		lava.gameObject.SetActive(true);
		acid.gameObject.SetActive(true);

		// 1.25 s brings one hit each: lava 5 and acid 7.
		Engine.RunFrames(5, 0.25f);
		Assert.Equal(95, lava.curHealth);
		Assert.Equal(93, acid.curHealth);
		// At 2 s there has been no second hit yet. At 2.5 s there has: damage comes at most once a
		// second.
		Engine.RunFrames(3, 0.25f);
		Assert.Equal(95, lava.curHealth);
		Engine.RunFrames(2, 0.25f);
		Assert.Equal(90, lava.curHealth);
		Assert.Equal(86, acid.curHealth);

		InvEffectTimed timed = new InvEffectTimed(Damage(1)[0]);
		lava.AddTimedEffect(timed);
		Assert.Same(timed, lava.FindTimedEffect(InvEffect.Identifier.NormalDamage, InvEffect.Modifier.Added));
		// Completing the effect takes it off the mob.
		timed.ActivateComplete(timed);
		Assert.Null(lava.FindTimedEffect(timed.effect));
	}

	[Fact]
	public void FloatingNumbersShowStatChangesAndRise()
	{
		Engine.Reset();
		CharacterAttributeScaled stat = Scaled("Health", 100);
		Transform pos = Go("HitPos").transform;
		HealthChangeDisplay display = Go("Display").AddComponent<HealthChangeDisplay>();
		display.stat = stat;
		display.hitLable = LablePrefab();
		display.healLable = LablePrefab();
		display.hitLablePos = pos;
		// Lets the display settle before the changes under test.
		Engine.RunFrames(6, 0.25f);

		stat.value -= 10;
		Assert.Equal("-10", LastLable(pos).text);
		Assert.Equal(Color.red, LastLable(pos).color);
		stat.value += 5;
		// A heal is shown with a plus sign and one decimal; a hit is shown as a whole number.
		Assert.Equal("+5.0", LastLable(pos).text);

		// Child 1 is the heal label. The hit label comes first.
		Transform lable = pos.GetChild(1);
		Engine.RunFrames(2, 0.25f);
		Assert.Equal(0.5f, lable.position.y, 4);
		lable.gameObject.SendMessage("Destroy");
		Engine.RunFrame();
		Assert.Equal(1, pos.childCount);
	}

	// A pet as its prefab holds it; saved values go in before it starts.
	static Hunger Pet()
	{
		PetHealth health = Mob<PetHealth>("Dragon");
		GameObject go = health.gameObject;
		go.AddComponent<BehaviourController>().attackDamage = 10;
		go.AddComponent<AICharacterMotor>();
		PetExperience exp = go.AddComponent<PetExperience>();
		exp.expBar = Go("ExpBar", go.transform);
		exp.label = Label("Lvl", go.transform);
		exp.levelUpEffect = Go("Effect");
		Hunger hunger = go.AddComponent<Hunger>();
		hunger.maxHunger = 100;
		hunger.hungerPerSec = 1;
		hunger.hungerBarObject = Go("HungerBar", go.transform);
		hunger.hungerBarIcon = Go("HungerIcon", go.transform);
		hunger.hitLable = LablePrefab();
		hunger.foodDesired = new List<string>();
		SpeakBubbleControl speak = go.AddComponent<SpeakBubbleControl>();
		speak.bubble = Go("Bubble", go.transform);
		speak.bubble.SetActive(false);
		speak.label = Label("Say", speak.bubble.transform);
		speak.lvlUpLine = "I grew!";
		Go("EatSounds", null, "EatSounds");
		return Live(hunger);
	}

	[Fact]
	public void PetHungerDrainsSavesAndShowsFeeding()
	{
		Engine.Reset();
		CP.SetInt("Dragon Current Level", 10);
		CP.SetFloat("Dragon MaxHealth", 300);
		Hunger hunger = Pet();
		// Level 10 and a saved maximum health of 300 give this maximum hunger. The pet starts
		// full.
		Assert.Equal(162.889f, hunger.maxHunger, 2);
		Assert.Equal(hunger.maxHunger, hunger.curHunger);

		// Five quarter-second frames at 1 a second take exactly 1, and the new value is saved.
		Engine.RunFrames(5, 0.25f);
		Assert.Equal(hunger.maxHunger - 1, hunger.curHunger, 3);
		Assert.Equal(hunger.curHunger, CP.GetFloat("Dragon Hunger"));
		Assert.False(hunger.hungerBarIcon.activeSelf);

		// Empty hunger shows the icon and hides the bar. Feeding brings the bar back.
		hunger.AddjustCurrentHunger(-200);
		Assert.True(hunger.hungerBarIcon.activeSelf);
		Assert.False(hunger.hungerBarObject.activeSelf);
		hunger.AddjustCurrentHunger(10);
		Assert.Equal("+10.0", LastLable(hunger.transform).text);
		Assert.True(hunger.hungerBarObject.activeSelf);
		Assert.False(hunger.CanConsume(new InvBaseItem()));
	}

	[Fact]
	public void PetLevelsUpGrowsAndSaves()
	{
		Engine.Reset();
		Hunger hunger = Pet();
		PetExperience exp = hunger.GetComponent<PetExperience>();
		// Hunger is lowered first, so the level-up is seen to set it to the new maximum of 105.
		hunger.AddjustCurrentHunger(-50);

		// 150 crosses one level with 50 left toward 105. Attack goes from 10 to 15 and health from
		// 100 to 120.
		exp.AddjustCurrentExperience(150);
		Assert.Equal(1, exp.curLvl);
		Assert.Equal(50, exp.curExp);
		Assert.Equal(105, exp.maxExp);
		Assert.Equal(15, hunger.GetComponent<BehaviourController>().attackDamage);
		Assert.Equal(120, hunger.health.maxHealth);
		Assert.Equal(1.0472f, hunger.transform.localScale.x, 4);
		Assert.Equal("Lvl 2", exp.label.text);
		// The bar is 400 wide when full: 50 of 105 gives about 190.5.
		Assert.Equal(400 * 50 / 105f, exp.expBar.transform.localScale.x, 3);
		Assert.Equal(105, hunger.maxHunger, 3);
		Assert.Contains("Analytics event: PetLvlUp pet:Dragon, level:1", Engine.Log);
		Assert.Equal(1, CP.GetInt("Dragon Current Level", 0));
		Assert.Equal(15, CP.GetFloat("Dragon Attack"));

		SpeakBubbleControl speak = hunger.GetComponent<SpeakBubbleControl>();
		// The bubble with the level-up line shows within 2.25 s.
		Engine.RunFrames(9, 0.25f);
		Assert.True(speak.bubble.activeSelf);
		Assert.Equal("I grew!", speak.label.text);
	}

	[Fact]
	public void PetLevelCorrectedFromItsHealthGetsThatLevelsMaxExp()
	{
		Engine.Reset();
		// The saved level 3 disagrees with a health of 120, which belongs to level 1. The level is
		// set back to 1 with that level's maximum of 105.
		CP.SetInt("Dragon Current Level", 3);
		CP.SetFloat("Dragon MaxHealth", 120);
		PetExperience exp = Pet().GetComponent<PetExperience>();
		Assert.Equal(1, exp.curLvl);
		Assert.Equal(105, exp.maxExp);
	}

	[Fact]
	public void PetNameIsSavedAndPetsAreTold()
	{
		Engine.Reset();
		Inventory inv = Settings();
		GameObject mobs = Go("MOBManager");
		Go("Pet", mobs.transform).AddComponent<Receiver>();
		PetNames names = Go("PetNames").AddComponent<PetNames>();
		names.mobManager = mobs;
		names.petInputLabel = Label("Input");
		// The name window names the pet called out last.
		Summoner summoner = Go("Egg").AddComponent<Summoner>();
		summoner.summon = Go("Dog");
		summoner.summon.SetActive(false);
		summoner.summon.AddComponent<Hunger>().type = PetNames.Type.Dog;
		// The name window names the last pet called out, here the Dog.
		summoner.StartCoroutine(summoner.Spawn(Vector3.zero, Quaternion.identity));
		Engine.RunFrame();

		names.petInputLabel.text = "Rex";
		names.OnChangePetName();
		Assert.Equal("Rex", PetNames.GetPetName(PetNames.Type.Dog));
		Assert.Equal("Rex", CP.GetString("Dog_Name", null));
		// A pet never renamed has this default name.
		Assert.Equal("Cat_Pet", CP.GetString("Cat_Name", null));
		Assert.Equal(new[] { "ReloadNames" }, Receiver.got);
		Assert.True(inv.hud.activeSelf);
		Assert.True(UICustomCursor.current.Locked);
	}

	[Fact]
	public void ScaledValueIsClampedReportedAndSaved()
	{
		Engine.Reset();
		CharacterAttributeScaled health = Scaled("Health", 100);
		float changed = 0;
		health.OnValueChanged += d => changed = d;
		// Clamped to the maximum of 100. The change reported is the 50 asked for.
		health.value = 150;
		Assert.Equal(100, health.value);
		Assert.Equal(50, changed);
		// An invincible stat ignores every change.
		health.invincible = true;
		health.value = 10;
		Assert.Equal(100, health.value);
		health.invincible = false;
		health.value = 40;
		health.baseMaxValue = 120;
		health.Save();

		CharacterAttributeScaled loaded = Scaled("Health", 100);
		loaded.Load();
		Assert.Equal(40, loaded.value);
		Assert.Equal(120, loaded.maxValue);
		// In multiplayer, Save leaves the stored current value as it was: still 40.
		Mode("multiplayer");
		loaded.value = 70;
		loaded.Save();
		Assert.Equal(40, CP.GetFloat("Current Health"));

		CharacterAttributeScaled mana = Scaled("Mana", 100);
		mana.value = 0;
		CharacterAttributeRegen regen = Attr<CharacterAttributeRegen>("ManaRegen", 2);
		regen.regen = Go("Regen").AddComponent<ModifyAttributeRegenBasis>();
		regen.regen.attribute = mana;
		regen.regen.basis = regen;
		regen.Load();
		// One second at the regen rate of 2.
		Engine.RunFrames(4, 0.25f);
		Assert.Equal(2, mana.value);
	}

	[Fact]
	public void ModifiersRaiseAndRestoreTheirAttribute()
	{
		Engine.Reset();
		CharacterAttributeScaled health = Scaled("Health", 100);
		ModifyAttributeAdd add = Mod<ModifyAttributeAdd>(health, 10);
		ModifyAttributePercent percent = Mod<ModifyAttributePercent>(health, 0.1f);
		CharacterAttributeModifierList list = Go("List").AddComponent<CharacterAttributeModifierList>();
		list.modifiers = new CharacterAttributeModifier[] { add, percent };
		list.Activate();
		// 10 added plus 10% of the base of 100 gives 120. Deactivating the list takes both back.
		Assert.Equal(120, health.maxValue);
		list.Deactivate();
		Assert.Equal(100, health.maxValue);

		health.maxValue = 200;
		health.value = 0;
		// A quarter of the maximum of 200 is 50.
		Mod<ModifyAttributeScaledPercent>(health, 0.25f).Activate();
		Assert.Equal(50, health.value);
		ModifyAttributeScaledAdd scaledAdd = Go("ScaledAdd").AddComponent<ModifyAttributeScaledAdd>();
		scaledAdd.attribute = health;
		scaledAdd.value = 30;
		scaledAdd.Activate();
		Assert.Equal(80, health.value);
		// Deactivating the scaled add takes its 30 back off the value.
		scaledAdd.Deactivate();
		Assert.Equal(50, health.value);
	}

	[Fact]
	public void RegenerationAddsEachTickUntilDeactivated()
	{
		Engine.Reset();
		CharacterAttributeScaled mana = Scaled("Mana", 100);
		mana.value = 0;
		ModifyAttributeRegen regen = Mod<ModifyAttributeRegen>(mana, 2);
		regen.tick = 0.5f;
		ModifyAttributeRegenBasis basis = Go("Basis").AddComponent<ModifyAttributeRegenBasis>();
		basis.attribute = mana;
		basis.basis = Attr<CharacterAttribute>("ManaRegen", 3);
		ModifyAttributeTimedAdd timed = Go("Timed").AddComponent<ModifyAttributeTimedAdd>();
		timed.attribute = mana;
		timed.value = 30;
		timed.seconds = 10;
		CharacterAttributeModifierBase[] all = { regen, basis, timed };
		foreach (CharacterAttributeModifierBase m in all)
			m.Activate();
		Engine.RunFrames(4, 0.25f);
		Assert.Equal(2 + 3 + 3, mana.value, 3);
		Engine.RunFrames(4, 0.25f);
		Assert.Equal(16, mana.value, 3);

		// Each stops the coroutine it started.
		foreach (CharacterAttributeModifierBase m in all)
			m.Deactivate();
		Engine.RunFrames(8, 0.25f);
		Assert.Equal(16, mana.value, 3);
	}

	[Fact]
	public void BreathFollowsTheHeadsBlockAndDrowningHurts()
	{
		Engine.Reset();
		// Water at x 0, Stone at x 1 and air at x 2, on the head's row.
		World(BlockTypes.Water, BlockTypes.Stone, BlockTypes.None);
		CharacterAttributeScaled health = Scaled("Health", 100);
		CharacterAttributeScaled breath = Scaled("Breath", 6);
		Transform head = Go("Head").transform;
		head.position = new Vector3(0.5f, 10.5f, 0.5f);
		TerrainNavigator navigator = head.gameObject.AddComponent<TerrainNavigator>();
		IfUnderwater overlay = Go("Overlay").AddComponent<IfUnderwater>();
		overlay.motor = navigator;
		CharacterAttributeRegen breathRegen = Attr<CharacterAttributeRegen>("BreathRegen", 0);
		Breathe breathe = Go("Breathe").AddComponent<Breathe>();
		breathe.attribute = breath;
		breathe.basis = breathRegen;
		breathe.health = health;
		breathe.motor = navigator;
		breathRegen.regen = breathe;
		breathRegen.Load();

		// Under water, breath drops 1 in a second, from 6 to 5, and the overlay shows.
		Engine.RunFrames(4, 0.25f);
		Assert.Equal(5, breath.value);
		Assert.True(overlay.gameObject.activeSelf);
		// In stone, breath runs out and the head then takes drowning damage, down to 70.
		head.position += Vector3.right;
		Engine.RunFrames(4, 0.25f);
		Assert.Equal(0, breath.value);
		Assert.Equal(70, health.value);
		Assert.False(overlay.gameObject.activeSelf);
		// A timed rise of the rate keeps its share in air, and its end leaves the air rate.
		ModifyAttributeAdd timed = Mod<ModifyAttributeAdd>(breathRegen, 2);
		timed.Activate();
		head.position += Vector3.right;
		Engine.RunFrames(4, 0.25f);
		Assert.Equal(5, breath.value);
		Assert.Equal(70, health.value);
		timed.Deactivate();
		// Once the timed rise ends the rate is back to 3.
		Assert.Equal(3, breathRegen.maxValue);
	}

	[Fact]
	public void TalentsActivateTheirLevelsModifierAndTheNextTier()
	{
		Engine.Reset();
		CharacterAttributeScaled health = Scaled("Health", 100);
		health.value = 50;
		// The saved maximum the talents build on. The tier levels are read from their saved keys.
		CP.SetFloat("Health", 110);
		CP.SetInt("Tier1", 2);
		CP.SetInt("Tier2", 1);
		TalentTier tier2 = Go("Tier2").AddComponent<TalentTier>();
		ModifyAttributeScaledAdd heal = Go("Heal").AddComponent<ModifyAttributeScaledAdd>();
		heal.attribute = health;
		heal.value = 5;
		tier2.modifiers = new CharacterAttributeModifierBase[] { heal };
		TalentTier tier1 = Go("Tier1").AddComponent<TalentTier>();
		tier1.modifiers = new CharacterAttributeModifierBase[] { Mod<ModifyAttributeAdd>(health, 10), Mod<ModifyAttributeAdd>(health, 20) };
		tier1.nextTalent = tier2;
		// Tier 1 at level 2 activates its second modifier (+20 on 110, giving 130). Being at
		// nextLevel, it also turns on tier 2, which heals 5.
		tier1.nextLevel = 2;
		TalentRoot root = Go("Talents").AddComponent<TalentRoot>();
		root.attributes = Go("Attributes").AddComponent<CharacterAttributeList>();
		root.attributes.attributes = new CharacterAttribute[] { health };
		root.trees = new TalentTree[] { Go("Tree").AddComponent<TalentTree>() };
		root.trees[0].talents = new TalentTier[] { tier1 };
		Engine.RunFrame();

		Assert.Equal(2, tier1.level);
		Assert.Equal(130, health.maxValue);
		Assert.Equal(55, health.value);
	}

	[Fact]
	public void SkillTakesOverItsLegacyValue()
	{
		Engine.Reset();
		// The old float setting becomes level 5 and is stored under the skill's name. The old key
		// is removed.
		CP.SetFloat("OldSpeed", 1.5f);
		GameObject go = Go("Speed");
		go.SetActive(false);
		Skill skill = go.AddComponent<Skill>();
		skill.Legacy1Name = "OldSpeed";
		skill.ExpGrowth = 1.1f;
		int level = -1;
		skill.OnLevelChange += l => level = l;
		Live(skill);
		Assert.Equal(5, level);
		Assert.Equal(5, skill.Level);
		Assert.False(CP.HasKey("OldSpeed"));
		Assert.Equal(5, CP.GetInt("Speed", 0));
		// The value grows by ExpGrowth for each level: 1.1 to the fifth power.
		Assert.Equal(Mathf.Pow(1.1f, 5), skill.Value, 4);
	}

	[Fact]
	public void DeathShowsTheDiePanelCostsHalfTheExperienceAndWipesAHardcoreWorldForGood()
	{
		Engine.Reset();
		World();
		// Hardcore mode: death deletes this world's folder.
		Mode("hardcore");
		InvBaseItem heart = new InvBaseItem();
		heart.name = "Dragon Heart";
		heart.effects = new List<InvEffect>();
		GameObject db = Go("Items");
		db.SetActive(false);
		db.AddComponent<InvDatabase>().items = new List<InvBaseItem> { heart };
		db.SetActive(true);
		InventoryStorage storage = Go("Bag").AddComponent<InventoryStorage>();
		storage.storageName = "Bag";
		storage.size = 4;
		InventoryCollector inventory = Go("Inventory", null, "Inventory").AddComponent<InventoryCollector>();
		inventory.storage = new ItemStorage[] { storage };
		Go("Terrain", null, "Terrain").AddComponent<WorldManager>();
		string path = Path.Combine(Application.persistentDataPath, "worlds", "Hard");
		Directory.CreateDirectory(path);
		WorldManager.loadedWorldName = "Hard";
		// The world persists to the folder, so its deletion can be checked.
		MasterDatabase.instance.terrain.world = world = new PriorityWorld(new ChunkGeneratorFlat("flat"), new Vector3i(16, 16, 16), new Vector3i(32, 32, 32), new FileWorldPersistence(path));
		world.AddBed(new Blocksters.Terrain.Bed(new Vector3i(0, 1, 0), "Home"));
		Inventory inv = Settings();
		CP.SetInt("Current Experience", 30);
		Experience exp = Player(Scaled("Health", 100));
		exp.gameObject.AddComponent<TerrainAwareSpawner>().terrain = MasterDatabase.instance.terrain;
		exp.gameObject.AddComponent<PlayerStateSave>().terrain = MasterDatabase.instance.terrain;
		Engine.RunFrame();
		// A first start fills the bag with 9 Dragon Hearts and marks the game as started.
		Assert.Equal(9, inventory.Count("Dragon Heart", 0));
		Assert.Equal(0, CP.GetInt("JustStarted", 1));

		exp.transform.position = new Vector3(5, 1, 5);
		exp.GetComponent<PlayerHealth>().vibrateWhenHit = true;
		EnemyAttack bite = Go("Zombie").AddComponent<EnemyAttack>();
		bite.gameObject.AddComponent<AICharacterMotor>();
		bite.transform.position = new Vector3(5, 1, 4);
		bite.target = exp.gameObject;
		// One bite is enough to kill the player at 100 health.
		bite.attackDamage = 100;
		Engine.RunFrame();
		Assert.Contains("Handheld: vibrate", Engine.Log);
		Assert.True(inv.nonRewardedDiePanel.activeSelf);
		Assert.Equal("You DIED!!!", inv.nonRewardedDieLabel.text);
		// Death halves the 30 saved experience.
		Assert.Equal(15, exp.curExp);
		Assert.False(Directory.Exists(path));
		Assert.False(CP.HasKey("JustStarted"));

		// The die panel's button leaves for the menu; neither the autosave nor leaving saves the world.
		Again(exp);
		// Three 30-second frames give the autosave a chance to run. The folder must still be gone.
		Engine.RunFrames(3, 30f);
		world.Stop();
		Assert.Equal("Menu", Application.loadedLevelName);
		Assert.Equal(0, exp.GetComponent<PlayerHealth>().GetHealth());
		Assert.False(Directory.Exists(path));
	}

	/// <summary>
	/// Stands in for the die panel's button, which sends "Revive" to the player.
	/// </summary>
	static void Again(Experience exp)
	{
		UIButtonMessage button = Go("Again").AddComponent<UIButtonMessage>();
		button.target = exp.gameObject;
		button.functionName = "Revive";
		button.SendMessage("OnClick");
	}

	[Fact]
	public void TheDiePanelsButtonRevivesOutsideHardcoreWorlds()
	{
		Engine.Reset();
		World();
		// No mode is stored, so this is not a hardcore world.
		TerrainLoader.GlobalPersistence = null;
		Inventory inv = Settings();
		Experience exp = Player(Scaled("Health", 100));
		exp.gameObject.AddComponent<TerrainAwareSpawner>().terrain = MasterDatabase.instance.terrain;
		Engine.RunFrame();
		exp.GetComponent<PlayerHealth>().AddjustCurrentHealth(-100);
		Assert.True(inv.nonRewardedDiePanel.activeSelf);
		Again(exp);
		Assert.Equal(100, exp.GetComponent<PlayerHealth>().GetHealth());
		// The player comes back at full health, standing above the ground at the spawn point.
		Assert.Equal(new Vector3(0.5f, 2, 0.5f), exp.transform.position);
		Assert.False(inv.dieGameObject.activeSelf);
		Engine.RunFrames(30, 0.1f);
		// No fade object is left once three seconds have passed.
		Assert.Null(GameObject.FindWithTag("Fade"));
	}

	[Fact]
	public void NotFullIndicatorShowsWhileTheStatIsBelowItsMaximum()
	{
		Engine.Reset();
		CharacterAttributeScaled mana = Scaled("Mana", 100);
		IfNotFull indicator = Go("Indicator").AddComponent<IfNotFull>();
		indicator.stat = mana;
		Engine.RunFrame();
		// Full hides the indicator. Anything below the maximum shows it.
		mana.value = 100;
		Assert.False(indicator.gameObject.activeSelf);
		mana.value = 50;
		Assert.True(indicator.gameObject.activeSelf);
	}
}
