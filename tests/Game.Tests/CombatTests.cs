using System;
using System.Collections.Generic;
using System.Threading;
using Blocksters.MathLib;
using Blocksters.Terrain.chunk;
using Blocksters.Terrain.generator;
using UnityEngine;
using UnityEngine.AnimBehaviours;
using Xunit;

/// <summary>
/// xUnit makes a new instance for each test and calls Dispose after it, so world only ever holds
/// the current test's world.
/// </summary>
public class CombatTests : IDisposable
{
	// Answers the message that the game sends to the staff's model the scene would hold.
	public class Receiver : MonoBehaviour
	{
		public List<string> got = new List<string>();
		/// <summary>
		/// The staff test expects got to hold this name exactly once after the first successful
		/// cast, so every call is recorded, repeats included.
		/// </summary>
		void AddSpellForce() { got.Add("AddSpellForce"); }
	}

	/// <summary>
	/// Set only by Terrain; tests that never call it leave it null, which Dispose checks. The
	/// ground-blast test also reads blocks from it.
	/// </summary>
	PriorityWorld world;

	public void Dispose()
	{
		if (world != null)
			world.Stop();
		// Two tests set these statics; resetting them here rather than in the tests means a failed
		// assert cannot leave single-player mode or the sword button on for the next test.
		TerrainLoader.GlobalPersistence = null;
		GameSettings.enableSwordHitButton = false;
	}

	static GameObject Go(string name, Vector3 pos, string tag = null, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		go.transform.position = pos;
		if (tag != null)
			go.tag = tag;
		if (parent != null)
			go.transform.parent = parent;
		return go;
	}

	// A flat world (ground at y <= 0, air above) loaded around the origin, as the scene's terrain.
	TerrainLoader Terrain()
	{
		GameObject go = new GameObject("Terrain");
		go.SetActive(false);
		TerrainLoader terrain = go.AddComponent<TerrainLoader>();
		// Stored in the field at once, so Dispose stops it even when the test later fails.
		world = new PriorityWorld(new ChunkGeneratorFlat("flat"), new Vector3i(16, 16, 16), new Vector3i(32, 32, 32), new MemoryWorldPersistence("flat"));
		world.FollowPlayer(new Vector3i(0, 0, 0));
		terrain.world = world;
		// The test polls every 5 ms until each sampled block is no longer Unknown: the origin, one
		// step negative on each axis and on all three at once, and 16 along z. After 10 seconds it
		// stops waiting and the test goes on with whatever has loaded.
		DateTime end = DateTime.Now.AddSeconds(10);
		foreach (Vector3i p in new[] { new Vector3i(0, 0, 0), new Vector3i(-1, -1, -1), new Vector3i(-1, 0, 0), new Vector3i(0, -1, 0), new Vector3i(0, 0, -1), new Vector3i(0, 0, 16) })
			while (world[p].type == BlockTypes.Unknown && DateTime.Now < end)
				Thread.Sleep(5);
		new GameObject("Database").AddComponent<MasterDatabase>().terrain = terrain;
		return terrain;
	}

	static CharacterAttributeScaled Attribute(Transform owner, string name, float value)
	{
		// Each attribute is a child object at the owner's position, and only the one named Health
		// gets the PlayerHealth tag; value starts equal to maxValue, so every attribute is full.
		CharacterAttributeScaled attribute = Go(name, owner.position, name == "Health" ? "PlayerHealth" : null, owner).AddComponent<CharacterAttributeScaled>();
		attribute.maxValue = value;
		attribute.value = value;
		return attribute;
	}

	// The player: health 100, mana 50, magic and sword damage 5, a box collider.
	static PlayerHealth Player(Vector3 pos)
	{
		GameObject go = Go("Player", pos, "Player");
		// Built inactive and activated only at the end, once the attributes and an empty (not
		// null) allergy list are set, so its components' start-up sees them.
		go.SetActive(false);
		go.AddComponent<BoxCollider>();
		go.AddComponent<TerrainCharacterController>();
		CharacterAttributeList list = go.AddComponent<CharacterAttributeList>();
		// The staff test takes Mana back by identifier with GetScaled, and the damage traces use
		// the 5 of MagicDamage and SwordDamage.
		list.attributes = new CharacterAttribute[] { Attribute(go.transform, "Health", 100), Attribute(go.transform, "Mana", 50), Attribute(go.transform, "MagicDamage", 5), Attribute(go.transform, "SwordDamage", 5) };
		PlayerHealth health = go.AddComponent<PlayerHealth>();
		health.attributes = list;
		health.allergies = new Allergy.Effect[0];
		go.SetActive(true);
		return health;
	}

