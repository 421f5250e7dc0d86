/*
 * Plays the menus, scene 0 and scene 2 through the same commands and checks the screen text,
 * GameManager state and what reaches PlayerPrefs. Most steps are clicks at fixed coordinates
 * inside the GUI rectangles the screen prints; a click means different things on different
 * screens. Tests either load scene 1 and log in or register themselves, start from StartPlaying,
 * or call SavedArcher, which writes an account and a save first. NewRun stands for restarting the
 * program, so anything a test checks after it must have been saved.
 */
using System.Diagnostics;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// The credits, accounts and saves, the pause menu and its screens, and the scene-2 tests, played
/// through the stand-in's player.
/// </summary>
public class MenuTests : Play
{
	/// <summary>
	/// (50, 15) and (50, 45) focus the name and password fields, each followed by a type command.
	/// (50, 75) falls inside the Login button at (0, 60, 100, 30).
	/// </summary>
	static void LogIn(string user, string password = "pw") => Run("click 50 15", "type " + user, "click 50 45", "type " + password, "click 50 75");
	/// <summary>
	/// Gives null when no save has been written for the user.
	/// </summary>
	static GlobalSave Disk(string user = "bob") => Prefs.Load<GlobalSave>("save-" + user, null);
	static GameManager Game => GameManager._Instance;

	/// <summary>The program started again: a fresh world, the PlayerPrefs read back from their file.</summary>
	static void NewRun()
	{
		Player.Reset();
		// Saved first, so the file holds every key set so far before it is read back.
		PlayerPrefs.Save();
		PlayerPrefs.path = PlayerPrefs.path;
		Player.Load(1);
	}

	/// <summary>Logs in "ann", whose save holds the Archer at wave 3 with 300 gold, last near the far respawn point.</summary>
	static void SavedArcher()
	{
		// Marks the controls screen as already seen. The controls test shows the first opening
		// sets this key to 1.
		PlayerPrefs.SetInt("tutorial", 1);
		Prefs.Save("user-ann", new Login.User { username = "ann", password = "pw" });
		// Stored wave 2 shows as "Wave 3", because the prompt is one higher. (27, 1, 26) is
		// nearest the respawn point at (30, 30).
		Prefs.Save("save-ann", new GlobalSave { Class = 1, Wave = 2, Money = 300, Position = new Vector3(27, 1, 26) });
		Player.Load(1);
		LogIn("ann");
	}

	[Fact]
	public void CreditsShowBothScreensInTurnThenLoadTheGame()
	{
		Player.Load(0);
		// Time nearly stopped: the credits and their sparks run on real time.
		Time.timeScale = 0.0001f;
		var sparks = GameObject.Find("Sparks").GetComponent<ParticleSystem>();
		Run("frames 5");
		float from = sparks.time, stepped = 0;
		// Each phase once, in order: f a fade, 1 or 2 that credits screen at full, L the login form.
		var seen = "";
		// Samples up to 80 times, 14 frames apart, until the login form appears. A phase is added
		// only when it differs from the last one recorded.
		for (int i = 0; i < 80 && !seen.EndsWith("L"); i++)
		{
			var s = Screen();
			// The pattern matches an alpha of "0." not followed by "00", that is, a partly faded
			// draw.
			var phase = s.Contains("Login") ? "L" : s.Contains("credits1\n") ? "1" : s.Contains("credits2\n") ? "2" : Regex.IsMatch(s, @"alpha=0\.(?!00)") ? "f" : "";
			if (!seen.EndsWith(phase)) seen += phase;
			// The fifth sample comes 4 × 14 = 56 frames after the first, about 0.93 s of real
			// time. At timeScale 0.0001 scaled time would barely have moved, so 0.4 to 1.5 shows
			// the sparks follow real time.
			if (i == 4) stepped = sparks.time - from;
			Run("frames 14");
		}
		Assert.Equal("f1f2fL", seen);
		Assert.InRange(stepped, 0.4f, 1.5f);
	}

