// The host's part of the game: builds the objects that the engine's scene files would hold and
// joins them, setting the fields that the inspector would set. The game's own classes do the rest.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Scenes
{
	// The layers of the game scene; Default (0) holds the ground and the scenery.
	public const int IgnoreRaycast = 2, PlayerLayer = 8, EnemyLayer = 9, PlayerShot = 10, EnemyShot = 11, Pickup = 12;

	/// <summary>
	/// Ties scene indexes 0, 1 and 2 to Credits, Game and Padding; Program calls this before
	/// loading a scene, so the indexes are registered by then.
	/// </summary>
	public static void Register()
	{
		Player.Register(0, Credits);
		Player.Register(1, Game);
		Player.Register(2, Padding);
	}

	static void Credits()
	{
		var credits = Make("Credits").AddComponent<MenuCredits>();
		credits.credits1 = Art("credits1", 800, 600);
		credits.credits2 = Art("credits2", 800, 600);
		var sparks = Make("Sparks");
		sparks.AddComponent<ParticleSystem>();
		sparks.AddComponent<ParticleForceSimulate>();
	}

	static void Padding()
	{
		var test = Make("PaddingTest").AddComponent<PaddingTest>();
		// The two texts sit at viewport positions read from the transform's x and y: 10% and 40%
		// across, both 90% up.
		test.guiText1 = Make("Names", new Vector3(0.1f, 0.9f, 0)).AddComponent<GUIText>();
		test.guiText2 = Make("Scores", new Vector3(0.4f, 0.9f, 0)).AddComponent<GUIText>();
		Make("LimitFPS").AddComponent<LimitFPS>();
	}

	static void Game()
	{
		// Each listed pair never collides: shots pass through the side that fired them, through
		// every other shot and through pickups, and enemies pass through pickups too, so pickups
		// still meet the player layer and the ground.
		foreach (var (a, b) in new[] { (PlayerLayer, PlayerShot), (EnemyLayer, EnemyShot), (PlayerShot, PlayerShot), (EnemyShot, EnemyShot),
			(PlayerShot, EnemyShot), (PlayerShot, Pickup), (EnemyShot, Pickup), (EnemyLayer, Pickup) })
			Physics.IgnoreLayerCollision(a, b);
		// This one skin object goes to the game manager, the main menu and each hero's movement
		// and weapon wheel below.
		var skin = new GUISkin { name = "Skin", customStyles = new[] { new GUIStyle { name = "Invisible" }, new GUIStyle { name = "ButtonHovered" } } };

		Make("DynamicParent");
		// The camera looks straight down on the hero, which stays at the screen's centre.
		var camera = Make("Main Camera", new Vector3(0, 13, 0), tag: "MainCamera");
		// Euler(90, 0, 0) turns the camera's forward axis from +z to -y; at height 13 it sits 12
		// above a hero standing at height 1.
		camera.transform.rotation = Quaternion.Euler(90, 0, 0);
		camera.AddComponent<Camera>();
		camera.AddComponent<CameraFollow>();
		camera.AddComponent<ColorCorrectionCurves>();
		camera.AddComponent<AudioSource>();
		camera.AddComponent<PitchToTimeScale>();
		// A 100 by 1 by 100 box centred at y = -0.5, so its top face lies on y = 0.
		Box(Make("Ground", new Vector3(0, -0.5f, 0)), new Vector3(100, 1, 100));
		// Two respawn points, at the origin and at (30, 0, 30), each with a child Point one unit
		// above it; the inner Make runs first, so the parent exists when Point is attached.
		foreach (var p in new[] { Vector3.zero, new Vector3(30, 0, 30) })
			Make("Point", p + Vector3.up, Make("Respawn", p, tag: "Respawn").transform);
		// A 3 by 2 by 3 trigger centred at height 1, so it spans y 0 to 2 over the spawn; it sits
		// on layer 2, which none of the masks set below include.
		Box(Make("PlayerSpawn", Vector3.up, tag: "PlayerSpawn", layer: IgnoreRaycast), new Vector3(3, 2, 3), true);

		// Prefabs: inactive objects that PoolManager and Instantiate copy.
		var popup = Prefab("Popup", 0);
		popup.AddComponent<GUIText>();
		popup.AddComponent<DamageText>();
		// Gold gets a solid box and the health orb a trigger box, both 0.6 wide and on the Pickup
		// layer.
		var gold = Prefab("Gold", Pickup, "Gold");
		Box(gold, Vector3.one * 0.6f);
		gold.AddComponent<Gold>();
		gold.AddComponent<RotateAroundAxis>();
		var orb = Prefab("HealthOrb", Pickup, "HealthOrb");
		Box(orb, Vector3.one * 0.6f, true);
		orb.AddComponent<RotateAroundAxis>();

		// Shot takes damage, speed and lifetime: MagicBolt deals 20, moves at 20 and lasts 2
		// seconds, while Arrow deals 25 at speed 30.
		var bolt = Shot("MagicBolt", PlayerShot, 20, 20, 2);
		var arrow = Shot("Arrow", PlayerShot, 25, 30, 2);
		// Fireball carries a fire buff of 10 for 3 seconds, and FrostBolt a speed buff of 2 for 3
		// seconds.
		var fireball = Shot("Fireball", PlayerShot, 15, 15, 3, new Buff { Type = "fire", Amount = 10, Time = 3 });
		var frost = Shot("FrostBolt", PlayerShot, 10, 15, 3, new Buff { Type = "speed", Amount = 2, Time = 3 });
		// Speed 0 with gravity switched on, so this arrow moves only by falling; the storm below
		// holds it as its prefab.
		var falling = Shot("FallingArrow", PlayerShot, 30, 0, 6);
		falling.HasFixedDirection = false;
		falling.rigidbody.useGravity = true;
		falling.gameObject.AddComponent<LookAtVelocity>();
		var flame = Shot("Flame", PlayerShot, 15, 0, 1);
		flame.HasFixedDirection = false;
		var aimed = Shot("AimedBolt", PlayerShot, 30, 10, 3);
		aimed.gameObject.AddComponent<AimedBolt>();
		aimed.gameObject.AddComponent<LookAtVelocity>();
		// Area takes damage, lifetime, knock-back and growth: the vortex grows along (1, 0, 1) and
		// the blast along (10, 10, 10), and each growth is split below into a direction and a
		// rate.
		var vortex = Area("Vortex", 20, 3, -1, new Vector3(1, 0, 1));
		var blast = Area("Blast", 100, 0.5f, 5, Vector3.one * 10);
		// The only shot on the enemy shot layer; the enemy prefab below gets it as its Projectile.
		var enemyBolt = Shot("EnemyBolt", EnemyShot, 8, 12, 3);

		// ArrowStorm, FireShield, TripleArrow and Trap are PlayerShot prefabs whose components
		// refer to the shots above; of these four only the trap gets a collider.
		var storm = Prefab("ArrowStorm", PlayerShot).AddComponent<ArrowStorm>();
		storm.prefab = falling.transform;
		storm.amount = 12;
		storm.radius = 4;
		var shield = Prefab("FireShield", PlayerShot).AddComponent<FireShield>();
		shield.prefab = flame.transform;
		shield.PENTABALL = 5;
		var triple = Prefab("TripleArrow", PlayerShot).AddComponent<TripleArrow>();
		triple.Ammo = arrow.transform;
		var trap = Prefab("Trap", PlayerShot).AddComponent<Trap>();
		Box(trap.gameObject, Vector3.one);
		trap.Ammo = blast.transform;
		trap.LifeTime = 10;
		trap.Size = 1.5f;
		trap.ManaUsage = 20;

		// The same array object serves both the fireball's and the MagicBolt's damage node, so
		// changing either node's Amounts in place changes both.
		var damage = new[] { 20f, 30f, 45f };
		// Many nodes start at the value already set on the prefab, such as ArrowStorm amount 12
		// and radius 4, or MagicBolt damage 20, speed 20 and lifetime 2; TripleArrow is given no
		// nodes.
		var weapons = new List<Weapon>
		{
			Arm(fireball, 15, true, 0, Node("Attack", "Damage", damage), Node("Attack", "Speed", 15, 20, 25)),
			Arm(frost, 20, false, 800, Node("Attack", "Damage", 10, 15, 20), Node("Attack", "KnockBack", 5, 8, 12)),
			Arm(storm, 40, false, 1500, Node("ArrowStorm", "amount", 12, 16, 20), Node("ArrowStorm", "radius", 4, 5, 6)),
			Arm(shield, 40, false, 1500, Node("FireShield", "PENTABALL", 5, 7, 9), Node("FireShield", "lifetime", 1, 1.5f, 2)),
			Arm(triple, 15, false, 1000),
			Arm(trap, 30, false, 1200, Node("Trap", "Size", 1.5f, 2, 2.5f), Node("Trap", "LifeTime", 10, 15, 20)),
			Arm(aimed, 25, false, 1200, Node("Attack", "Damage", 30, 40, 50)),
			Arm(vortex, 50, false, 2500, Node("Attack", "Damage", 20, 30, 40), Node("IncreaseSizeByTime", "Speed", 2, 3, 4)),
			Arm(bolt, 0, true, 0, Node("Attack", "Damage", damage), Node("Attack", "Speed", 20, 25, 30), Node("Attack", "LifeTime", 2, 2.5f, 3)),
			Arm(arrow, 0, true, 0, Node("Attack", "Damage", 25, 35, 50), Node("Attack", "Speed", 30, 35, 40), Node("Attack", "LifeTime", 2, 2.5f, 3)),
		};

		// Enemies walk at 3 against the heroes' 5, with the same 1 by 1.8 by 1 body.
		var enemy = Prefab("Enemy", EnemyLayer, "Enemy");
		Walker(enemy, 3);
		// Looks holds three empty children, Goblin, Orc and Troll, and is handed to the AI as
		// VisualMesh.
		var looks = Make("Looks", Vector3.zero, enemy.transform);
		foreach (var name in new[] { "Goblin", "Orc", "Troll" })
			Make(name, Vector3.zero, looks.transform);
		looks.AddComponent<RandomChild>();
		// Instantiate keeps sharedMaterial pointing at this one EnemySkin, since it lies outside
		// the copied hierarchy; a copy gets its own material only when its renderer's material is
		// first read.
		var body = Make("Body", Vector3.zero, enemy.transform).AddComponent<Renderer>();
		body.sharedMaterial = new Material { name = "EnemySkin" };
		var health = enemy.AddComponent<Health>();
		health.MaxHealth = 60;
		health.PopupPrefab = popup.transform;
		health.DeathEmitter = Make("DeathEmitter", Vector3.zero, enemy.transform).AddComponent<ParticleSystem>();
		var ai = enemy.AddComponent<Enemy>();
		ai.Projectile = enemyBolt.transform;
		ai.myRenderer = body;
		// Layers 0 and 8: 1 + 256 = 257, the ground and scenery plus the player; VisualLayerMask
		// keeps only layer 0.
		ai.Layermask = 1 << 0 | 1 << PlayerLayer;
		ai.VisualLayerMask = 1 << 0;
		ai.VisualMesh = looks.transform;
		ai.HealthOrb = orb.transform;
		ai.Gold = gold.transform;
		ai.GoldAmount = 50;

		// AccountManager reaches GameManager and MainMenu through GetComponent, so all three must
		// sit on this one object; both start disabled, and AccountManager enables GameManager once
		// a class is chosen.
		var managers = Make("GameManager");
		var game = managers.AddComponent<GameManager>();
		game.Mage = Hero("Mage", bolt.transform, weapons, skin, popup.transform);
		game.Archer = Hero("Archer", arrow.transform, weapons, skin, popup.transform);
		game.Skin = skin;
		game.enabled = false;
		var menu = managers.AddComponent<MainMenu>();
		menu.Skin = skin;
		menu.ControlsUI = Art("Controls", 800, 600);
		menu.enabled = false;
		Transform a1 = Make("SpawnA", new Vector3(15, 1, 15)).transform, b1 = Make("SpawnB", new Vector3(-15, 1, 15)).transform, c1 = Make("SpawnC", new Vector3(0, 1, -20)).transform;
		// Three waves of 2, 4 and 8 enemies: 2 at A, then 2 each at A and B, then 3 at A, 3 at B
		// and 2 at C.
		managers.AddComponent<WaveManager>().Waves = new[] { Wave(enemy, (a1, 2)), Wave(enemy, (a1, 2), (b1, 2)), Wave(enemy, (a1, 3), (b1, 3), (c1, 2)) };
		managers.AddComponent<AccountManager>();
		// PoolManager is told to preload four enemy copies.
		Preload(Make("PoolManager").AddComponent<PoolManager>(), (enemy.transform, 4));

		// Scenery.
		foreach (var x in new[] { -6f, 6f })
		{
			var torch = Make("Torch", new Vector3(x, 2, 6));
			torch.AddComponent<Light>();
			torch.AddComponent<LightFlicker>();
		}
		// Four kinematic, hidden pieces at the crate's position become the crate's explodedPrefab;
		// unlike the prefabs above, they stay active in the scene.
		var pieces = Make("CratePieces", new Vector3(5, 1, 5));
		for (int i = 0; i < 4; i++)
		{
			var piece = Make("Piece", new Vector3(5, 1, 5), pieces.transform);
			piece.AddComponent<Rigidbody>().isKinematic = true;
			piece.AddComponent<Renderer>().enabled = false;
		}
		// Make sets world positions, so the crate at (5, 1, 5) ends up one unit above its stack at
		// (5, 0, 5).
		var crate = Make("Crate", new Vector3(5, 1, 5), Make("CrateStack", new Vector3(5, 0, 5)).transform);
		Box(crate, Vector3.one);
		crate.AddComponent<ExplodeMesh>().explodedPrefab = pieces.transform;
		var fence = Make("Fence").AddComponent<ArrayModifier>();
		fence.Points = new[] { new Vector3(-10, 0, 12), new Vector3(0, 0, 14), new Vector3(10, 0, 12) }.Select(p => Make("FencePoint", p, fence.transform).transform).ToArray();
		fence.StartEnd = Make("Post", Vector3.zero, fence.transform).transform;
		fence.Middle = Make("Rail", Vector3.zero, fence.transform).transform;
		// Called last, once Points, StartEnd and Middle are all assigned.
		fence.CreateArray();
	}

	static GameObject Hero(string name, Transform main, List<Weapon> weapons, GUISkin skin, Transform popup)
	{
		var hero = Make(name, Vector3.up, tag: "Player", layer: PlayerLayer);
		Walker(hero, 5);
		hero.AddComponent<Health>().PopupPrefab = popup;
		hero.AddComponent<Mana>();
		var movement = hero.AddComponent<CharacterMovement>();
		movement.Skin = skin;
		movement.HealthBarTexture = Art("HealthBar", 8, 8);
		movement.MoneyIcon = Art("Money", 32, 32);
		var shooting = hero.AddComponent<CharacterShooting>();
		shooting.VisualMesh = Make("Mesh", Vector3.up, hero.transform).transform;
		// The main weapon carries only a prefab, with no icon, mana cost or upgrade, unlike the
		// weapons built by Arm.
		shooting.MainProjectile = new Weapon { Prefab = main };
		shooting.SecondaryProjectile = new Weapon();
		// Layers 0 and 9: 1 + 512 = 513, the ground and scenery plus enemies.
		shooting.Mask = 1 << 0 | 1 << EnemyLayer;
		var wheel = hero.AddComponent<WeaponSelection>();
		// Each hero gets its own copy of the list, so adding or removing on one wheel leaves the
		// other's list alone.
		wheel.Weapons = new List<Weapon>(weapons);
		wheel.Skin = skin;
		wheel.Background1 = Art("WheelShade", 800, 600);
		wheel.Background2 = Art("Wheel", 600, 600);
		wheel.Background3 = Art("WheelSlot", 600, 600);
		wheel.Pointer = Art("Pointer", 32, 32);
		// Placed at world (0, 13, 0), the camera's starting point, 12 above the hero it is
		// parented to.
		Make("Follow", new Vector3(0, 13, 0), hero.transform);
		// While inactive, the hero is hidden from GameObject.Find and the tag searches.
		hero.SetActive(false);
		return hero;
	}

	/// <summary>
	/// The position is a world position: it is set after the parent, and Transform converts it into
	/// the parent's space.
	/// </summary>
	static GameObject Make(string name, Vector3 position = default, Transform parent = null, string tag = "Untagged", int layer = 0)
	{
		var go = new GameObject(name) { tag = tag, layer = layer };
		go.transform.parent = parent;
		go.transform.position = position;
		return go;
	}

	/// <summary>
	/// Switched off straight after creation, so components added afterwards are not woken;
	/// Instantiate copies the inactive state, so copies also stay off until something activates
	/// them.
	/// </summary>
	static GameObject Prefab(string name, int layer, string tag = "Untagged")
	{
		var go = Make(name, tag: tag, layer: layer);
		go.SetActive(false);
		return go;
	}

	static Texture2D Art(string name, int width, int height) => new Texture2D(width, height) { name = name };

	static void Box(GameObject go, Vector3 size, bool trigger = false)
	{
		var box = go.AddComponent<Collider>();
		box.size = size;
		box.isTrigger = trigger;
	}

	/// <summary>A body 1.8 high whose agent keeps its centre 1 above the ground.</summary>
	static void Walker(GameObject go, float speed)
	{
		Box(go, new Vector3(1, 1.8f, 1));
		var agent = go.AddComponent<NavMeshAgent>();
		agent.speed = speed;
		agent.baseOffset = 1;
	}

	static Attack Shot(string name, int layer, float damage, float speed, float lifeTime, params Buff[] buffs)
	{
		// Every shot is an inactive prefab with a 0.4 box, a rigidbody without gravity, and a
		// child Sparks emitter whose 0.2-second particles serve as its death effect.
		var go = Prefab(name, layer);
		Box(go, Vector3.one * 0.4f);
		go.AddComponent<Rigidbody>().useGravity = false;
		var shot = go.AddComponent<Attack>();
		shot.Damage = damage;
		shot.Speed = speed;
		shot.LifeTime = lifeTime;
		shot.Buffs = buffs;
		var sparks = Make("Sparks", Vector3.zero, go.transform).AddComponent<ParticleSystem>();
		sparks.startLifetime = 0.2f;
		shot.DeathParticle = sparks;
		return shot;
	}

	static Attack Area(string name, float damage, float lifeTime, float knockBack, Vector3 growth)
	{
		var area = Shot(name, PlayerShot, damage, 0, lifeTime);
		// DestroyImmediate rather than the queued Destroy, so the box is already gone before
		// anything copies the prefab; areas find targets by overlap sphere instead.
		UnityEngine.Object.DestroyImmediate(area.collider);
		area.UseOverlapSphere = true;
		area.CollisionTimer = 0;
		area.DestroyOnCollision = -1;
		area.KnockBack = knockBack;
		// Areas hit only the enemy layer: 1 << 9 = 512.
		area.Mask = 1 << EnemyLayer;
		var grow = area.gameObject.AddComponent<IncreaseSizeByTime>();
		// Growth (1, 0, 1) gives an axis of about (0.707, 0, 0.707) at a speed of about 1.414;
		// growth (10, 10, 10) gives about (0.577, 0.577, 0.577) at about 17.32.
		grow.Axis = growth.normalized;
		grow.Speed = growth.magnitude;
		return area;
	}

	static Weapon Arm(Component prefab, float manaCost, bool unlocked, float cost, params Upgrade.Node[] nodes)
	{
		// Each weapon's prefab gains its own Upgrade; any slot without a given node gets the empty
		// node, with an empty type and no amounts, so all three slots are set, as for TripleArrow.
		var ug = prefab.gameObject.AddComponent<Upgrade>();
		var empty = new Upgrade.Node { Type = string.Empty, Amounts = new float[0] };
		ug.Upgrades = new Upgrade.NodeHolder
		{
			isUnlocked = unlocked, Cost = cost, About = "Unlocks " + prefab.name + ".", Icon = Art(prefab.name + "Icon", 64, 64),
			UpgradeA = nodes.ElementAtOrDefault(0) ?? empty, UpgradeB = nodes.ElementAtOrDefault(1) ?? empty, UpgradeC = nodes.ElementAtOrDefault(2) ?? empty,
		};
		ug.MenuBG = Art("MenuBG", 800, 600);
		ug.MenuLY = Art("MenuLY", 800, 600);
		ug.TextureA = Art("UpgradeA", 32, 32);
		ug.TextureB = Art("UpgradeB", 32, 32);
		ug.TextureC = Art("UpgradeC", 32, 32);
		// The weapon's icon is a second texture with the same name as the holder's icon, not the
		// same object.
		return new Weapon { Prefab = prefab.transform, Icon = Art(prefab.name + "Icon", 64, 64), ManaCost = manaCost, Ug = ug };
	}

	static Upgrade.Node Node(string type, string field, params float[] amounts) => new Upgrade.Node { Type = type, Field = field, Amounts = amounts };

	/// <summary>
	/// Each spawn point gets one entry holding the given enemy prefab and count.
	/// </summary>
	static WaveManager.Wave Wave(GameObject enemy, params (Transform point, int count)[] spawns) => new WaveManager.Wave
	{
		Spawns = spawns.Select(s => new WaveManager.Spawn { Point = s.point, Enemies = new[] { new WaveManager.Enemy { Prefab = enemy.transform, Count = s.count } } }).ToArray(),
	};

	/// <summary>Fills PoolManager's private inspector list of prefabs to preload.</summary>
	static void Preload(PoolManager pool, params (Transform prefab, int amount)[] entries)
	{
		// The field is private, hence NonPublic; its type is an array whose element type is read
		// at run time.
		var field = typeof(PoolManager).GetField("prefabs", BindingFlags.Instance | BindingFlags.NonPublic);
		var type = field.FieldType.GetElementType();
		var list = Array.CreateInstance(type, entries.Length);
		for (int i = 0; i < entries.Length; i++)
		{
			// true allows a non-public parameterless constructor; GetField without flags finds
			// only public fields, so prefab and preloadAmount must be public on the element type.
			var entry = Activator.CreateInstance(type, true);
			type.GetField("prefab").SetValue(entry, entries[i].prefab);
			type.GetField("preloadAmount").SetValue(entry, entries[i].amount);
			list.SetValue(entry, i);
		}
		// The new array replaces whatever the field held, so one call must list every prefab.
		field.SetValue(pool, list);
	}
}