	// A mob with 100 health and a box collider, left inactive for the caller to finish.
	static Health Mob(string name, string tag, Vector3 pos, Transform parent = null)
	{
		GameObject go = Go(name, pos, tag, parent);
		// Unlike the player, the mob is not activated here: each caller adds fields or components
		// and then calls SetActive(true) itself.
		go.SetActive(false);
		go.AddComponent<BoxCollider>();
		go.AddComponent<TerrainCharacterController>();
		Health health = go.AddComponent<Health>();
		health.allergies = new Allergy.Effect[0];
		health.maxHealth = health.curHealth = 100;
		// The bar and the name label are children at the mob's position; the level test reads the
		// label's text.
		health.barObject = Go("Bar", pos, null, go.transform);
		health.barObject.AddComponent<UISprite>();
		health.NameLabel = Go("Name", pos, null, go.transform).AddComponent<UILabel>();
		return health;
	}

	// An item template in the scene's database and an equipped stack of it held by the player.
	static InventoryCollector Equip(PlayerHealth player, string name, InvEffect.Identifier effect, int count)
	{
		// Each call adds a new database object and new InventoryCollector and InvEquipment
		// components to the player; every test here calls it once per player.
		InvBaseItem item = new InvBaseItem();
		item.name = name;
		item.iconName = name + " icon";
		item.effects = new List<InvEffect>();
		item.effects.Add(new InvEffect());
		item.effects[0].id = effect;
		// This 10 is the item's share of each hit in the traces: 10 + 5 = 15.
		item.effects[0].amount = 10;
		GameObject db = new GameObject("Items");
		// The database is filled while inactive and only then activated, so its start-up sees the
		// item.
		db.SetActive(false);
		db.AddComponent<InvDatabase>().items.Add(item);
		db.SetActive(true);
		InventoryCollector collector = player.gameObject.AddComponent<InventoryCollector>();
		collector.equipment = player.gameObject.AddComponent<InvEquipment>();
		ItemSlot slot = new ItemSlot();
		slot.item = new InvGameItem(item, 0, count);
		// The stack of count items goes into the Weapon slot; the tests' count asserts show each
		// cast or swing taking one.
		collector.equipment.Equip(InvBaseItem.Slot.Weapon, slot);
		return collector;
	}

	static AudioSource Sound(string name)
	{
		return new GameObject(name).AddComponent<AudioSource>();
	}

	[Fact]
	public void MobMeleeHitsATargetInFrontOncePerCooldown()
	{
		Engine.Reset();
		Terrain();
		PlayerHealth player = Player(new Vector3(0, 1.5f, 3));
		// A bare object rather than Mob: it has no Health or collider.
		GameObject mob = Go("Zombie", new Vector3(0, 1.5f, 0));
		AICharacterMotor motor = mob.AddComponent<AICharacterMotor>();
		motor.animation = mob.AddComponent<Animation>();
		motor.attackAnimationName = "Bite";
		EnemyAttack attack = mob.AddComponent<EnemyAttack>();
		attack.target = player.gameObject;
		attack.attackDamage = 10;
		attack.coolDown = 2;
		// With a 2 s cool-down and 0.5 s frames, the first frame bites (100 → 90). Three more
		// frames bring only 1.5 s and no bite, and the fourth reaches 2 s and bites again (90 →
		// 80).
		Engine.RunFrame(0.5f);
		Assert.Equal(90, player.GetHealth());
		Assert.Equal(1, motor.animation["Bite"].layer);
		Engine.RunFrames(3, 0.5f);
		Assert.Equal(90, player.GetHealth());
		Engine.RunFrame(0.5f);
		Assert.Equal(80, player.GetHealth());
		// Behind the mob, or in front but 4 units away: no hit however long it waits.
		player.transform.position = new Vector3(0, 1.5f, -1);
		Engine.RunFrames(5, 0.5f);
		player.transform.position = new Vector3(0, 1.5f, 4);
		// Five 0.5 s frames at each spot outlast the 2 s cool-down, so the missing hit is not the
		// cool-down's doing.
		Engine.RunFrames(5, 0.5f);
		Assert.Equal(80, player.GetHealth());
	}