	[Fact]
	public void AnAccountLogsOutAndInLastsBetweenRunsAndCanBeDeleted()
	{
		Player.Load(1);
		Register("bob");
		Assert.Contains("Hi bob!", Screen());
		// The stored password is not the typed one.
		Assert.NotEqual("pw", Prefs.Load<Login.User>("user-bob", null).password);
		// Logout, then Login with the fields still filled in.
		Run("click 50 45", "click 50 75");
		Assert.Contains("Hi bob!", Screen());
		// The account must survive the restart to log in again.
		NewRun();
		LogIn("bob");
		Assert.Contains("Hi bob!", Screen());
		// Delete profile, then Login.
		Run("click 150 45", "click 50 75");
		Assert.Contains("User doesn't exist.", Screen());
	}

	[Fact]
	public void UnknownUsersWrongPasswordsAndTakenNamesAreRefused()
	{
		Player.Load(1);
		LogIn("eve");
		Assert.Contains("User doesn't exist.", Screen());
		// On the login form, (150, 75) registers eve. (50, 75) then logs in, and (50, 45), now
		// Logout, leaves the form ready for the password check.
		Run("click 150 75", "click 50 75", "click 50 45");
		Assert.DoesNotContain("User doesn't exist.", Screen());
		Run("click 50 45", "type x", "click 50 75");
		Assert.Contains("Wrong password.", Screen());
		// Registering eve a second time.
		Run("click 150 75", "click 50 75");
		Assert.Contains("User already exists.", Screen());
	}

	[Fact]
	public void ANewAccountPicksItsClassAndPlaysIt()
	{
		PlayerPrefs.SetInt("tutorial", 1);
		Player.Load(1);
		Register("bob");
		// On the class choice, (150, 75) picks the Archer (class 1). Two frames let the game
		// start.
		Run("click 150 75", "frames 2");
		Assert.Equal(1, GameManager._GlobalSave.Class);
		Assert.True(Game.Archer.activeSelf && !Game.Mage.activeSelf);
		var s = Screen();
		Assert.Contains("RESUME", s);
		Assert.DoesNotContain("Hi bob!", s);
	}

	[Fact]
	public void ASavedAccountSkipsTheClassChoiceAndResumesItsProgress()
	{
		SavedArcher();
		// The game opens on the pause menu, so Escape closes it to show the HUD.
		Run("frames 2", "key Escape");
		var s = Screen();
		Assert.DoesNotContain("Mage", s);
		Assert.Contains("Press Enter to start Wave 3", s);
		Assert.Contains("300 NC", s);
		Assert.True(Game.Archer.activeSelf && !Game.Mage.activeSelf);
		// Its account was saved with the password itself, which the login replaced with a hash.
		Assert.NotEqual("pw", Prefs.Load<Login.User>("user-ann", null).password);
		var at = Game.Archer.transform.position;
		// Back at the respawn point nearest to where it was saved.
		Assert.Equal((30f, 30f), (at.x, at.z));
	}

	[Fact]
	public void StartingAWaveWritesTheSaveThatTheNextRunReads()
	{
		StartPlaying();
		// The hero walks right first, so the saved x of 1 to 5 reflects a real move.
		Run("axis Horizontal 1", "wait 0.5", "axis Horizontal 0", "key Return");
		var saved = Disk();
		Assert.Equal(0, saved.Class);
		Assert.InRange(saved.Position.x, 1, 5);
		NewRun();
		LogIn("bob");
		Run("frames 2");
		// The saved class is reused, so no class choice is shown.
		Assert.DoesNotContain("Archer", Screen());
		Assert.True(Game.Mage.activeSelf);
	}

	[Fact]
	public void ClosingTheUpgradeScreenWritesTheSave()
	{
		StartPlaying();
		// Off the PlayerSpawn and back onto it.
		Run("axis Horizontal 1", "wait 0.6", "axis Horizontal -1", "wait 0.6", "axis Horizontal 0");
		// MenuBG on screen means stepping back onto the spawn opened the upgrade screen, and
		// nothing has been saved yet.
		Assert.Contains("MenuBG", Screen());
		Assert.Null(Disk());
		Run("key Escape");
		// Escape both writes the upgrades and closes the screen without opening the pause menu.
		Assert.Equal("-1;-1;-1;1", Disk().Upgrade0);
		Assert.DoesNotContain("RESUME", Screen());
	}

