/*
 * Drives the Mage's weapons through typed commands and checks the results on its components, the
 * global save and pooled projectiles. Each test starts from the base class's fresh launch, mostly
 * through StartPlaying, and reaches weapons by slot index into WeaponSelection.Weapons.
 * Projectiles are spawned straight from their prefabs with PoolManager.Spawn. Catch redirects
 * spawned objects under a new parent so that Live can count the active ones by name. Time advances
 * only through the frames and wait commands, so each assert reads state after a known number of
 * frames or seconds.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The weapon wheel, the upgrade screen and its save, and the projectiles.</summary>
public class WeaponTests : Play
{
	static GameObject Mage => GameManager._Instance.Mage;
	/// <summary>
	/// The tests treat slot 0 as Fireball, 1 as FrostBolt and 7 as Vortex.
	/// </summary>
	static Weapon W(int i) => Mage.GetComponent<WeaponSelection>().Weapons[i];
	static CharacterShooting Shooting => Mage.GetComponent<CharacterShooting>();
	static GlobalSave Save => GameManager._GlobalSave;
	static Transform Enemy => GameManager._Instance.GetComponent<WaveManager>().Waves[0].Spawns[0].Enemies[0].Prefab;

	/// <summary>
	/// Everything is placed at height 1. Yaw turns the object about the vertical axis, so 0 faces
	/// +z and 180 faces -z.
	/// </summary>
	static Transform Spawn(Transform prefab, float x, float z, float yaw = 0) => PoolManager.Spawn(prefab, new Vector3(x, 1, z), Quaternion.Euler(0, yaw, 0));

	/// <summary>Spawned objects go under a parent of ours, so the test can list them.</summary>
	static Transform Catch() => PoolManager.GetInstance().GlobalParent = new GameObject("Shots").transform;

	/// <summary>
	/// Unity names instantiated copies with "(Clone)". The activeSelf filter leaves out despawned
	/// objects.
	/// </summary>
	static List<Transform> Live(Transform shots, string name) => shots.Cast<Transform>().Where(t => t.name == name + "(Clone)" && t.gameObject.activeSelf).ToList();

	/// <summary>Off the PlayerSpawn and back on between waves.</summary>
	static void OpenUpgrades() => Run("axis Horizontal 1", "wait 1", "axis Horizontal -1", "wait 1", "axis Horizontal 0");

	/// <summary>
	/// Holding WeaponSelect slows time to 0.05 and labels the hovered slot. Releasing the key picks
	/// that slot as the secondary weapon and restores a time scale of 1.
	/// </summary>
	[Fact]
	public void WheelPicksAnUnlockedWeaponAsSecondary()
	{
		StartPlaying();
		// Unlocked directly on the weapon's upgrade data, so the wheel will accept this slot.
		W(7).Ug.Upgrades.isUnlocked = true;
		// Vortex: the eighth slot, up and left of the centre (the angle folds past 180).
		Run("hold WeaponSelect", "mouse 343 161");
		var screen = Screen();
		Assert.Contains("VortexIcon", screen);
		Assert.Contains("Label (300,200,200,200) Vortex", screen);
		Assert.Contains("timeScale 0.05", screen);
		Run("release WeaponSelect");
		Assert.Same(W(7), Shooting.SecondaryProjectile);
		Assert.Equal(1, Time.timeScale);
	}

	[Fact]
	public void WheelIgnoresTheDeadZoneAndLockedSlots()
	{
		StartPlaying();
		// Kept so that each refused pick can be shown to leave the secondary weapon unchanged.
		var before = Shooting.SecondaryProjectile;
		// Fireball's slot but inside the dead zone; then ArrowStorm's slot, locked.
		foreach (var mouse in new[] { "mouse 415 263", "mouse 539 357" })
		{
			Run("hold WeaponSelect", mouse);
			// No label at the wheel's label rectangle means no slot is highlighted.
			Assert.DoesNotContain("Label (300,200,200,200)", Screen());
			Run("release WeaponSelect");
			Assert.Same(before, Shooting.SecondaryProjectile);
		}
	}

	[Fact]
	public void UpgradeScreenBuysLevelsAndAppliesThemOnEscape()
	{
		StartPlaying();
		Save.Money = 5000;
		// A pooled copy built before the purchase; the later Assert.False shows that Escape
		// destroys it, because a destroyed Unity object tests false.
		var idle = Spawn(W(0).Prefab, 0, 0);
		PoolManager.Despawn(idle);
		OpenUpgrades();
		Assert.Contains("FireballIcon", Screen());
		// Level I, then level II once the page has re-centred on level I.
		Run("click 400 300", "wait 0.5", "click 480 325", "key Escape");
		Assert.Equal(3000, Save.Money);
		Assert.Equal("1;-1;-1;1", Save.Upgrade0);
		// The save read back under save-bob must match the in-memory save, so the purchase is
		// written out as well as held.
		Assert.Equal("1;-1;-1;1", Prefs.Load("save-bob", new GlobalSave()).Upgrade0);
		Assert.False(idle);
		// A copy spawned after Escape carries 30, the level II entry of the 20, 30, 45, 60 damage
		// amounts.
		Assert.Equal(30, Spawn(W(0).Prefab, 0, 0).GetComponent<Attack>().Damage);
		var screen = Screen();
		// Escape leaves the upgrade screen for the between-waves prompt, with no menu background.
		Assert.Contains("Press Enter", screen);
		Assert.DoesNotContain("MenuBG", screen);
	}

	[Fact]
	public void LevelsAndUnlocksCostTheirPriceAndSellOnlyInOrder()
	{
		StartPlaying();
		Save.Money = 5000;
		OpenUpgrades();
		var damage = W(0).Ug.Upgrades.UpgradeA;
		Run("mouse 510 300");
		Assert.Contains("2500 NC\nUpgrades Fireball's damage to 45.", Screen());
		// Level III before level I: not sold (the page re-centres on it).
		Run("click 510 300", "wait 0.5");
		// A level that is not next in order changes neither the money nor the level.
		Assert.Equal((5000f, -1), (Save.Money, damage.CurrentAmount));
		// 499 is one short of level I's 500, so the click is refused. Exactly 500 is enough and
		// leaves 0.
		Save.Money = 499;
		Run("click 315 325");
		Assert.Equal((499f, -1), (Save.Money, damage.CurrentAmount));
		Save.Money = 500;
		Run("click 315 325");
		Assert.Equal((0f, 0), (Save.Money, damage.CurrentAmount));
		// All bought, with one damage amount: the button past the last still shows its price.
		damage.Amounts = new[] { 20f };
		W(0).Ug.Upgrades.UpgradeB.CurrentAmount = 2;
		Run("wait 0.5", "mouse 480 325");
		Assert.Contains("1500 NC\nGives Fireball damage.", Screen());
		// FrostBolt, locked: 800 to unlock.
		Save.Money = 799;
		// RightArrow moves to the next weapon's page, slot 1.
		Run("key RightArrow", "mouse 400 300");
		Assert.Contains("800 NC\nUnlocks FrostBolt.", Screen());
		Run("click 400 300");
		Assert.False(W(1).Ug.Upgrades.isUnlocked);
		Save.Money = 1000;
		Run("click 400 300");
		Assert.True(W(1).Ug.Upgrades.isUnlocked);
		// 1000 minus the 800 unlock price.
		Assert.Equal(200, Save.Money);
	}

	/// <summary>
	/// LeftArrow from Fireball's page wraps around to the last entry. The clicks near the right and
	/// left edges then step forward and back across that wrap.
	/// </summary>
	[Fact]
	public void UpgradePagesWrapOverTenEntries()
	{
		StartPlaying();
		OpenUpgrades();
		Run("key LeftArrow");
		Assert.Contains(") ArrowIcon", Screen());
		Run("click 775 300");
		Assert.Contains(") FireballIcon", Screen());
		Run("click 25 300");
		Assert.Contains(") ArrowIcon", Screen());
		Run("key RightArrow");
		Assert.Contains(") FireballIcon", Screen());
	}

	[Fact]
	public void RomanNumerals()
	{
		// Covers 0 as an empty string, every subtractive pair and the top value 3999. For example,
		// 1994 = M + CM + XC + IV.
		var numbers = new[] { 0, 1, 3, 4, 9, 14, 40, 49, 90, 400, 900, 1994, 3999 };
		Assert.Equal(new[] { "", "I", "III", "IV", "IX", "XIV", "XL", "XLIX", "XC", "CD", "CM", "MCMXCIV", "MMMCMXCIX" }, numbers.Select(Upgrade.ToRoman));
	}

	[Fact]
	public void UpgradesLoadFromTheSaveAtLogin()
	{
		PlayerPrefs.SetInt("tutorial", 1);
		// Upgrade2 is absent from the save, and the test expects it to come back as -1;-1;-1;0
		// after login.
		Prefs.Save("save-bob", new GlobalSave { Class = 0, Upgrade0 = "3;2;-1;1", Upgrade1 = "1;2;-1;1" });
		Player.Load(1);
		// The same clicks as Register, followed by two frames so that login can apply the save to
		// the prefabs.
		Run("click 150 75", "click 50 15", "type bob", "click 50 45", "type pw", "click 50 75", "frames 2");
		Attack fire = W(0).Prefab.GetComponent<Attack>(), frost = W(1).Prefab.GetComponent<Attack>();
		// Level IV of Fireball's damage runs past 20, 30, 45: 60.
		Assert.Equal((60f, 25f, 15f, 12f), (fire.Damage, fire.Speed, frost.Damage, frost.KnockBack));
		// FrostBolt is unlocked by its save string alone.
		Assert.True(W(1).Ug.Upgrades.isUnlocked);
		Assert.Equal("-1;-1;-1;0", Save.Upgrade2);
	}

	[Fact]
	public void ShotHitsForDamageAndExpires()
	{
		StartPlaying();
		var enemy = Spawn(Enemy, 0, 6);
		// One slot 8 shot flies from z 3 toward the enemy at z 6. The other, turned to 180, flies
		// away from it.
		var hit = Spawn(W(8).Prefab, 0, 3);
		var miss = Spawn(W(8).Prefab, 0, -2, 180);
		Run("frames 10");
		// A range rather than an exact value, since health is read a few frames after the hit.
		Assert.InRange(enemy.GetComponent<Health>().CurrentHealth, 38, 42);
		// A hit disables the collider at once. The object itself goes inactive only within the
		// next 0.3 s.
		Assert.False(hit.collider.enabled);
		Assert.True(miss.gameObject.activeSelf);
		// After 10 frames the miss is 2 to 4 units past its start at -2. It expires on its own
		// within the following 1.8 s.
		Assert.InRange(miss.position.z, -6, -4);
		Run("wait 0.3");
		Assert.False(hit.gameObject.activeSelf);
		Run("wait 1.8");
		Assert.False(miss.gameObject.activeSelf);
	}

	[Fact]
	public void PassThroughModes()
	{
		StartPlaying();
		var enemy = Spawn(Enemy, 0, 8).collider;
		var wall = GameObject.Find("Ground").GetComponent<Collider>();
		// Each tuple gives a DestroyOnCollision value and whether the collider stays on after
		// touching an agent and after touching the ground. 0 and -1 pass through both, 1 passes
		// only agents, and 2 passes neither.
		foreach (var (mode, agent, other) in new[] { (0, true, true), (1, true, false), (-1, true, true), (2, false, false) })
			foreach (var (target, keeps) in new[] { (enemy, agent), (wall, other) })
			{
				var shot = Spawn(W(8).Prefab, 0, 0).GetComponent<Attack>();
				// Zero damage keeps the enemy alive across every pass of the loop.
				shot.Damage = 0;
				shot.DestroyOnCollision = mode;
				shot.ProcessCollision(target);
				Assert.Equal(keeps, shot.collider.enabled);
			}
		// Passing through needs both colliders on.
		enemy.enabled = false;
		var last = Spawn(W(8).Prefab, 0, 0).GetComponent<Attack>();
		last.DestroyOnCollision = 0;
		last.ProcessCollision(enemy);
		Assert.False(last.collider.enabled);
	}

	[Fact]
	public void KnockBackPushesAndMinusOnePulls()
	{
		StartPlaying();
		var enemy = Spawn(Enemy, 0, 8);
		var agent = enemy.GetComponent<NavMeshAgent>();
		// A shot one unit to the enemy's left pushes the agent along +x at about 5.
		Spawn(W(8).Prefab, -1, 8).GetComponent<Attack>().ProcessCollision(enemy.collider);
		Assert.Equal(5, agent.velocity.x, 1);
		var ball = Spawn(W(8).Prefab, 2, 8);
		// A body that is not an agent is pushed through its rigidbody velocity instead, by the
		// same amount.
		Spawn(W(8).Prefab, 1, 8).GetComponent<Attack>().ProcessCollision(ball.collider);
		Assert.Equal(5, ball.rigidbody.velocity.x, 1);
		// The vortex (KnockBack -1) half a unit to the left pulls the enemy toward it.
		Spawn(W(7).Prefab, -0.5f, 8).GetComponent<Attack>().ProcessCollision(enemy.collider);
		Assert.True(agent.velocity.x < -1, "pulled: " + agent.velocity);
	}

	[Fact]
	public void ArrowStormRainsAroundTheMousePoint()
	{
		StartPlaying();
		var shots = Catch();
		// Aimed at the screen's corner, as far as the mouse reaches: every arrow still lands.
		Run("mouse 799 0");
		// The aim point is where the ray under the mouse meets the scene, within 100 units.
		Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out var aim, 100);
		// A fixed seed makes the scatter repeat from run to run.
		Random.seed = 7;
		// The spawner stands away from the player, whom the arrows launch from.
		var storm = Spawn(W(2).Prefab, 8, -8);
		Run("frames 12");
		var arrows = Live(shots, "FallingArrow");
		// After 12 frames there are 12 live arrows and the spawner has gone inactive.
		Assert.Equal(12, arrows.Count);
		Assert.False(storm.gameObject.activeSelf);
		Run("wait 4.8");
		// After 4.8 s every arrow rests near ground level within 5 of the aim point, and their
		// mean position is within 2 of it.
		Assert.All(arrows, a => Assert.InRange(Flat(a.position, aim.point), 0, 5));
		Assert.All(arrows, a => Assert.InRange(a.position.y, -0.5f, 0.5f));
		Assert.InRange(Flat(arrows.Aggregate(Vector3.zero, (sum, a) => sum + a.position) / 12, aim.point), 0, 2);
	}

	[Fact]
	public void FireShieldRingsThePlayer()
	{
		StartPlaying();
		var shots = Catch();
		var shield = Spawn(W(3).Prefab, 0, 0);
		Run("frames 4");
		var flames = Live(shots, "Flame");
		// Five flames at speed 40 whose velocities sum to almost zero, so they are spread evenly
		// around the centre.
		Assert.Equal(5, flames.Count);
		Assert.All(flames, f => Assert.Equal(40, f.rigidbody.velocity.magnitude, 1));
		Assert.True(flames.Aggregate(Vector3.zero, (sum, f) => sum + f.rigidbody.velocity).magnitude < 1);
		Run("wait 0.6");
		// A second ring 0.6 s later brings the count to 10. After 0.7 s more, the shield itself is
		// gone.
		Assert.Equal(10, Live(shots, "Flame").Count);
		Run("wait 0.7");
		Assert.False(shield.gameObject.activeSelf);
	}

	[Fact]
	public void TripleArrowFansThreeShots()
	{
		StartPlaying();
		var shots = Catch();
		Spawn(W(4).Prefab, 0, 0, 30);
		var arrows = Live(shots, "Arrow");
		// No frame runs, so the arrows exist as soon as the spawn returns. Spawned at yaw 30, they
		// face 15, 30 and 45, and each moves at 30 along its own forward.
		Assert.Equal(new[] { 15f, 30f, 45f }, arrows.Select(a => Mathf.Round(a.eulerAngles.y)).OrderBy(y => y));
		Assert.All(arrows, a => Assert.Equal(30, Vector3.Dot(a.rigidbody.velocity, a.forward), 1));
	}

	[Fact]
	public void TrapLocksManaAndGoesOffOnAnAgent()
	{
		StartPlaying();
		var shots = Catch();
		var trap = Spawn(W(5).Prefab, 0, 3);
		// While the trap is out, the maximum mana reads 80.
		Assert.Equal((80f, 1.5f), (Mana.GetMaxMana(), trap.localScale.x));
		var enemy = Spawn(Enemy, 0, 4);
		Run("frames 2");
		Assert.False(trap.gameObject.activeSelf);
		// Once the trap goes off, the maximum mana is 100 again and a single Blast appears at the
		// trap's spot.
		Assert.Equal(100, Mana.GetMaxMana());
		Assert.Equal(new Vector3(0, 1, 3), Assert.Single(Live(shots, "Blast")).position);
		// An agent touching at two points sets a trap off once.
		var touch = new ContactPoint { otherCollider = enemy.collider };
		// The collision is built by hand with the same contact twice.
		Spawn(W(5).Prefab, 10, 3).GetComponent<Trap>().OnCollisionEnter(new Collision { contacts = new[] { touch, touch } });
		Assert.Equal(2, Live(shots, "Blast").Count);
	}

	[Fact]
	public void AimedBoltSteersAndFacesItsFlightAndVortexGrows()
	{
		StartPlaying();
		Run("mouse 400 300");
		Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out var aim, 100);
		// Spawned facing +x (yaw 90).
		var bolt = Spawn(W(6).Prefab, 0, 0, 90);
		var vortex = Spawn(W(7).Prefab, -5, -5);
		Run("frames 30");
		// Unsteered it would be 5 units along x; it circles the aim point instead, facing its flight
		// (a frame behind the steering).
		var v = bolt.rigidbody.velocity;
		Assert.True(Flat(bolt.position, aim.point) < 3 && v.y == 0, "steered: " + bolt.position + " " + aim.point);
		Assert.True(Vector3.Angle(bolt.forward, v) < 15);
		// After 30 frames the vortex has grown to about 1.5 on x while y stays 1. A copy respawned
		// after a despawn starts again at 1.
		Assert.Equal((1.5f, 1f), (Mathf.Round(vortex.localScale.x * 10) / 10, vortex.localScale.y));
		PoolManager.Despawn(vortex);
		Assert.Equal(1, Spawn(W(7).Prefab, -5, -5).localScale.x, 1);
	}
}