	[Fact]
	public void StaffCastsAfterTheCastTimeSpendsManaAndWarnsWhenManaIsShort()
	{
		Engine.Reset();
		Terrain();
		PlayerHealth player = Player(new Vector3(0, 1.5f, 0));
		InventoryCollector collector = Equip(player, "Fire Staff", InvEffect.Identifier.FireMagic, 3);
		// The same attribute object the player's Mana child holds, so the cast's spending shows in
		// mana.value.
		CharacterAttributeScaled mana = player.attributes.GetScaled(InvStat.Identifier.Mana);
		Health enemy = Mob("Skeleton", "Enemy", new Vector3(0, 1.5f, 5));
		enemy.gameObject.SetActive(true);
		GameObject staff = Go("Fire Staff", Vector3.zero, null, player.transform);
		// A child of the player, kept inactive until every field below is set.
		staff.SetActive(false);
		MagicAttack magic = staff.AddComponent<MagicAttack>();
		magic.collector = collector;
		magic.user = player.gameObject;
		magic.mana = mana;
		magic.needMana = 10;
		magic.attackDistance = 10;
		magic.spellCastTime = 1;
		magic.coolDown = 5;
		magic.staffObj = new GameObject("Staff model");
		Receiver model = magic.staffObj.AddComponent<Receiver>();
		magic.magicEffect = new GameObject("Flames");
		magic.soundSource = Sound("Cast sound").gameObject;
		magic.castSoundSource = Sound("Cast loop").gameObject;
		magic.indicator = new GameObject("Cooldown").AddComponent<Cooldown>();
		magic.indicator.bar = new GameObject("Fill").AddComponent<UIFilledSprite>();
		staff.SetActive(true);
		// One frame lets the staff start before the first press.
		Engine.RunFrame();
		Ray atEnemy = new Ray(new Vector3(0, 1.5f, 0), Vector3.forward);
		// Each press follows a 0.4 s frame, and with a cast time of 1 the bar reads 0.4 and then
		// 0.8 while no damage is done yet.
		for (int i = 0; i < 2; i++) {
			Engine.RunFrame(0.4f);
			staff.SendMessage("Pressed", atEnemy);
		}
		Assert.Equal(0.8f, magic.indicator.bar.fillAmount, 3);
		Assert.True(magic.castSoundSource.audio.isPlaying);
		Assert.Equal(100, enemy.curHealth);
		// The third press brings 1.2 s, past the cast time of 1, so the spell goes off.
		Engine.RunFrame(0.4f);
		staff.SendMessage("Pressed", atEnemy);
		// Fire magic hurts by its amount plus the caster's magic damage: 10 + 5.
		Assert.Equal(85, enemy.curHealth);
		// Mana 50 − needMana 10 = 40, and the staff stack of 3 loses one.
		Assert.Equal(40, mana.value);
		Assert.Equal(2, collector.equipment.GetItem(InvBaseItem.Slot.Weapon).count);
		Assert.NotNull(GameObject.Find("Flames(Clone)"));
		Assert.Equal(new[] { "AddSpellForce" }, model.got);
		// Casting also swaps the looping cast sound for the other sound and empties the bar.
		Assert.False(magic.castSoundSource.audio.isPlaying);
		Assert.True(magic.soundSource.audio.isPlaying);
		Assert.Equal(0f, magic.indicator.bar.fillAmount);
		// Looking away drops the cast begun so far.
		Engine.RunFrame(0.4f);
		staff.SendMessage("Pressed", atEnemy);
		Engine.RunFrame(0.4f);
		// This press points along +x, away from the enemy at z = 5, and drops the 0.4 s gathered
		// by the press before it.
		staff.SendMessage("Pressed", new Ray(new Vector3(0, 1.5f, 0), Vector3.right));
		Assert.Equal(0f, magic.indicator.bar.fillAmount);
		// The cool-down holds the next spell; then the first one on an NPC is only a warning.
		for (int i = 0; i < 4; i++) {
			Engine.RunFrame(0.4f);
			staff.SendMessage("Pressed", atEnemy);
		}
		// Since the cast, 0.8 s passed above and 1.6 s in this loop, 2.4 s in all, which is under
		// the 5 s cool-down, so health stays 85.
		Assert.Equal(85, enemy.curHealth);
		enemy.tag = "NPC";
		// Three more seconds bring 5.4 s since the cast, past the cool-down; with the NPC tag now
		// set, this press only logs the warning.
		Engine.RunFrame(3);
		staff.SendMessage("Pressed", atEnemy);
		Assert.Equal(85, enemy.curHealth);
		Assert.Contains("NOTIFY: You are trying to attack an NPC!!!", Engine.Log);
		// The press after another second goes through: 85 − 15 = 70.
		Engine.RunFrame(1);
		staff.SendMessage("Pressed", atEnemy);
		Assert.Equal(70, enemy.curHealth);
		// Below needMana 10, four presses over 1.6 s spend nothing and only log the notice.
		mana.value = 5;
		for (int i = 0; i < 4; i++) {
			Engine.RunFrame(0.4f);
			staff.SendMessage("Pressed", atEnemy);
		}
		Assert.Equal(70, enemy.curHealth);
		Assert.Equal(5, mana.value);
		Assert.Contains("NOTIFY: Not enough Mana...", Engine.Log);
		// With no cast time the bar stays empty.
		magic.spellCastTime = 0;
		staff.SendMessage("Pressed", atEnemy);
		Assert.Equal(0f, magic.indicator.bar.fillAmount);
	}