	[Fact]
	public void EscapeOrLosingFocusPausesInTheMenuAndResumeGoesBack()
	{
		StartPlaying();
		Run("key Escape");
		Assert.Contains("timeScale 0.0001", Screen());
		Run("key Escape");
		var s = Screen();
		Assert.DoesNotContain("RESUME", s);
		Assert.Contains("timeScale 1", s);
		// Losing focus opens the pause menu. Hovering (200, 310) there shows this hint.
		Run("focus 0", "mouse 200 310");
		Assert.Contains("Get back into battle!", Screen());
		Run("key Return");
		Assert.DoesNotContain("RESUME", Screen());
		Assert.False(GameManager.isFreezed);
	}

	[Fact]
	public void LosingFocusBeforeLoginOpensNoMenu()
	{
		Player.Load(1);
		Run("focus 0");
		// Before login, losing focus leaves time running.
		Assert.Contains("timeScale 1", Screen());
	}

	[Fact]
	public void TheFooterBackStepsUpOneScreenAtATime()
	{
		StartPlaying();
		// From the pause menu, (200, 345) opens the options and then, clicked again, the graphics
		// screen.
		Run("key Escape", "click 200 345", "click 200 345");
		Assert.Contains("Apply & Save", Screen());
		// (170, 560) is the footer's back button.
		Run("click 170 560");
		Assert.Contains("GAME OPTIONS", Screen());
		Run("click 170 560", "click 170 560");
		Assert.Contains("RESUME", Screen());
	}

	[Fact]
	public void GraphicsApplyOnRightControlAndComeBackNextRun()
	{
		StartPlaying();
		// (200, 135) hovers the resolution row. Three steps right and one left show 1280x720, but
		// nothing applies until RightControl.
		Run("key Escape", "click 200 345", "click 200 345", "mouse 200 135", "key RightArrow", "key RightArrow", "key RightArrow", "key LeftArrow");
		Assert.Contains("1280x720", Screen());
		Assert.Equal(800, UnityEngine.Screen.width);
		Run("key RightControl");
		Assert.Equal(1280, UnityEngine.Screen.width);
		// The next run starts on the display's first mode; the last line leaves it so for other tests.
		UnityEngine.Screen.SetResolution(800, 600, false);
		NewRun();
		// The applied resolution came back from the saved settings after the restart.
		Assert.Equal(1280, UnityEngine.Screen.width);
		UnityEngine.Screen.SetResolution(800, 600, false);
		// Saved on a display with more modes: this one's first mode.
		Prefs.Save("Settings", new MainMenu.setting { currentResolution = 5 });
		NewRun();
		LogIn("bob");
		Run("click 50 75", "frames 2", "click 200 345", "click 200 345");
		Assert.Contains("800x600", Screen());
	}

	[Fact]
	public void ArrowsChangeOnlyTheHoveredRowAndTheFooterButtonApplies()
	{
		StartPlaying();
		// (200, 195) hovers the vsync row and turns it On. The second RightArrow, with the mouse
		// at (100, 50), hovers no row, so the resolution stays 800x600.
		Run("key Escape", "click 200 345", "click 200 345", "mouse 200 195", "key RightArrow", "mouse 100 50", "key RightArrow");
		var s = Screen();
		Assert.Contains("(410,180,60,30) On", s);
		Assert.Contains("800x600", s);
		Assert.Equal(0, QualitySettings.vSyncCount);
		Assert.False(PlayerPrefs.HasKey("Settings"));
		// (400, 560) is the footer button: only it applies vsync and writes Settings.
		Run("click 400 560");
		Assert.Equal(1, QualitySettings.vSyncCount);
		Assert.True(PlayerPrefs.HasKey("Settings"));
	}

