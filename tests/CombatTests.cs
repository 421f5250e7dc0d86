/*
 * Plays scene 1 through the player's text commands and checks combat state between them by reading
 * tagged objects, component fields and the printed screen. Each test begins with StartPlaying. It
 * then either takes the first two enemies from Wave1 or calls components such as Health.Damage and
 * Enemy.Debuff directly. Time moves with frames or wait: wait n runs round(n × 60) frames of
 * timeScale/60 each, so "wait 1.1" is 66 frames and 1.1 s of game time at timeScale 1. Where a
 * drop or damage roll matters, UnityEngine.Random.seed is set just before it, so the outcome
 * repeats.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Waves, enemies, debuffs, drops, damage, movement and HUD, death, pickups,
/// shooting and mana, played in scene 1.</summary>
public class CombatTests : Play
{
	/// <summary>
	/// Looked up on every use, so it always gives whichever object carries the Player tag at that
	/// moment.
	/// </summary>
	static GameObject Hero => GameObject.FindWithTag("Player");
	static GameObject[] Tagged(string tag) => GameObject.FindGameObjectsWithTag(tag);
	static Health Life(GameObject go) => go.GetComponent<Health>();
	/// <summary>
	/// Positions at height 1. The respawn asserts compare whole vectors against these, for example
	/// At(30, 30).
	/// </summary>
	static Vector3 At(float x, float z) => new Vector3(x, 1, z);

	/// <summary>Enter starts wave 1: two enemies at SpawnA.</summary>
	static GameObject[] Wave1()
	{
		// "key Return" itself runs one frame, in which only one enemy exists. The two extra frames
		// let the second one appear, as the first test shows step by step.
		Run("key Return", "frames 2");
		return Tagged("Enemy");
	}

	/// <summary>
	/// A single 1000-point hit is used as a sure kill. The clamp test expects health to stop at 0
	/// rather than go negative.
	/// </summary>
	static void Kill(GameObject enemy) => Life(enemy).Damage(1000);

	/// <summary>How many active objects have this name, as the `objects` command lists them.</summary>
	static int Count(string name)
	{
		// Player.Out is swapped for a StringWriter for just this one command and then put back, so
		// the listing is captured instead of printed.
		var keep = Player.Out;
		var list = new StringWriter();
		Player.Out = list;
		Run("objects");
		Player.Out = keep;
		// Lines are matched on the name followed by " [", the separator Command writes before the
		// tag. Because of this, a longer name that merely starts with the same text is not
		// counted.
		return list.ToString().Split('\n').Count(l => l.StartsWith(name + " ["));
	}

	/// <summary>
	/// Puts one of WeaponSelection.Weapons into the Fire2 slot. The tests use index 0, which makes
	/// Fireball(Clone), and index 5, which makes Trap(Clone).
	/// </summary>
	static void Arm(int weapon) => Hero.GetComponent<CharacterShooting>().SecondaryProjectile = Hero.GetComponent<WeaponSelection>().Weapons[weapon];

	[Fact]
	public void EnterSpawnsAWaveOneEnemyAFrameAndClearingItRaisesAndSavesTheWave()
	{
		StartPlaying();
		Assert.Contains("Press Enter to start Wave 1", Screen());
		Run("key Return");
		// The key's single frame has spawned one enemy; the second comes one frame later.
		Assert.Single(Tagged("Enemy"));
		Run("frames 1");
		var enemies = Tagged("Enemy");
		Assert.Equal(2, enemies.Length);
		Assert.Equal(2, WaveManager._EnemyCount);
		Assert.DoesNotContain("Press Enter", Screen());
		Kill(enemies[0]);
		// 1.1 s is long enough for a killed enemy to be counted off, as the drop test also
		// expects.
		Run("wait 1.1");
		Assert.Equal((1, 0), (WaveManager._EnemyCount, GameManager.CurrentWave));
		Kill(enemies[1]);
		Run("wait 1.1");
		// Once the last enemy is gone the counter reads -1, the same idle value the death test
		// expects. Wave and save have both moved on to 1.
		Assert.Equal((-1, 1, 1), (WaveManager._EnemyCount, GameManager.CurrentWave, GameManager._GlobalSave.Wave));
		// Reads the stored save for bob, so this checks what was written, not only the in-memory
		// _GlobalSave. A new GlobalSave is the fallback if nothing is stored.
		Assert.Equal(1, Prefs.Load("save-bob", new GlobalSave()).Wave);
		Assert.Contains("Press Enter to start Wave 2", Screen());
	}

	[Fact]
	public void WavesPastTheLastStackTheLastWaveWithEarlierOnes()
	{
		StartPlaying();
		// Setting the field directly skips straight to the fifth wave without playing the earlier
		// ones.
		GameManager.CurrentWave = 4;
		Assert.Contains("Press Enter to start Wave 5", Screen());
		// Wave index 4 of three: index 2 (8 enemies) for 4, then index 1 (4 enemies) for 1.
		Run("key Return", "frames 14");
		// 8 + 4 from the comment above. The tagged objects and the manager's counter must both
		// reach twelve.
		Assert.Equal(12, Tagged("Enemy").Length);
		Assert.Equal(12, WaveManager._EnemyCount);
		Assert.False(WaveManager._isSpawning);
	}

	[Fact]
	public void ShiftEnterReplaysThePreviousWaveNeverBelowTheFirst()
	{
		StartPlaying();
		Run("hold LeftShift");
		Assert.Contains("Press Enter to start Wave 1", Screen());
		Run("key Return", "frames 2", "release LeftShift");
		// Already at the first wave, the replay keeps CurrentWave at 0 rather than stepping below
		// it.
		Assert.Equal(0, GameManager.CurrentWave);
		var enemies = Tagged("Enemy");
		Assert.Equal(2, enemies.Length);
		foreach (var e in enemies) Kill(e);
		Run("wait 1.1", "hold LeftShift");
		// Clearing the wave raised CurrentWave to 1. With Shift held the prompt names the wave
		// that Enter will replay.
		Assert.Equal(1, GameManager.CurrentWave);
		Assert.Contains("Press Enter to start Wave 1", Screen());
		Run("key Return", "frames 2", "release LeftShift");
		// The replay stepped CurrentWave back from 1 to 0.
		Assert.Equal(0, GameManager.CurrentWave);
		enemies = Tagged("Enemy");
		Assert.Equal(2, enemies.Length);
		foreach (var e in enemies) Kill(e);
		Run("wait 1.1");
		// Replaying wave 1 and clearing it again leaves the game, and its save, at wave 2.
		Assert.Equal((1, 1), (GameManager.CurrentWave, GameManager._GlobalSave.Wave));
	}

	[Fact]
	public void EnemiesChaseShootInRangeAndHoldStillWhilePaused()
	{
		StartPlaying();
		var enemies = Wave1();
		// This enemy is moved to (0, 7) so it can shoot the hero. The other stays where it spawned
		// and is used to measure walking.
		enemies[0].transform.position = At(0, 7);
		Vector3 from = enemies[1].transform.position;
		float far = Vector3.Distance(from, Hero.transform.position);
		Run("wait 1.2");
		// Walks 3 a second toward the player (whom the shot knocks back a little).
		Assert.InRange(Vector3.Distance(from, enemies[1].transform.position), 3.5f, 3.7f);
		// The gap must shrink by more than 2, so the walk goes toward the hero and not just
		// anywhere.
		Assert.True(Vector3.Distance(enemies[1].transform.position, Hero.transform.position) < far - 2);
		// The shots cost the hero between 7 and 10 health over 1.2 s.
		Assert.InRange(Life(Hero).CurrentHealth, 90, 93);
		// One frame lets the pause take hold before positions are recorded.
		Run("key Escape", "frames 1");
		var still = enemies.Select(e => e.transform.position).ToArray();
		Run("frames 20");
		// Only x and z are compared; height is left out of the check.
		Assert.Equal(still.Select(p => (p.x, p.z)), enemies.Select(e => (e.transform.position.x, e.transform.position.z)));
	}

	[Fact]
	public void SlowAndFireDebuffsTintBurnAndExpire()
	{
		StartPlaying();
		var enemies = Wave1();
		// Both enemies are moved to (40, 40), away from the hero.
		foreach (var e in enemies) e.transform.position = At(40, 40);
		Enemy slow = enemies[0].GetComponent<Enemy>(), fire = enemies[1].GetComponent<Enemy>();
		// The fields are a kind, a factor or amount, and seconds. "speed,2,0.5" divides the base
		// speed of 3 by 2, giving 1.5, for half a second.
		slow.Debuff("speed,2,0.5");
		fire.Debuff("fire,10,1");
		Assert.Equal(1.5f, slow.GetComponent<NavMeshAgent>().speed);
		// The material before any tint, kept so the end of the test can compare by reference.
		Material skin = slow.myRenderer.sharedMaterial;
		Run("wait 0.4");
		Material tinted = slow.myRenderer.sharedMaterial;
		Color blue = slow.myRenderer.material.color, red = fire.myRenderer.material.color;
		// The slowed enemy is tinted blue and the burning one red.
		Assert.True(blue.b > 0.9f && blue.r < 0.5f && red.r > 0.9f && red.b < 0.5f);
		// After 0.4 s the burn has taken 42 to 55 of 100 health.
		Assert.InRange(Life(fire.gameObject).CurrentHealth, 45, 58);
		Run("wait 0.3");
		// At 0.7 s the half-second slow is over: speed is back to 3 and the modifier to 1.
		Assert.Equal((3f, 1f), (slow.GetComponent<NavMeshAgent>().speed, slow.SpeedModifier));
		Run("wait 0.4");
		// The burn stops once its time is over.
		float burnt = Life(fire.gameObject).CurrentHealth;
		Run("wait 0.3");
		Assert.Equal(burnt, Life(fire.gameObject).CurrentHealth);
		// Settled on the skin again: the tinted copy is destroyed and no copy is made each frame,
		// so an object made ten frames later is the next one made.
		Run("wait 2");
		Assert.True(skin == slow.myRenderer.sharedMaterial && !tinted);
		// This relies on each new Material's hash code being one more than the previous one made.
		// next + 1 afterwards therefore means the game created no Material during those ten
		// frames.
		int next = new Material().GetHashCode();
		Run("frames 10");
		Assert.Equal(next + 1, new Material().GetHashCode());
	}

	[Fact]
	public void AReappliedDebuffKeepsTheLongerTime()
	{
		StartPlaying();
		var enemy = Wave1()[0].GetComponent<Enemy>();
		var nav = enemy.GetComponent<NavMeshAgent>();
		enemy.transform.position = At(40, 40);
		enemy.Debuff("speed,2,1");
		Run("wait 0.5");
		// At 0.5 s the stronger factor applies at once (3 / 4 = 0.75). Its 0.2 s would end at 0.7
		// s, but the first debuff runs to 1.0 s.
		enemy.Debuff("speed,4,0.2");
		Assert.Equal(0.75f, nav.speed);
		Run("wait 0.3");
		// At 0.8 s the slow is still there, because the later end of 1.0 s was kept.
		Assert.Equal(0.75f, nav.speed);
		// Reapplied at 0.8 s for 1 s, the end moves out to 1.8 s.
		enemy.Debuff("speed,4,1");
		Run("wait 0.6");
		Assert.Equal(0.75f, nav.speed);
		Run("wait 0.5");
		// At 1.9 s the slow has ended and speed is back to 3.
		Assert.Equal(3f, nav.speed);
	}

	[Fact]
	public void AKilledEnemyDropsGoldDespawnsAndCountsDown()
	{
		StartPlaying();
		var enemies = Wave1();
		// Seed 2 makes this first drop gold worth 50.
		UnityEngine.Random.seed = 2;
		Kill(enemies[0]);
		var gold = Assert.Single(Tagged("Gold"));
		Assert.Equal(enemies[0].transform.position, gold.transform.position);
		Assert.Equal(50, gold.GetComponent<Gold>().GetValue());
		// The collider is disabled right away, while the object itself stays active until the wait
		// below.
		Assert.False(enemies[0].GetComponent<Collider>().enabled);
		Run("wait 1.1");
		Assert.False(enemies[0].activeSelf);
		Assert.Equal(1, WaveManager._EnemyCount);
		// A health orb one drop in five.
		var ai = enemies[1].GetComponent<Enemy>();
		// Drop is called directly on a living enemy. Each call adds one gold, so 50 calls plus the
		// first kill give 51. Orbs at one in five would average 10; 6 to 15 allows for chance.
		for (int i = 0; i < 50; i++) ai.Drop();
		Assert.Equal(51, Tagged("Gold").Length);
		Assert.InRange(Tagged("HealthOrb").Length, 6, 15);
	}

	[Fact]
	public void DamageAndHealingShowAPopupThatRisesAndFades()
	{
		StartPlaying();
		Wave1();
		var health = Life(Hero);
		health.Damage(20);
		// Damage varies, so the loss is measured rather than assumed to be 20.
		float lost = 100 - health.CurrentHealth;
		Assert.InRange(lost, 18, 22);
		var popup = GameObject.Find("Popup(Clone)");
		// The popup shows the loss with a minus sign at screen centre (0.5, 0.5).
		Assert.Contains("GUIText (0.5, 0.5) -" + lost, Screen());
		float y = popup.transform.position.y;
		Run("wait 0.5");
		Assert.True(popup.transform.position.y > y);
		Assert.InRange(popup.GetComponent<GUIText>().material.color.a, 0.5f, 0.8f);
		Run("wait 1.1");
		// 1.6 s after the hit the popup is gone.
		Assert.False(popup.activeSelf);
		health.Damage(-10);
		float healed = health.CurrentHealth - (100 - lost);
		// A heal of 10 varies just as damage does, and the popup shows it with a plus sign.
		Assert.InRange(healed, 9, 11);
		Assert.Equal("+" + healed, GameObject.Find("Popup(Clone)").GetComponent<GUIText>().text);
	}

	[Fact]
	public void DamageVariesTenPercentIsClampedAndDeathIsHandledOnce()
	{
		StartPlaying();
		var enemy = Wave1()[0];
		var health = Life(Hero);
		UnityEngine.Random.seed = 3;
		// Each of 40 rounds deals 20 and then heals 1000. The heal must clamp at 100, so every
		// round starts from full. Seed 3 makes the set of losses repeatable, and all five whole
		// values from 18 to 22 (20 ± 10%) appear.
		var seen = Enumerable.Range(0, 40).Select(_ =>
		{
			health.Damage(20);
			float d = 100 - health.CurrentHealth;
			health.Damage(-1000);
			Assert.Equal(100, health.CurrentHealth);
			return d;
		}).Distinct().OrderBy(d => d).ToArray();
		Assert.Equal(new float[] { 18, 19, 20, 21, 22 }, seen);
		Kill(enemy);
		// A second kill on a dead enemy. Afterwards there is still one gold and the counter fell
		// only once.
		Kill(enemy);
		Assert.Equal(0, Life(enemy).CurrentHealth);
		Run("wait 1.1");
		Assert.Single(Tagged("Gold"));
		Assert.Equal(1, WaveManager._EnemyCount);
	}

	[Fact]
	public void AxesMoveThePlayerWhoHealsBetweenWavesAndTheHudShowsIt()
	{
		StartPlaying();
		var s = Screen();
		// The money label is followed by "NC". Both bars start at x 400: health has width -393 and
		// grows to the left, mana has +393 and grows to the right at alpha 0.75.
		Assert.Contains("Label (760,10,40,50) 0 NC", s);
		Assert.Contains("Texture (400,583,-393,10) HealthBar", s);
		Assert.Contains("Texture (400,583,393,10) HealthBar alpha=0.75", s);
		Assert.Contains("saturation 1", s);
		// Half a second on both axes moves the hero about 1.6 to 2 along +x and -z. The axes are
		// zeroed so later waits do not move it.
		Run("axis Horizontal 1", "axis Vertical -1", "wait 0.5", "axis Horizontal 0", "axis Vertical 0");
		Assert.InRange(Hero.transform.position.x, 1.6f, 2f);
		Assert.InRange(Hero.transform.position.z, -2f, -1.6f);
		var health = Life(Hero);
		health.Damage(75);
		GameManager._GlobalSave.Money = 1234;
		Mana.SetMana(60);
		s = Screen();
		float h = health.CurrentHealth;
		Assert.InRange(h, 18, 35);
		// Saturation is health × 2 / 100, so 25 health gives 0.5. The health bar width is -393 × h
		// / 100, which is -98.3 for h = 25.
		Assert.Contains("saturation " + (h * 2 / 100f).ToString("0.##"), s);
		Assert.Contains("Texture (400,583," + (-393f * (h / 100f)).ToString("0.#") + ",10) HealthBar", s);
		// The mana bar is 393 × mana / 100, so 60 mana gives 235.8.
		Assert.Contains("Texture (400,583," + (393 * Mana.GetMana() / 100).ToString("0.#") + ",10) HealthBar", s);
		Assert.Contains("1234 NC", s);
		Run("wait 0.5");
		// With no wave running, the hero regains 45 to 55 health in half a second.
		Assert.InRange(health.CurrentHealth - h, 45, 55);
	}

	[Fact]
	public void PlayerDeathSlowsTimeCountsOnceClearsTheWaveAndRespawnsNearby()
	{
		StartPlaying();
		Wave1();
		// Moved to (25, 25), so the respawn check later can tell it apart from the point at (30,
		// 30).
		Hero.transform.position = At(25, 25);
		Run("frames 1");
		// A knockback is still pushing the hero when it dies.
		Hero.GetComponent<NavMeshAgent>().velocity = new Vector3(5, 0, 5);
		Vector3 fell = Hero.transform.position;
		Random.seed = 3;
		Life(Hero).Damage(1000);
		// The second kill is deliberate; Deaths must still be 1.
		Life(Hero).Damage(1000);
		var s = Screen();
		Assert.Contains("timeScale 0.025", s);
		Assert.Contains("saturation -0.5", s);
		Assert.InRange(Camera.main.transform.position.y, 7, 9);
		Assert.Equal(1, GameManager._GlobalSave.Deaths);
		// The camera reaches the shake's first target, drawn after the damage's and the camera's
		// own draws, within its one to two seconds.
		Random.seed = 3;
		// Replays the seed's sequence and skips the five draws the comment above accounts for. The
		// next two draws are the x and z offsets, within ±20 of where the hero fell.
		for (int i = 0; i < 5; i++) Random.Range(0f, 1f);
		Vector3 target = fell + new Vector3(Random.Range(-20f, 20f), 0, Random.Range(-20f, 20f));
		float closest = float.MaxValue;
		// 130 frames is about 2.2 s of frames. Over them the camera must come within 0.5 of the
		// target as measured by Flat.
		for (int i = 0; i < 130; i++, Run("frames 1"))
			closest = System.Math.Min(closest, Flat(Camera.main.transform.position, target));
		Assert.InRange(closest, 0, 0.5f);
		Run("wait 3");
		Assert.Equal(1, GameManager._GlobalSave.Deaths);
		Assert.Empty(Tagged("Enemy"));
		Assert.Equal((-1, 0), (WaveManager._EnemyCount, GameManager.CurrentWave));
		Assert.Equal(At(30, 30), Hero.transform.position);
		Assert.Equal((100f, 1f, false), (Life(Hero).CurrentHealth, Time.timeScale, GameManager.isFreezed));
		// Mana is full again and still refills 12 a second.
		Assert.Equal(100, Mana.GetMana());
		Mana.SetMana(50);
		Run("wait 0.5");
		// Refill at 12 a second for 0.5 s is 6, so 50 becomes about 56.
		Assert.InRange(Mana.GetMana(), 55.5f, 56.5f);
		// The hero has not moved, since no axis is held.
		Assert.Equal(At(30, 30), Hero.transform.position);
	}

	[Fact]
	public void WalkingIntoAHealthOrbHealsTenAndIntoGoldAddsItsValue()
	{
		StartPlaying();
		var enemies = Wave1();
		// Killed at (2, 0), so the drops lie on the hero's path along +x.
		enemies[0].transform.position = At(2, 0);
		var health = Life(Hero);
		health.Damage(50);
		float hurt = health.CurrentHealth;
		// Seed 1 makes this kill drop a health orb as well as gold.
		UnityEngine.Random.seed = 1;
		Kill(enemies[0]);
		Assert.Single(Tagged("HealthOrb"));
		Run("axis Horizontal 1", "wait 0.4", "axis Horizontal 0");
		// The orb's heal of 10 varies like any heal, hence the range 9 to 11.
		Assert.InRange(health.CurrentHealth - hurt, 9, 11);
		Assert.InRange(GameManager._GlobalSave.Money, 45, 55);
		Assert.Empty(Tagged("HealthOrb"));
		Assert.Empty(Tagged("Gold"));
	}

	[Fact]
	public void AimFollowsTheStickFire1RepeatsAfterItsDelayAndFire2SpendsMana()
	{
		StartPlaying();
		// The mouse is parked while the gamepad stick is pushed right for 1.5 s. Afterwards the
		// hero must face +x.
		Run("mouse 700 300", "axis Gamepad Horizontal 1", "wait 1.5", "axis Gamepad Horizontal 0");
		Assert.True(Hero.transform.forward.x > 0.95f);
		// Hold, the 19 frames and the release together run 21 frames, and Fire1 must fire exactly
		// twice in them.
		Run("hold Fire1", "frames 19", "release Fire1");
		Assert.Equal(2, Count("MagicBolt(Clone)"));
		// The bolt travels along the aim at more than 15 on x.
		Assert.True(GameObject.Find("MagicBolt(Clone)").GetComponent<Rigidbody>().velocity.x > 15);
		Arm(0);
		Run("key Fire2");
		// The fireball's cost, less one frame of refill, leaves 85 to 86 mana.
		Assert.InRange(Mana.GetMana(), 85, 86);
		Assert.Equal(1, Count("Fireball(Clone)"));
		// The mouse past the ground's edge, where its ray hits nothing: the aim holds.
		Hero.transform.position = At(45, 0);
		Run("wait 1", "mouse 799 300", "wait 1");
		Assert.True(Hero.transform.forward.x > 0.95f);
	}

	[Fact]
	public void ManaRefillsTwelveASecondUpToTheCapThatATrapLowers()
	{
		StartPlaying();
		var enemies = Wave1();
		Arm(5);
		Run("key Fire2");
		var trap = GameObject.Find("Trap(Clone)");
		// The trap leaves 70 to 70.5 mana and lowers the maximum to 80.
		Assert.InRange(Mana.GetMana(), 70, 70.5f);
		Assert.Equal(80, Mana.GetMaxMana());
		Run("wait 1");
		// One second of refill at 12 would reach 82, but the lowered maximum holds mana at 80.
		Assert.Equal(80, Mana.GetMana());
		// An enemy is placed on the trap. Two frames later the trap is spent and the maximum is
		// 100 again.
		enemies[0].transform.position = trap.transform.position;
		Run("frames 2");
		Assert.False(trap.activeSelf);
		Assert.Equal(100, Mana.GetMaxMana());
		Run("wait 0.5");
		// 80 + 0.5 × 12 = 86.
		Assert.InRange(Mana.GetMana(), 86, 86.5f);
	}

	[Fact]
	public void Fire2IsRefusedWhenManaIsShortAndRefillStopsAtTheMaximum()
	{
		StartPlaying();
		Run("mouse 400 0", "wait 0.2");
		Assert.Equal(100, Mana.GetMana());
		Arm(0);
		// Each "key Fire2" runs one frame, so there is almost no refill between shots.
		for (int i = 0; i < 7; i++) Run("key Fire2");
		// The seventh shot is refused: mana stays short of its cost and is not spent.
		Assert.InRange(Mana.GetMana(), 10, 15);
		// Six fireballs from 100 mana: the seventh attempt made none.
		Assert.Equal(6, Count("Fireball(Clone)"));
	}
}