	// The player holding a sword whose model loads from Resources, with the on-screen hit button.
	SwordAttack Sword(PlayerHealth player, out GameObject button)
	{
		// The stack of five swords that the sword test counts down from.
		Equip(player, "Iron Sword", InvEffect.Identifier.SwordDamage, 5);
		new GameObject("Use").AddComponent<UseBlock>().blockAction = new UseBlock.BlockAction[0];
		Go("Camera", new Vector3(0, 1.5f, 0), "MainCamera").AddComponent<Camera>();
		GameObject model = new GameObject("Sword model");
		model.AddComponent<Animation>();
		model.AddComponent<WeaponAnimation>().attackAnimations = new[] { "Slash", "Stab" };
		// Registered under the path AutoLoadResource is given below, so after a frame the hand
		// tool holds the loaded blade that the sword test reads from AutoLoadResource.child.
		Engine.RegisterAsset("Weapons/Iron Sword", model);
		GameObject tools = Go("Hand", Vector3.zero, null, player.transform);
		button = new GameObject("Sword button");
		// The sword test checks that this button shows while the setting is on and hides when the
		// sword is deactivated.
		tools.AddComponent<ButtonEnabler>().button = button;
		GameObject go = Go("Iron Sword", Vector3.zero, null, tools.transform);
		// Inactive until every field is set, like the staff.
		go.SetActive(false);
		SwordAttack sword = go.AddComponent<SwordAttack>();
		sword.collector = player.GetComponent<InventoryCollector>();
		sword.user = player.gameObject;
		sword.handTool = Go("Hand tool", Vector3.zero, null, tools.transform);
		sword.handTool.SetActive(false);
		sword.handTool.AddComponent<AutoLoadResource>().path = "Weapons/Iron Sword";
		sword.attackEffect = new GameObject("Slash");
		sword.attackSounds = new[] { new AudioClip() };
		sword.soundSource = Sound("Swing").gameObject;
		go.SetActive(true);
		// One frame lets the sword start; the sword test runs another before reading the loaded
		// blade.
		Engine.RunFrame();
		return sword;
	}

	[Fact]
	public void SwordSwingHitsEachTargetOncePerSwing()
	{
		Engine.Reset();
		Terrain();
		// Turned on before Sword builds the tools, so the button is shown; Dispose turns it back
		// off.
		GameSettings.enableSwordHitButton = true;
		PlayerHealth player = Player(new Vector3(0, 1.5f, 0));
		GameObject button;
		SwordAttack sword = Sword(player, out button);
		Assert.True(button.activeSelf);
		Health wolf = Mob("Wolf", "Animal", new Vector3(0, 1.5f, 1.5f));
		Health bear = Mob("Bear", "NPC", new Vector3(1, 1.5f, 1.5f));
		wolf.gameObject.SetActive(true);
		bear.gameObject.SetActive(true);
		Engine.RunFrame();
		GameObject blade = sword.handTool.GetComponent<AutoLoadResource>().child;
		Assert.Same(sword.handTool.transform, blade.transform.parent);
		WeaponAnimation weapon = blade.GetComponent<WeaponAnimation>();
		// The on-screen button swings before any press.
		sword.UseSwordButton();
		sword.StopSwordButton();
		Assert.True(weapon.isAttacking);
		Assert.True(sword.soundSource.audio.isPlaying);
		Collider wolfBody = wolf.GetComponent<Collider>();
		blade.SendMessage("OnTriggerEnter", wolfBody);
		blade.SendMessage("OnTriggerEnter", wolfBody);
		blade.SendMessage("OnTriggerEnter", bear.GetComponent<Collider>());
		// Sword damage is its amount plus the player's sword damage: 10 + 5, once each; the first
		// hit on an NPC is only a warning.
		Assert.Equal(85, wolf.curHealth);
		Assert.Equal(100, bear.curHealth);
		Assert.Contains("NOTIFY: You are trying to attack an NPC!!!", Engine.Log);
		// One swing takes one sword from the stack of five.
		Assert.Equal(4, player.GetComponent<InvEquipment>().GetItem(InvBaseItem.Slot.Weapon).count);
		// No new swing while this one lasts; once it ends, a contact hurts nothing.
		sword.SendMessage("Pressed", new Ray(new Vector3(0, 1.5f, 0), Vector3.forward));
		// The wolf was already hit in the swing still under way, so this contact does nothing.
		blade.SendMessage("OnTriggerEnter", wolfBody);
		Assert.Equal(85, wolf.curHealth);
		// Thirty frames outlast the swing.
		Engine.RunFrames(30);
		Assert.False(weapon.isAttacking);
		blade.SendMessage("OnTriggerEnter", wolfBody);
		Assert.Equal(85, wolf.curHealth);
		// A press swings again, and this swing may hit the wolf again, and the NPC.
		sword.SendMessage("Pressed", new Ray(new Vector3(0, 1.5f, 0), Vector3.forward));
		blade.SendMessage("OnTriggerEnter", wolfBody);
		blade.SendMessage("OnTriggerEnter", bear.GetComponent<Collider>());
		// A fresh swing: the wolf drops to 70, and the bear, already warned about, now takes 15.
		Assert.Equal(70, wolf.curHealth);
		Assert.Equal(85, bear.curHealth);
		// Deactivating the sword hides the hit button again.
		sword.gameObject.SetActive(false);
		Assert.False(button.activeSelf);
	}

	// A fireball flying from pos, with its ball and trail and the blast it leaves.
	static Homing Fireball(Vector3 pos)
	{
		GameObject go = Go("Fireball", pos);
		go.SetActive(false);
		go.AddComponent<BoxCollider>();
		go.AddComponent<AudioSource>();
		go.AddComponent<FireballMotor>();
		Homing homing = go.AddComponent<Homing>();
		homing.ball = Go("Ball", pos, null, go.transform);
		homing.trail = Go("Trail", pos, null, go.transform);
		homing.hitEffect = new GameObject("Blast");
		go.SetActive(true);
		return homing;
	}