	[Fact]
	public void DeleteSaveWritesAFreshSaveAndReturnsToTheLogin()
	{
		SavedArcher();
		Run("click 200 345", "click 200 315", "click 200 315");
		var saved = Disk("ann");
		// Class -1 means no class chosen, so the next login asks again.
		Assert.Equal((-1, 0, 0f), (saved.Class, saved.Wave, saved.Money));
		Assert.False(Game.Archer.activeSelf);
		var s = Screen();
		Assert.Contains("TextField (0,0,200,30) ann", s);
		Assert.DoesNotContain("Delete save", s);
		Run("click 50 75");
		// (50, 75) logs ann in, and the class choice appears.
		Assert.Contains("Archer", Screen());
		Run("click 150 75", "frames 2");
		s = Screen();
		Assert.Contains("RESUME", s);
		Assert.Contains("timeScale 0.0001", s);
		// The fresh save puts the hero at the origin; it stands on the ground, its centre 1 above.
		Assert.Equal(new Vector3(0, 1, 0), Game.Archer.transform.position);
	}

	[Fact]
	public void TheControlsShowOnTheFirstOpeningOnlyAndFromOptions()
	{
		Player.Load(1);
		Register("bob");
		// On the class choice, (50, 75) picks the Mage. With "tutorial" unset, the controls screen
		// opens and sets it.
		Run("click 50 75");
		Assert.Contains("Controls", Screen());
		Assert.Equal(1, PlayerPrefs.GetInt("tutorial"));
		Run("key Escape", "key Escape");
		Assert.DoesNotContain("Controls", Screen());
		// In the options, (200, 375) opens the controls again.
		Run("click 200 345", "click 200 375");
		Assert.Contains("Controls", Screen());
		Run("click 170 560");
		Assert.Contains("GAME OPTIONS", Screen());
	}

	[Fact]
	public void LogoutDespawnsTheWaveSavesAndReturnsToTheLoginToResumeFrom()
	{
		StartPlaying();
		Run("key Return", "frames 3", "axis Horizontal 1", "wait 0.5", "axis Horizontal 0");
		Assert.NotEmpty(GameObject.FindGameObjectsWithTag("Enemy"));
		// In the pause menu, (200, 375) is the logout.
		Run("key Escape", "click 200 375");
		Assert.Empty(GameObject.FindGameObjectsWithTag("Enemy"));
		Assert.InRange(Disk().Position.x, 1, 5);
		Assert.False(Game.Mage.activeSelf);
		var s = Screen();
		Assert.Contains("Button (0,60,100,30) Login", s);
		Assert.DoesNotContain("LOGOUT", s);
		// Back on the login screen, losing focus opens no menu.
		Run("focus 0");
		Assert.DoesNotContain("RESUME", Screen());
		// The fields are still filled in, so Login resumes the save that was just written.
		Run("click 50 75", "frames 2", "key Escape");
		Assert.Contains("Press Enter to start Wave 1", Screen());
		Assert.True(Game.Mage.activeSelf);
	}

	[Fact]
	public void LimitFPSStepsTheCapByTenAndHoldsFramesToIt()
	{
		Player.Load(2);
		Assert.Contains("Max FPS: 60", Screen());
		// Five presses of 10 each bring 60 down to 10.
		for (int i = 0; i < 5; i++) Run("key KeypadMinus");
		var clock = Stopwatch.StartNew();
		Run("frames 6");
		// Six frames at 10 a second take about 0.6 s, well over the 0.1 s the player's own pacing
		// at 60 a second would give.
		Assert.True(clock.Elapsed.TotalSeconds > 0.45);
		Assert.Contains("Max FPS: 10", Screen());
		// Twelve steps from 10 would reach 130, so the cap must stop at 120.
		for (int i = 0; i < 12; i++) Run("key KeypadPlus");
		Assert.Contains("Max FPS: 120", Screen());
	}

	[Fact]
	public void PaddingTestPutsNamesLeftAndScoresRightAligned()
	{
		Player.Load(2);
		var s = Screen();
		Assert.Contains("(0.1, 0.9) Robin | Some other guy | cat | ", s);
		// Each score is padded on the left to 30 characters and joined with " | ".
		Assert.Contains("(0.4, 0.9) " + string.Join(" | ", " 1381".PadLeft(30), " 761".PadLeft(30), " 12".PadLeft(30)), s);
	}
}
