/*
 * Replays the level features through a Host by text commands and checks the printed screen: start
 * and restore of a saved game, tutorial, the map and grid level pickers, the shop, runs with
 * vehicles, water, logs, blockers and power-ups, pause and the end screen. Most tests start on a
 * fresh folder with Play.Start, some on level data edited by Play.LevelsData and then read in
 * through the editor's Load, as Unlocked does. Run enters a level from the map, Hops swipes up and
 * collects the printed screens, and At reads the bunny's position from them. Some tests also read
 * game objects such as MapMenu and GameCtrl.Instance for state that is not printed.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>Jobs 1-9: start, tutorial, map, grid, shop, a level's run, power-ups, pause, end of level.</summary>
public class LevelJobsTests
{
	/// <summary>
	/// tap hud starts the run; the three swipes of 200 pick up both of level 1's items and reach
	/// the finish, and the 2 s wait lets the end screen come up.
	/// </summary>
	static readonly string[] finishLevel1 = { "tap hud", "swipe 0 200", "wait 0.5", "swipe 0 200", "wait 0.5", "swipe 0 200", "wait 2" };

	// The host at the main menu with every level unlocked through the editor's Load.
	static Host Unlocked(bool grid = false)
	{
		// Replace changes every level's flag, not just the first; grid goes to Play.Start, as in
		// Job4, to get the grid picker instead of the map.
		var host = Play.Start(Play.LevelsData(x => x.Replace("unlocked=\"No\"", "unlocked=\"Yes\"")), grid);
		host.Do("tap Editor", "press editorMain OnLoad", "tap Back");
		return host;
	}

	// From the map, map button b (levels 1-6 are "1".."6", the bonus "7", levels 7 and 8 "8" and "9") through the shop into the run.
	static void Run(Host host, string b)
	{
		// The 2 s wait lets the map popup open before Start; Start opens the shop, Play leaves it
		// and tap hud begins the run.
		host.Do("tap " + b, "wait 2", "tap Start", "tap Play", "tap hud");
	}

	// n upward hops of about one lane; what show printed after each.
	static string Hops(Host host, int n)
	{
		// shown holds one screen per hop, in order, so At can read the last position.
		string shown = "";
		for (int i = 0; i < n; i++)
			shown += host.Do("swipe 0 60", "wait 0.3", "show");
		return shown;
	}

	// The bunny's x and y on the last bunny line shown.
	static int[] At(string shown)
	{
		// Last takes the final match, the bunny's position after the last command; it throws if no
		// bunny line was printed.
		var m = Regex.Matches(shown, @"bunny: \((-?\d+),(-?\d+)\)").Cast<Match>().Last();
		return new[] { int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value) };
	}

	[Fact]
	public void Job1_StartLoadsTheMainSceneAndASecondStartRestoresTheSavedGame()
	{
		var data = Play.NewData();
		// Built directly, the Host shows the Start button screen first, then a loading bar that
		// fills over the next 3 s.
		var host = new Host(data, 1, false);
		Assert.Contains("buttons: Start", host.Show());
		Assert.Contains("bar bar: 0.00", host.Do("tap Start", "show"));
		var main = host.Do("wait 3", "show");
		Assert.Contains("menu: main\n", main);
		Assert.Contains("music: menu (sound on, music on)", main);
		host.Do("tap Play", "tap Cancel", "tap Start", "tap Play");
		host.Do(finishLevel1);
		// Sound is switched off so the second start can show that the option was saved.
		host.Do("tap Home", "tap Back", "tap Options", "tap Sound", "tap Back");

		// A second start on the same folder: level 2 is now current and level 1 shows the star it
		// earned.
		host = Play.Start(data);
		Assert.Contains("music: menu (sound off, music on)", host.Show());
		var map = host.Do("tap Play", "tap Cancel", "show");
		Assert.Contains("text levelNumber: LEVEL 2", map);
		Assert.Contains("sprite 1/Star3: star1", map);
	}

	[Fact]
	public void Job2_TutorialOpensAndBackReturns()
	{
		var host = Play.Start();
		var t = host.Do("tap Tutorial", "show");
		Assert.Contains("menu: tutorial", t);
		Assert.Contains("text tutorialText:", t);
		Assert.Contains("menu: main", host.Do("tap Back", "show"));
	}

	[Fact]
	public void Job3_MapAfterTheBonusCodePageLocksTogglesThePopupAndStartsTheShop()
	{
		var host = Play.Start();
		Assert.Contains("menu: bonusCode", host.Do("tap Play", "show"));
		var map = host.Do("tap Cancel", "show");
		Assert.Contains("menu: chooseLevel", map);
		Assert.Contains("text levelNumber: LEVEL 1", map);
		Assert.Contains("text bestTime: Not Beaten Yet", map);
		Assert.Contains("sprite 2/lockGraphic: lock", map);
		// Tapping locked level 2 leaves the screen exactly as it was.
		Assert.Equal(map, host.Do("tap 2", "show"));
		// Tapping chooseLevel hides the popup and a second tap brings it back.
		Assert.DoesNotContain("levelNumber", host.Do("tap chooseLevel", "show"));
		Assert.Contains("levelNumber", host.Do("tap chooseLevel", "show"));
		Assert.Contains("menu: shop", host.Do("tap Start", "show"));
		host.Do("tap Play");
		host.Do(finishLevel1);
		host.Do("tap Home");
		var pivot = ((MapMenu)MenuManager.Instance.chooseLevel).bunny.pivot;
		// After level 1 is won the map bunny waits at y 600.
		Assert.Equal(600, pivot.localPosition.y, 0);
		host.Do("tap 1", "wait 0.3");
		// Tapping level 1 walks it back: strictly between 1 and 599 after 0.3 s, and at (-200, 0)
		// one second later.
		Assert.InRange(pivot.localPosition.y, 1, 599);
		var best = host.Do("wait 1", "show");
		Assert.Equal(new Vector2(-200, 0), (Vector2)pivot.localPosition);
		Assert.Contains("text bestTime: Best Time: 2.0s", best);
		Assert.Contains("menu: main", host.Do("tap Back", "show"));
	}

	[Fact]
	public void Job3_BonusButtonShowsBonusAndStartsItsTutorial()
	{
		var host = Unlocked();
		host.Do("tap Play", "tap Cancel");
		var popup = host.Do("tap 7", "wait 2", "show");
		Assert.Contains("text levelNumber: Bonus 1", popup);
		// Start on the bonus opens its tutorial instead of the shop.
		Assert.Contains("menu: bonusTutorial", host.Do("tap Start", "show"));
	}

	[Fact]
	public void Job3_DragScrollsTheMapAndItGlidesOnPinchZooms()
	{
		var host = Play.Start();
		host.Do("tap Play", "tap Cancel");
		var map = (MapMenu)MenuManager.Instance.chooseLevel;
		var cam = map.guiCamera.transform;
		// Without its glide a drag scrolls the map less than with it.
		map.maxKineticScrollingValue = 0;
		host.Do("drag 500 300 0 -200 0.3");
		float plain = cam.position.y;
		map.maxKineticScrollingValue = 600;
		host.Do("drag 500 300 0 -200 0.3");
		// The second drag's travel, position minus plain, must beat plain by more than 20, and
		// plain must be over 50.
		Assert.True(plain > 50 && cam.position.y - plain > plain + 20, plain + " " + cam.position.y);
		host.Do("pinch 300 1");
		Assert.True(map.zoom > 0);
	}

	[Fact]
	public void Job4_GridPagesLockedLevelsAndShop()
	{
		// Keeps the text before the first level, repeats the block of levels up to </LevelList>
		// three times and closes the list again, so every level appears three times.
		var body = new Func<string, string>(x => x.Substring(0, x.IndexOf("  <Level ")) + string.Concat(Enumerable.Repeat(x.Substring(x.IndexOf("  <Level "), x.IndexOf("</LevelList>") - x.IndexOf("  <Level ")), 3)) + "</LevelList>");
		var host = Play.Start(Play.LevelsData(body), true);
		host.Do("tap Editor", "press editorMain OnLoad", "tap Back");
		var page1 = host.Do("tap Play", "show");
		Assert.Contains("buttons: Next, Back, LevelButton", page1);
		Assert.Contains("text LevelButton/text: 24", page1);
		var page2 = host.Do("tap Next", "wait 1", "show");
		Assert.Contains("buttons: Previous, Back", page2);
		// Tapping LevelButton 21 on page 2 leaves the page unchanged.
		Assert.Equal(page2, host.Do("tap LevelButton 21", "show"));
		Assert.Contains("buttons: Next, Back", host.Do("tap Previous", "wait 1", "show"));
		// An open level's button goes to the shop like the map does.
		Assert.Contains("menu: shop", host.Do("tap LevelButton 9", "show"));
		// Leaving during a slide: the grid opened again still slides.
		host.Do("tap Back", "tap Next", "wait 0.1", "tap Back", "tap Play", "tap Next", "wait 1");
		Assert.Contains("buttons: Previous, Back", host.Show());
	}

	[Fact]
	public void Job5_ShopBuysRefusesSellsBackAndPlaysWithThreeSeconds()
	{
		var host = Play.Start();
		host.Do("tap Play", "tap Cancel", "tap Start", "tap Play");
		host.Do(finishLevel1);
		// Level 1's first finish earns the 30 gems.
		Assert.Contains("text gems: 30", host.Do("tap Next", "show"));
		// ThreeSeconds and SpeedBoost together cost the 30: with SpeedBoost selling back for 20
		// below, ThreeSeconds costs 10.
		Assert.Contains("text gems: 0", host.Do("tap ThreeSeconds", "tap SpeedBoost", "show"));
		// With 0 gems SlowTraffic and BabyMagnet are refused, so the count stays at 0.
		Assert.Contains("text gems: 0", host.Do("tap SlowTraffic", "tap BabyMagnet", "show"));
		// Tapping a bought item again sells it back and returns its 20.
		Assert.Contains("text gems: 20", host.Do("tap SpeedBoost", "show"));
		Assert.Contains("menu: gemShop", host.Do("tap MoreGems", "show"));
		var run = host.Do("tap Back", "tap Play", "tap hud", "wait 0.3", "show");
		Assert.Contains("music: city", run);
		// A negative timer 0.3 s into the run shows that the ThreeSeconds buy took effect.
		Assert.Contains("text timerText: -2.", run);
	}

	[Fact]
	public void Job5_ShopKeeperOpensTheShopInTheRunAndTheRunGoesOnWithTheBuy()
	{
		var host = Play.Start(Play.LevelsData(x => x.Replace("unlocked=\"No\"", "unlocked=\"Yes\"")));
		host.Do("tap Play", "tap Cancel", "tap Start", "tap Play");
		host.Do(finishLevel1);
		// Level 1 is finished first for its 30 gems; the editor's Load then unlocks every level
		// before the map.
		host.Do("tap Home", "tap Back", "tap Editor", "press editorMain OnLoad", "tap Back", "tap Play");
		Run(host, "6");
		var shop = host.Do("tap ShopNPC", "show");
		Assert.Contains("menu: shop", shop);
		Assert.Contains("text gems: 30", shop);
		var run = host.Do("tap SpeedBoost", "tap Back", "wait 0.5", "show");
		Assert.Contains("menu: hud", run);
		// After the SpeedBoost bought from the keeper, one hop reaches y 119.
		Assert.Equal(119, At(Hops(host, 1))[1]);
	}

	[Fact]
	public void Job6_LevelShowsItsNameAndHintThenSwipesCollectAndFinish()
	{
		var host = Play.Start();
		var start = host.Do("tap Play", "tap Cancel", "tap Start", "tap Play", "show");
		Assert.Contains("text messageText: Level 1", start);
		Assert.Contains("text hintText: Swipe up", start);
		// The timer only starts once tap hud dismisses the level's message.
		Assert.Contains("text timerText: 0.0s", host.Do("tap hud", "show"));
		var half = host.Do("swipe 0 200", "wait 0.5", "show");
		Assert.Contains("text itemsText: 1/2", half);
		Assert.Contains("sounds: collect", half);
		Assert.Contains("menu: endLevel", host.Do("swipe 0 200", "wait 0.5", "swipe 0 200", "wait 2", "show"));
	}

	[Fact]
	public void Job6_FinishCountsOnlyWithEveryCollectible()
	{
		var host = Play.Start();
		// swipe 80 0 moves the bunny sideways first, so the climb misses both items.
		host.Do("tap Play", "tap Cancel", "tap Start", "tap Play", "tap hud", "swipe 80 0", "wait 0.5");
		host.Do("swipe 0 200", "wait 0.5", "swipe 0 200", "wait 0.5", "swipe 0 200", "wait 0.5", "swipe 0 200", "wait 1");
		var top = host.Show();
		Assert.Contains("menu: hud", top);
		Assert.Contains("text itemsText: 0/2", top);
		// The bunny reached the top at (87,844), but without the items the level stays on the hud.
		Assert.Contains("bunny: (87,844)", top);
		// Back to the left and three hops down, then three up the item path collects both and the
		// finish counts.
		host.Do("swipe -80 0", "wait 0.5", "swipe 0 -250", "wait 0.5", "swipe 0 -250", "wait 0.5", "swipe 0 -250", "wait 0.5");
		Assert.Contains("menu: endLevel", host.Do("swipe 0 250", "wait 0.5", "swipe 0 250", "wait 0.5", "swipe 0 250", "wait 2", "show"));
	}

	[Fact]
	public void Job6_AVehicleKillsTheBunnyAndTheLevelRestarts()
	{
		var host = Play.Start();
		host.Do("tap Play", "tap Cancel", "tap Start", "tap Play", "tap hud");
		Hops(host, 3);
		// The short 30 hop is followed by a 14 s wait on a road, after which the level has been
		// restarted with timer, items and position reset.
		var dead = host.Do("swipe 0 30", "wait 14", "show");
		Assert.Contains("death", dead);
		Assert.Contains("text timerText: 0.0s", dead);
		Assert.Contains("text itemsText: 0/2", dead);
		Assert.Contains("bunny: (0,0) Run lane", dead);
	}

	[Fact]
	public void Job6_WaterDrownsBesideTheBridgeAndTheLogCarriesTheBunny()
	{
		var host = Unlocked();
		host.Do("tap Play", "tap Cancel");
		Run(host, "4");
		// 250 to the right moves the bunny off the bridge's line, so the fourth hop lands in water
		// on lane 2.
		host.Do("swipe 250 0", "wait 0.5");
		Hops(host, 3);
		var sunk = Hops(host, 1);
		Assert.Contains("bunny: (275,341) Sink lane 2", sunk);
		Assert.Contains("sounds: sink", sunk);
		// Three seconds pass before the next hops, after the level has restarted.
		host.Do("wait 3");
		var onLog = At(Hops(host, 6));
		// The level restart puts x back at 0, so a nonzero x after six straight hops means the log
		// carried the bunny sideways.
		Assert.True(onLog[0] != 0 && onLog[1] > 500 && onLog[1] < 600);
	}

	[Fact]
	public void Job6_ABlockerStopsTheBunny()
	{
		var host = Unlocked();
		host.Do("tap Play", "tap Cancel");
		Run(host, "2");
		Hops(host, 4);
		// The fourth hop and a short 35 hop put the bunny on lane 3 at y 464.
		host.Do("swipe 0 35", "wait 0.5");
		// The 200 swipe to the right stops at x 122 against the blocker.
		Assert.Contains("bunny: (122,464) Run lane 3", host.Do("swipe 200 0", "wait 0.5", "show"));
	}

	[Fact]
	public void Job6_TimerTurnsRedPastTheBestTimeAndHidesPastTheStandardTime()
	{
		var host = Play.Start();
		Assert.DoesNotContain("(red)", host.Do("tap Play", "tap Cancel", "tap Start", "tap Play", "tap hud", "wait 9", "show"));
		Assert.Contains("text timerText: 11.0s (red)", host.Do("wait 2", "show"));
		// By 21 s, 11 + 10, the timer is hidden.
		Assert.DoesNotContain("timerText", host.Do("wait 10", "show"));
	}

	[Fact]
	public void Job6_JoystickMovesWhileTheFingerStays()
	{
		var host = Play.Start();
		// Input in Options switches to the joystick before the run.
		host.Do("tap Options", "tap Input", "tap Back", "tap Play", "tap Cancel", "tap Start", "tap Play", "tap hud");
		// The swipe's third value keeps the finger down, so the bunny goes on moving and collects
		// both items.
		Assert.Contains("text itemsText: 2/2", host.Do("swipe 0 30 1", "show"));
	}

	[Fact]
	public void Job6_ArrowKeysMoveTheBunnyWithTheSavedKeyboardInput()
	{
		var data = Play.NewData();
		Play.Start(data);
		// The preference is set after a first start and saved, so the second start on the same
		// folder reads it.
		PlayerPrefs.SetString("InputType", "Keyboard");
		PlayerPrefs.Save();
		var host = Play.Start(data);
		host.Do("tap Play", "tap Cancel", "tap Start", "tap Play", "tap hud");
		Assert.True(At(host.Do("key UpArrow", "wait 0.5", "show"))[1] > 50);
		Assert.True(At(host.Do("key RightArrow", "wait 0.5", "show"))[0] > 50);
	}

	[Fact]
	public void Job7_SuperJumpJumpsOverTheLanesAndLands()
	{
		var host = Unlocked();
		host.Do("tap Play", "tap Cancel");
		Run(host, "3");
		// Seven hops in level 3 reach the super jump, which shows the jump sound and a Fall state.
		var jump = Hops(host, 7);
		Assert.Contains("sounds: jump", jump);
		Assert.Contains(") Fall lane", jump);
		// The landing comes 1.3 s later.
		Assert.Contains("land", host.Do("wait 1.3", "show"));
	}

	[Fact]
	public void Job7_MagnetFlightLilyPadAndSpeedBoost()
	{
		var host = Unlocked();
		host.Do("tap Play", "tap Cancel");
		Run(host, "4");
		var magnet = Hops(host, 5);
		Assert.Contains("text itemsText: 2/3", magnet);
		// 2/3 while y is still under 500 means the magnet pulled in an item the bunny had not
		// reached.
		Assert.True(At(magnet)[1] < 500);
		// Picked up at 3.3 s, the magnet ends after its 8 s.
		host.Do("wait 8");
		Assert.False(GameCtrl.Instance.items.babyMagnet);

		// Pause and Quit lead back to the map, so Run can start the next level from there.
		host.Do("tap Pause", "tap Quit");
		Run(host, "8");
		Assert.Contains("flightStart", Hops(host, 3));
		host.Do("wait 4");
		// Four seconds into the flight the bunny flashes; a second later flightEnd sounds and the
		// flashing stops.
		Assert.True(GameCtrl.Instance.bunny.IsFlashing);
		Assert.Contains("sounds: flightEnd", host.Do("wait 1", "show"));
		Assert.False(GameCtrl.Instance.bunny.IsFlashing);

		host.Do("tap Pause", "tap Quit");
		Run(host, "5");
		Hops(host, 5);
		host.Do("wait 7");
		var pad = Hops(host, 5);
		// The lily pad gives the collect and the jump sound in the same screen, followed by a Fall
		// state.
		Assert.Contains("sounds: collect, jump", pad);
		Assert.Contains(") Fall lane", pad);
		Assert.False(GameCtrl.Instance.items.slowTraffic);

		host.Do("tap Pause", "tap Quit");
		Run(host, "2");
		// In level 2 the fourth hop stays under y 400, and the boosted fifth climbs more than 115.
		int before = At(Hops(host, 4))[1];
		int after = At(Hops(host, 1))[1];
		Assert.True(before < 400 && after - before > 115);
	}

	[Fact]
	public void Job8_PauseResumeEscapeRetryAndQuit()
	{
		var host = Play.Start();
		host.Do("tap Play", "tap Cancel", "tap Start", "tap Play", "tap hud", "swipe 0 200", "wait 0.5");
		var paused = host.Do("tap Pause", "show");
		Assert.Contains("menu: pause", paused);
		Assert.Contains("buttons: Resume, Retry, Quit", paused);
		var before = GameCtrl.Instance.Timer;
		host.Do("wait 2");
		// Two seconds in the pause menu leave the timer unchanged.
		Assert.Equal(before, GameCtrl.Instance.Timer);
		Assert.Contains("menu: hud", host.Do("tap Resume", "show"));
		// Escape opens the pause menu and a second Escape resumes.
		Assert.Contains("menu: pause", host.Do("key Escape", "show"));
		Assert.Contains("menu: hud", host.Do("key Escape", "show"));
		var retry = host.Do("tap Pause", "tap Retry", "show");
		Assert.Contains("text messageText: Level 1", retry);
		Assert.Contains("text itemsText: 0/2", retry);
		// Quit from the pause menu returns to the map, and Back from there to the main menu.
		Assert.Contains("menu: chooseLevel", host.Do("tap hud", "tap Pause", "tap Quit", "show"));
		Assert.Contains("menu: main", host.Do("tap Back", "show"));
	}

	[Fact]
	public void Job9_EndScreenShowsTimeStarsGemsAndRecordThenRetryAndHome()
	{
		var host = Play.Start();
		host.Do("tap Play", "tap Cancel", "tap Start", "tap Play");
		// finishLevel1 is reused with show appended so the end screen is returned.
		var end = host.Do(finishLevel1.Concat(new[] { "show" }).ToArray());
		Assert.Contains("text textTime: Time: 2.0s", end);
		Assert.Contains("text textRecord: Best: 2.0s", end);
		Assert.Contains("sprite Star3: star1", end);
		Assert.Contains("You earned         30 Gems", end);
		Assert.Contains("sprite newRecordSprite: new_record", end);
		Assert.Contains("menu: hud", host.Do("tap Retry", "show"));
		host.Do(finishLevel1);
		var again = host.Show();
		// Replaying the same commands earns no gems, since a level gives its gems once, and the
		// same 2.0 s is no new record.
		Assert.Contains("text earnedGems: No more gems for this level", again);
		Assert.DoesNotContain("new_record", again);
		Assert.Contains("menu: chooseLevel", host.Do("tap Home", "show"));
	}

	[Fact]
	public void Job9_NextAfterTheSixthLevelIsTheBonusAndPastTheLastComingSoon()
	{
		var host = Unlocked();
		host.Do("tap Play", "tap Cancel");
		Run(host, "6");
		Hops(host, 5);
		host.Do("wait 6");
		Hops(host, 5);
		Assert.Contains("menu: endLevel", host.Do("wait 2", "show"));
		// Next after the sixth level opens the bonus level instead of level 7.
		Assert.Contains("menu: bonusLevel", host.Do("tap Next", "show"));
		// After 31 s the bonus's OnMap handler is pressed to go back to the map, where button 9 is
		// level 8, the last.
		host.Do("wait 31", "press bonusLevel OnMap");
		Run(host, "9");
		Hops(host, 12);
		// Next on the last level's end screen stays there with the coming soon text.
		var soon = host.Do("wait 2", "tap Next", "show");
		Assert.Contains("menu: endLevel", soon);
		Assert.Contains("More levels coming soon!", soon);
	}
}