	[Fact]
	public void FireballHomesInAndItsBlastHurtsByDistance()
	{
		Engine.Reset();
		Terrain();
		PlayerHealth player = Player(new Vector3(0, 1.5f, 10));
		Health mob = Mob("Spider", "Enemy", new Vector3(3, 1.5f, 10));
		mob.gameObject.SetActive(true);
		Homing homing = Fireball(new Vector3(0, 1.5f, 0));
		Engine.RunFrame();
		// With no target yet, five 0.1 s frames leave it at z = 0.
		Engine.RunFrames(5, 0.1f);
		Assert.Equal(0, homing.transform.position.z);
		homing.InitSettings(player.transform, 2, 2, 5, 100);
		// Forty 0.1 s frames are 4 s; the ball ends at z = 8, moving 2 units a second toward the
		// player at z = 10 and keeping the player's height.
		Engine.RunFrames(40, 0.1f);
		Assert.Equal(8, homing.transform.position.z, 3);
		Assert.Equal(1.5f, homing.transform.position.y, 3);
		// The contact is sent by hand, as the player's collider would trigger it.
		homing.SendMessage("OnTriggerEnter", player.GetComponent<Collider>());
		// 1.5 from the player's box: 70 of 100; the spider's box is sqrt(2.5² + 1.5²) away.
		Assert.Equal(30, player.GetHealth(), 2);
		// Each blast hurts by 100 × (1 − distance / 5): the spider is √8.5 ≈ 2.92 away, so it
		// loses about 41.7.
		Assert.Equal(100 - 100 * (1 - (float)Math.Sqrt(8.5f) / 5), mob.curHealth, 2);
		Assert.True(homing.GetComponent<AudioSource>().isPlaying);
		Assert.NotNull(GameObject.Find("Blast(Clone)"));
		// One more frame destroys the ball and trail, and a second contact then hurts no more.
		Engine.RunFrame(0.1f);
		Assert.True(homing.ball == null && homing.trail == null);
		homing.SendMessage("OnTriggerEnter", player.GetComponent<Collider>());
		Assert.Equal(30, player.GetHealth(), 2);
		// After 5 more seconds the fireball itself is gone and compares equal to null.
		Engine.RunFrames(50, 0.1f);
		Assert.True(homing == null);
	}

	[Fact]
	public void FireballWithoutTargetFallsAndBlastsTheGround()
	{
		Engine.Reset();
		Terrain();
		// It starts 4.5 above the origin's cell, over the flat ground whose top is at y = 0.
		Homing homing = Fireball(new Vector3(0.5f, 4.5f, 0.5f));
		homing.destroyTerrain = true;
		GameObject target = Go("Target", new Vector3(0.5f, 4.5f, 9));
		Engine.RunFrame();
		homing.InitSettings(target.transform, 2, 2, 2, 100);
		// The target is destroyed right after being set, leaving the fireball with none.
		UnityEngine.Object.Destroy(target);
		Engine.RunFrames(100);
		// It lands on the grass: the blast goes off once, centred on the cell above it.
		Assert.False(homing.GetComponent<BoxCollider>().enabled);
		// Radius 2 around the cell (0,1,0): every offset with a square length under 6.
		Assert.Equal(BlockTypes.None, world[0, 0, 0].type);
		// Square lengths from (0,1,0): (0,-1,0) is 1, (0,-2,0) is 4 and (2,-1,0) is 5, so all are
		// cleared; (2,-1,2) and (0,-3,0) are both 9, so that grass and dirt stay.
		Assert.Equal(BlockTypes.None, world[0, -1, 0].type);
		Assert.Equal(BlockTypes.None, world[2, 0, 0].type);
		Assert.Equal(BlockTypes.Grass, world[2, 0, 2].type);
		Assert.Equal(BlockTypes.Dirt, world[0, -2, 0].type);
	}

	[Fact]
	public void DragonBreathSoundsThenHidesAfterASecond()
	{
		Engine.Reset();
		GameObject breath = new GameObject("Breath");
		breath.SetActive(false);
		AudioSource sound = breath.AddComponent<AudioSource>();
		breath.AddComponent<DragonBreath>();
		breath.SetActive(true);
		// The sound plays as soon as the object is activated.
		Assert.True(sound.isPlaying);
		// After 0.8 s the breath is still shown; two more frames bring 1.2 s, and it hides itself.
		Engine.RunFrames(4, 0.2f);
		Assert.True(breath.activeSelf);
		Engine.RunFrames(2, 0.2f);
		Assert.False(breath.activeSelf);
	}

	[Fact]
	public void MobBrainChasesFleesWhenHurtAndPatrolsWhenThePlayerIsFar()
	{
		Engine.Reset();
		Terrain();
		// A bare player object; only its position is used.
		Transform player = Go("Player", new Vector3(0, 1.5f, 5), "Player").transform;
		Health wolf = Mob("Wolf", "Animal", new Vector3(0, 1.5f, 0));
		AICharacterMotor motor = wolf.gameObject.AddComponent<AICharacterMotor>();
		motor.movement.maxForwardSpeed = 1;
		motor.animation = wolf.gameObject.AddComponent<Animation>();
		motor.walkAnimationName = "Walk";
		FollowController brain = wolf.gameObject.AddComponent<FollowController>();
		brain.player = player;
		wolf.gameObject.SetActive(true);
		// On the first frame the player 5 away makes the wolf chase; on the next it walks straight
		// at the player along +z, with its walk animation at speed 1.
		Engine.RunFrame();
		Assert.Equal(FollowController.EnemyState.Chasing, brain.state);
		Engine.RunFrame();
		Assert.Equal(Vector3.forward, motor.GetDirection());
		Assert.Equal(1, motor.animation["Walk"].speed);
		// Dropping to 20 of 100 health makes it scared within two frames: it moves along −z, away
		// from the player, and its walk plays at twice the speed.
		wolf.curHealth = 20;
		Engine.RunFrames(2);
		Assert.Equal(FollowController.EnemyState.Scared, brain.state);
		Assert.True(motor.GetDirection().z < -0.99f);
		Assert.Equal(2, motor.animation["Walk"].speed);
		// Right beside the player it still steps away.
		player.position = wolf.transform.position + new Vector3(0, 0, 0.5f);
		Engine.RunFrame();
		Assert.True(motor.GetDirection().z < -0.9f);
		// With the player 30 away it stops chasing and patrols.
		player.position = new Vector3(0, 1.5f, 30);
		Engine.RunFrame();
		Assert.Equal(FollowController.EnemyState.Patrolling, brain.state);
	}

	// A flying dragon to ride (forward speed 6, backwards 3) among the scene's mobs, with the
	// player, the camera and the tools pivot that riding swaps.
	Mount Dragon(out PlayerHealth player, out Health enemy)
	{
		Terrain();
		GameObject camera = Go("Camera", Vector3.zero, "MainCamera");
		camera.AddComponent<Camera>();
		Go("Tools", Vector3.zero, "Tools");
		Transform mobs = Go("Mobs", Vector3.zero, "MOBManager").transform;
		mobs.gameObject.AddComponent<MOBManagement>();
		player = Player(new Vector3(5, 1.5f, 0));
		GameObject p = player.gameObject;
		// The player is deactivated again so the movement, input and riding components are all in
		// place before it is activated.
		p.SetActive(false);
		p.AddComponent<CharacterMotor>();
		p.AddComponent<FPSInputController>();
		p.AddComponent<TouchControl>();
		p.AddComponent<MOGAInput>();
		p.AddComponent<FlyController>();
		PlayerMounted mounted = p.AddComponent<PlayerMounted>();
		mounted.button = new GameObject("Unmount");
		mounted.button.SetActive(false);
		mounted.tools = new[] { new PlayerMounted.HandTools() };
		mounted.tools[0].visuals = Go("Pickaxe", Vector3.zero, null, p.transform);
		// The record test checks that this is the scale the pickaxe gets back after riding.
		mounted.tools[0].defaultSize = Vector3.one;
		p.SetActive(true);
		// The dragon and the other mobs are children of the MOBManager object.
		Health dragon = Mob("Dragon", "Animal", new Vector3(0, 1.5f, 0), mobs);
		GameObject d = dragon.gameObject;
		AICharacterMotor motor = d.AddComponent<AICharacterMotor>();
		motor.movement.maxForwardSpeed = 6;
		motor.movement.maxBackwardsSpeed = 3;
		BehaviourController ai = d.AddComponent<BehaviourController>();
		ai.attackDamage = 10;
		// Range 3: the spider at z = 2 is inside it, the dog at z = −4 is not.
		ai.attackRange = 3;
		Mount mount = d.AddComponent<Mount>();
		// The saddle is 3 above the dragon, and the riding test checks that the player ends up on
		// it.
		mount.saddlePivot = Go("Saddle", new Vector3(0, 3, 0), null, d.transform).transform;
		mount.healthBar = d.AddComponent<UIPanel>();
		mount.animation = d.AddComponent<Animation>();
		mount.walkAnimationName = "Walk";
		mount.flyAnimationName = "Fly";
		mount.idleAnimationName = "Idle";
		mount.idleFlyAnimationName = "IdleFly";
		mount.attackAnimationsName = new[] { "Bite" };
		mount.flyAttackAnimationsName = new[] { "FlyBite" };
		mount.canFly = true;
		mount.attack = true;
		d.SetActive(true);
		enemy = Mob("Spider", "Enemy", new Vector3(0, 1.5f, 2), mobs);
		enemy.gameObject.SetActive(true);
		Mob("Dog", "Animal", new Vector3(0, 1.5f, -4), mobs).gameObject.SetActive(true);
		Engine.RunFrame();
		return mount;
	}

	[Fact]
	public void RidingHandsTheControlsToTheMountAndBack()
	{
		Engine.Reset();
		PlayerHealth player;
		Health enemy;
		Mount mount = Dragon(out player, out enemy);
		// With biting off, the enemy's health stays 100 throughout.
		mount.attack = false;
		CharacterMotor playerMotor = player.GetComponent<CharacterMotor>();
		AICharacterMotor motor = mount.GetComponent<AICharacterMotor>();
		Transform tools = GameObject.FindWithTag("Tools").transform;
		mount.SendMessage("OnMount");
		Assert.Same(motor, player.GetComponent<FPSInputController>().motor);
		Assert.Same(motor, player.GetComponent<TouchControl>().motor);
		Assert.Same(tools, player.GetComponent<MOGAInput>().playerCamera);
		Assert.False(playerMotor.enabled);
		Assert.False(mount.GetComponent<BehaviourController>().enabled);
		Assert.False(mount.healthBar.enabled);
		// While the mount is ridden, its backwards speed is 10 instead of the 3 set in Dragon, and
		// its sideways speed is 5.
		Assert.Equal(10, motor.movement.maxBackwardsSpeed);
		Assert.Equal(5, motor.movement.maxSidewaysSpeed);
		Assert.Equal(1, mount.animation["Walk"].layer);
		Assert.Equal(2, mount.animation["Bite"].layer);
		Assert.Same(mount.gameObject, PlayerMounted.mounted);
		Assert.True(PlayerMounted.unmountButton.activeSelf);
		Engine.RunFrame(1);
		Assert.True(Vector3.Distance(mount.saddlePivot.position, player.transform.position) < 0.001f);
		// The player's fly switch passes to the mount.
		player.GetComponent<FlyController>().OnFly(true);
		Assert.True(playerMotor.flying.flying && motor.flying.flying);
		player.GetComponent<FlyController>().OnFly(false);
		Assert.False(motor.flying.flying);
		Assert.Equal(100, enemy.curHealth);
		// The mount's death unmounts.
		mount.GetComponent<Health>().Attacked(-100, false);
		// Attacked(-100) takes the mount from 100 to 0, and its death hands control back to the
		// player.
		Assert.Same(playerMotor, player.GetComponent<FPSInputController>().motor);
		Assert.Same(Camera.main.transform, player.GetComponent<TouchControl>().cameraPivot);
		Assert.True(playerMotor.enabled && mount.GetComponent<BehaviourController>().enabled && mount.healthBar.enabled);
		// The forward speed of 6 set in Dragon is back.
		Assert.Equal(6, motor.movement.maxForwardSpeed);
		Assert.Equal(0, mount.animation["Bite"].layer);
		Assert.Null(PlayerMounted.mounted);
		Assert.False(PlayerMounted.unmountButton.activeSelf);
	}

	[Fact]
	public void UnmountRestoresTheMountsOwnBackwardsSpeed()
	{
		Engine.Reset();
		PlayerHealth player;
		Health enemy;
		Mount mount = Dragon(out player, out enemy);
		mount.SendMessage("OnMount");
		mount.SendMessage("UnMount");
		// After a mount and unmount with no frame between, the backwards speed must be the 3 set
		// in Dragon, not the 10 used while riding.
		Assert.Equal(3, mount.GetComponent<CharacterMotor>().movement.maxBackwardsSpeed);
	}

	[Fact]
	public void RiddenMountBitesTheNearestFoeInReachButNotInSinglePlayer()
	{
		Engine.Reset();
		PlayerHealth player;
		Health enemy;
		Mount mount = Dragon(out player, out enemy);
		mount.SendMessage("OnMount");
		// With biting on, mounting bites at once: the spider, 2 from the dragon and inside range
		// 3, loses 10, while the dog 4 away is out of reach.
		Assert.Equal(90, enemy.curHealth);
		// A little over a second later it bites again: 90 → 80.
		Engine.RunFrame(1.01f);
		Assert.Equal(80, enemy.curHealth);
		// A persistence whose mode is SinglePlayer, made global: the same wait then brings no
		// bite.
		MemoryWorldPersistence single = new MemoryWorldPersistence("flat");
		single.Save("mode", "SinglePlayer");
		TerrainLoader.GlobalPersistence = single;
		Engine.RunFrame(1.01f);
		Assert.Equal(80, enemy.curHealth);
		TerrainLoader.GlobalPersistence = null;
		// Out of reach, then unmounted: no more bites.
		enemy.transform.position = new Vector3(0, 1.5f, 4);
		// At z = 4 the spider is past range 3.
		Engine.RunFrame(1);
		Assert.Equal(80, enemy.curHealth);
		mount.SendMessage("UnMount");
		enemy.transform.position = new Vector3(0, 1.5f, 2);
		Engine.RunFrame(1);
		Assert.Equal(80, enemy.curHealth);
	}

	[Fact]
	public void MountedRecordHidesHandToolsAndGuardsThePlayerBothWays()
	{
		Engine.Reset();
		PlayerHealth player;
		Health enemy;
		Dragon(out player, out enemy);
		GameObject car = new GameObject("Car");
		GameObject raised = null;
		// The handler is added only for the one assignment and then removed, so it sees only that
		// change.
		Action<GameObject> onMounted = go => raised = go;
		PlayerMounted.OnMounted += onMounted;
		// Any object can be set as mounted; this one is assigned directly through the static.
		PlayerMounted.mounted = car;
		PlayerMounted.OnMounted -= onMounted;
		Assert.Same(car, raised);
		Assert.True(PlayerMounted.isMounted && PlayerMounted.unmountButton.activeSelf);
		Transform pickaxe = player.GetComponent<PlayerMounted>().tools[0].visuals.transform;
		Assert.Equal(Vector3.zero, pickaxe.localScale);
		// While mounted, the hit is ignored.
		player.GetAttacked(-10, false);
		Assert.Equal(100, player.GetHealth());
		Engine.RunFrames(2, 1.1f);
		PlayerMounted.mounted = null;
		Assert.False(PlayerMounted.isMounted || PlayerMounted.unmountButton.activeSelf);
		Assert.Equal(Vector3.one, pickaxe.localScale);
		// Right after unmounting a hit is still ignored; after another 2.2 s the next one lands:
		// 100 → 90.
		player.GetAttacked(-10, false);
		Assert.Equal(100, player.GetHealth());
		Engine.RunFrames(2, 1.1f);
		player.GetAttacked(-10, false);
		Assert.Equal(90, player.GetHealth());
	}

	[Fact]
	public void FirstHitOnAnNpcWarnsOncePerCharacter()
	{
		Engine.Reset();
		GameObject trader = Go("Trader", Vector3.zero, "NPC");
		// Anything not tagged NPC may be attacked at once: the call returns true and logs nothing.
		Assert.True(NPCHitWarning.WarnPlayer(Go("Wolf", Vector3.zero, "Animal")));
		Assert.Empty(Engine.Log);
		// The first try on an NPC is refused with the notice, and the NPCAttacked character pref
		// becomes 1.
		Assert.False(NPCHitWarning.WarnPlayer(trader));
		Assert.Contains("NOTIFY: You are trying to attack an NPC!!!", Engine.Log);
		Assert.Equal(1, CharPrefs.Current().GetInt("NPCAttacked", 0));
		// With that pref set, the same NPC may now be attacked.
		Assert.True(NPCHitWarning.WarnPlayer(trader));
	}

	[Fact]
	public void MobLevelGrowsWithDistanceFromTheOrigin()
	{
		Engine.Reset();
		Terrain();
		// The scene's terrain, found by its tag, and the day's clock, for the mob's burning.
		TerrainLoader.GlobalPersistence = new MemoryWorldPersistence("flat");
		// A second loader, tagged Terrain, is disabled and the world it holds is stopped; Dispose
		// stops only the world from Terrain.
		TerrainLoader found = Go("Terrain", Vector3.zero, "Terrain").AddComponent<TerrainLoader>();
		found.enabled = false;
		found.world.Stop();
		new GameObject("DaynightCycleMobile").AddComponent<DayTimeManager>();
		// The character pref Current Level is 25, and the mob at x = 1100 is expected at level 25
		// too.
		CharPrefs.Current().SetInt("Current Level", 25);
		GameObject player = Go("Player", Vector3.zero, "Player");
		player.SetActive(false);
		player.AddComponent<Experience>().stats = player.AddComponent<StatsCollector>();
		player.SetActive(true);
		Health dragon = Mob("Dragon", "Enemy", new Vector3(1100, 0, 0));
		BehaviourController ai = dragon.gameObject.AddComponent<BehaviourController>();
		ai.attackDamage = 10;
		ai.experienceGain = 50;
		dragon.gameObject.AddComponent<MobLvl>();
		dragon.gameObject.AddComponent<DieAtNight>();
		dragon.gameObject.SetActive(true);
		Engine.RunFrame();
		Assert.Equal(25, dragon.GetComponent<MobLvl>().lvl);
		Assert.Equal("Dragon\n[FFCC00]25 lvl", dragon.NameLabel.text);
		Assert.Equal(UIWidget.Pivot.Bottom, dragon.NameLabel.pivot);
		// Level 25 of 50 scales strength by 0.1 * 20^(25/50) and experience by 4^(25/50) * 0.1.
		Assert.Equal(10 * (float)Math.Sqrt(20), dragon.maxHealth, 3);
		// Current health is raised to the new maximum.
		Assert.Equal(dragon.maxHealth, dragon.curHealth);
		// The strength factor is 0.1 × √20 ≈ 0.447: health 100 → 44.7 and attack 10 → 4.47.
		// Experience is 50 × √4 × 0.1 = 10, checked as a range to allow for float error.
		Assert.Equal((float)Math.Sqrt(20), ai.attackDamage, 3);
		Assert.InRange(ai.experienceGain, 9, 10);
		// The levelling leaves the mob's height scale at 1.
		Assert.Equal(1, dragon.transform.localScale.y, 3);
		// Out of the light's harm, it keeps its levelled reward.
		Engine.RunFrames(2, 1);
		Assert.InRange(ai.experienceGain, 9, 10);
	}
}
