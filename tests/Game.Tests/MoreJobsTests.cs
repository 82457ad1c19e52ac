/*
 * Drives the game through the Host's text commands and checks what show prints, along with live
 * scene objects and the saved levels.xml. Levels, Hop and Bonus bring a fresh game to a known
 * point: Levels plays levels 1 to n by hopping up from each shop, and Bonus presses Next once more
 * after level six. Find reaches a component by name prefix. The tests read static singletons such
 * as GameCtrl.Instance, BonusLevelMenu.Instance and MenuManager.Instance, so they do so only after
 * Play.Start has built the host.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 10 (bonus level), 11 (options), 18 (level editor), 20 (sound and music), 22 (small behaviours).</summary>
public class MoreJobsTests
{
	// Levels 1..n from a fresh start, each hopped straight up from its shop; ends on level n's end screen.
	static Host Levels(int n)
	{
		// The bonus code prompt is cancelled before the level is chosen, so the loop always starts
		// from the first shop.
		var host = Play.Start();
		host.Do("press main OnPlayGame", "press bonusCode OnCancel", "press chooseLevel StartLevel");
		for (int i = 1; i <= n; i++)
		{
			host.Do("press shop OnButtonPlay");
			// Twelve hops of a 100-unit swipe take each of these levels to its end screen.
			Hop(host, 12);
			// The last level's end screen stays open so the caller decides what Next leads to, as
			// Bonus does after level six.
			if (i < n)
				host.Do("press endLevel OnButtonPlay");
		}
		return host;
	}

	static void Hop(Host host, int times)
	{
		// Each hop waits 0.3 s so it lands before the next swipe; twelve hops take 3.6 s of game
		// time.
		for (int k = 0; k < times; k++)
			host.Do("swipe 0 100", "wait 0.3");
	}

	// After the sixth level, Next opens the bonus level at its countdown.
	static Host Bonus()
	{
		var host = Levels(6);
		host.Do("press endLevel OnButtonPlay");
		return host;
	}

	// The first scene object whose name starts with name and that has a T.
	static T Find<T>(string name) where T : Component
	{
		// First throws when no object matches, so a missing name fails the test at once rather
		// than returning null.
		return Engine.Objects.Where(o => o.name.StartsWith(name)).Select(o => o.GetComponent<T>()).First(c => c != null);
	}

	[Fact]
	public void Job10_BonusLevelCountsDownScoresAndSavesTheBestScore()
	{
		var host = Bonus();
		Assert.Contains("text counter: 3", host.Show());
		// The round starts after the three-second countdown, and a 300-pixel leftward drag then
		// moves the bunny past x -250.
		host.Do("wait 4", "drag 512 100 -300 0");
		Assert.True(BonusLevelMenu.Instance.bunny.transform.position.x < -250);
		var paused = host.Do("key Escape", "show");
		Assert.Contains("text pausedText: Paused", paused);
		var timer = paused.Split('\n').First(l => l.StartsWith("text timer: Time Left: "));
		// The timer line taken while paused is still shown 3 s later, which proves the clock stops
		// during the pause.
		Assert.Contains(timer, host.Do("wait 3", "show"));
		// Escape resumes, and 32 s is enough for the 30 s round to run out.
		host.Do("key Escape", "wait 32");
		var end = host.Show();
		Assert.Contains("text timer: Out Of Time!", end);
		Assert.Contains("text earnedGems: You earned         10 Gems", end);
		Assert.Contains("sprite Star1: star1", end);
		Assert.Contains("sprite Star2: star0", end);
		// Substring(22) skips the 22 characters of "text endScore: Score: " and keeps only the
		// number, which the best score must then equal.
		var score = end.Split('\n').First(l => l.StartsWith("text endScore: Score: ")).Substring(22);
		Assert.Contains("text endBestScore: Best: " + score, end);
		// The bonus level is the seventh map button, and its best score is shown after the
		// two-second map move.
		host.Do("press bonusLevel OnMap", "tap 7", "wait 2");
		Assert.Contains("text bestTime: Best Score: " + score, host.Show());
	}

	[Fact]
	public void BonusLevelIsLockedUntilLevelSixIsFinished()
	{
		var host = Play.Start();
		host.Do("press main OnPlayGame", "press bonusCode OnCancel", "tap 7", "wait 2");
		var map = host.Show();
		// Before level six is finished, the seventh button shows a lock and tapping it leaves
		// LEVEL 1 selected.
		Assert.Contains("sprite 7/lockGraphic: lock", map);
		Assert.Contains("text levelNumber: LEVEL 1", map);
	}

	[Fact]
	public void BonusGemsComeOncePerStarAndTheBestScoreOnlyRises()
	{
		var host = Bonus();
		var first = host.Do("wait 36", "show");
		Assert.Contains("text earnedGems: You earned         10 Gems", first);
		// Gems are read after the first run so the second run's reward can be counted on its own.
		int gems = GameCtrl.Instance.Gems;
		Assert.Contains("menu: main", host.Do("press bonusLevel OnBack", "show"));
		host.Do("press main OnPlayGame", "tap 7", "wait 2", "tap Start");
		// Entering the bonus level from the map goes through its tutorial before play starts.
		Assert.Contains("menu: bonusTutorial", host.Show());
		host.Do("press bonusTutorial OnStart");
		// Thirty catches reach the second star, so exactly 10 more gems are expected, not 20.
		for (int i = 0; i < 30; i++)
			BonusLevelMenu.Instance.GoodObjectCollected();
		var second = host.Do("wait 36", "show");
		Assert.Contains("text earnedGems: You earned         10 Gems", second);
		Assert.Contains("sprite Star2: star1", second);
		Assert.Equal(gems + 10, GameCtrl.Instance.Gems);
		var score = second.Split('\n').First(l => l.StartsWith("text endScore: Score: ")).Substring(22);
		Assert.Contains("text endBestScore: Best: " + score, second);
		// Next on the bonus end screen continues to level 7 through the shop.
		Assert.Contains("text messageText: Level 7", host.Do("press bonusLevel OnNextLevel", "press shop OnButtonPlay", "show"));
	}

	[Fact]
	public void BonusStreakGivesOneMorePointEveryTwentyAndAMalusBreaksIt()
	{
		var host = Bonus();
		// Catches and a malus reported during the countdown, as the bonus bunny reports them.
		var bonus = BonusLevelMenu.Instance;
		// Nineteen catches at 10 points each come to 190, and the twentieth catch earns 10 plus a
		// streak bonus of 1, so it shows 11 and the score becomes 201.
		for (int i = 0; i < 19; i++)
			bonus.GoodObjectCollected();
		// The 1.2 s wait is meant to end the countdown before the twentieth catch is reported.
		host.Do("wait 1.2");
		bonus.GoodObjectCollected();
		var shown = host.Do("wait 0.1", "show");
		Assert.Contains("text streak: 20", shown);
		Assert.Contains("text streakBonus: 1", shown);
		Assert.Contains("scoreHit: 11", shown);
		Assert.Contains("text score: 201", host.Do("wait 2.5", "show"));
		// The score popup is gone after 2.5 s.
		Assert.DoesNotContain("scoreHit", host.Show());
		// A malus resets both the streak and its bonus, shows the broken-streak message and
		// flashes the screen.
		bonus.MalusCollected(Vector3.zero);
		shown = host.Do("wait 0.1", "show");
		Assert.Contains("STREAK BROKEN!", shown);
		Assert.Contains("text streak: 0", shown);
		Assert.Contains("text streakBonus: 0", shown);
		Assert.Contains("sprite flashScreen: flash", shown);
	}

	[Fact]
	public void FullFeverBarStartsFeverThatTriplesFruitAndFreezesTheTimer()
	{
		var host = Bonus();
		// 50 catches of 3 fever points fill the bar of 150.
		var bonus = BonusLevelMenu.Instance;
		// At 3 fever points a catch, 50 catches reach exactly 150 and fill the bar.
		for (int i = 0; i < 50; i++)
			bonus.GoodObjectCollected();
		var shown = host.Do("wait 1.5", "show");
		Assert.Contains("text fever: FEVER!", shown);
		Assert.Contains("sprite background: bonusLevelBGFever", shown);
		bonus.FeverFruitCollected();
		// Once fever is on, the fever fruit shows a 32-point hit.
		Assert.Contains("scoreHit: 32", host.Do("wait 0.1", "show"));
		// Three seconds into fever the timer still reads 30, so it stands still.
		Assert.Contains("text timer: Time Left: 30", host.Do("wait 3", "show"));
	}

	[Fact]
	public void Job11_OptionsToggleSoundMusicAndInputAndSetSpeedAndDrag()
	{
		var data = Play.NewData();
		var host = Play.Start(data);
		// Each toggle is pressed once from the default, so sound and music go off and the input
		// moves to the joystick.
		host.Do("press main OnOptions", "press options OnButtonSound", "press options OnButtonMusic", "press options OnChangeInput",
			"set speedScroll 1", "set dragScroll 0.5");
		var shown = host.Show();
		Assert.Contains("sprite Sound: bt_sound_off", shown);
		Assert.Contains("sprite Music: bt_sound_off", shown);
		Assert.Contains("text inputText: Joystick", shown);
		// The slider's value is shown as a percentage, so 1 reads 100 and 0.5 reads 50.
		Assert.Contains("text speedText: Speed: 100", shown);
		Assert.Contains("text dragText: Drag: 50", shown);
		Assert.Contains("music: menu (sound off, music off)", shown);
		host.Do("press options OnButtonBack");
		// A second start on the same data folder shows that the options were saved.
		host = Play.Start(data);
		shown = host.Do("press main OnOptions", "show");
		Assert.Contains("text inputText: Joystick", shown);
		Assert.Contains("sprite Sound: bt_sound_off", shown);
		Assert.Contains("music: menu (sound off, music off)", shown);
	}

	[Fact]
	public void OptionsSlidersSpanSpeedOneToTenAndDragZeroToTwenty()
	{
		var host = Play.Start();
		var bunny = GameCtrl.Instance.bunny;
		host.Do("press main OnOptions", "set speedScroll 0", "set dragScroll 0");
		// The slider ends map speed to 1 through 10 and drag to 0 through 20. Only these end
		// points are checked.
		Assert.Equal(1f, bunny.speedScale);
		Assert.Equal(0f, bunny.drag);
		host.Do("set speedScroll 1", "set dragScroll 1");
		Assert.Equal(10f, bunny.speedScale);
		Assert.Equal(20f, bunny.drag);
	}

	[Fact]
	public void Job18_EditorEditsALevelSavesItAndLoadsItBack()
	{
		var data = Play.NewData();
		var host = Play.Start(data);
		host.Do("press main OnEditor", "press editorMain OnLoad", "tap LevelButton 1");
		// Show lists the buttons separated by ", ", so counting the Tools entries counts the
		// level's lanes; level 1 has five.
		Assert.Equal(5, host.Show().Split(", ").Count(b => b.StartsWith("Tools")));
		host.Do("tap Add 1", "tap Tools 1", "press editor SetStyle3", "press editor AddCollectItem", "press editor OnAddCar",
			"drag 512 424 200 0", "press editor SetDoubleSize", "press editor OnNextPage", "press editor SetRoad3", "press editor OnNextPage", "press editor SetVehicleTruck",
			"press editor OnDirRight", "set speedSlider 0.4", "press editor OnNextPage", "press editor AddObstacleCactus",
			"press editor BlockerTownCone", "press editor AddPowerup2", "press editor OnRemoveCar", "tap SuperJump");
		// Back, then Save, writes the edited levels to levels.xml in the data folder.
		host.Do("press editor OnBack", "press editorMain OnSave");
		var xml = File.ReadAllText(Path.Combine(data, "levels.xml"));
		Assert.Contains("<Level name=\"Level 1\" style=\"Desert\"", xml);
		Assert.Contains("<Lane type=\"Rails\" double=\"true\" object=\"Truck\" qty=\"1\" direction=\"Right\" speed=\"6\">", xml);
		Assert.Contains("<Item type=\"Once\" vehicleId=\"-1\" start=\"356\" end=\"356\" />", xml);
		Assert.Contains("<Item type=\"Cactus\" position=\"0\" />", xml);
		Assert.Contains("<Item type=\"BlockerTownCone\" position=\"0\" />", xml);
		// The search stops at "Level 2", so the check covers level 1 only; the super jump was
		// added and then removed with a tap.
		Assert.DoesNotContain("SuperJump", xml.Substring(0, xml.IndexOf("Level 2")));
		// After Remove, five lanes are left in memory. Loading level 1 again reads the saved file
		// and brings back six.
		Assert.Equal(5, host.Do("tap Remove 1", "show").Split(", ").Count(b => b.StartsWith("Tools")));
		host.Do("press editorMain OnLoad", "tap LevelButton 1");
		Assert.Equal(6, host.Show().Split(", ").Count(b => b.StartsWith("Tools")));
		Assert.Contains("menu: main", host.Do("press editor OnBack", "press editorMain OnButtonBack", "show"));
	}

	[Fact]
	public void EditorDragsAndRemovesTheItemTappedThoughNotTheFirstOrOnAVehicle()
	{
		// Level 1's first lane with a second carrot at x -312 and two power-ups at x 288 and 388.
		string carrot = "<Item type=\"Mandatory\" vehicleId=\"-1\" start=\"256\" end=\"256\" />";
		// The edit puts a second carrot and a power-ups block right after level 1's first carrot,
		// and drops the rest of that first Collectibles element.
		var data = Play.LevelsData(x => {
			int at = x.IndexOf(carrot) + carrot.Length;
			return x.Substring(0, at) + "<Item type=\"Mandatory\" vehicleId=\"-1\" start=\"100\" end=\"100\" /></Collectibles><Powerups>"
				+ "<Item type=\"SuperJump\" start=\"400\" end=\"400\" /><Item type=\"SpeedBoost\" start=\"450\" end=\"450\" /></Powerups>"
				+ x.Substring(x.IndexOf("</Collectibles>", at) + "</Collectibles>".Length);
		});
		var host = Play.Start(data);
		// Dragging the second carrot 100 px moves it from 100 to 150, and the Remove tap at x 900
		// takes away the speed boost.
		host.Do("press main OnEditor", "press editorMain OnLoad", "tap LevelButton 1", "tap Tools 1",
			"drag 200 384 100 0", "press editor OnRemoveCar", "drag 900 384 0 0",
			// Level 4's carrot rides its first log, at x -60, which faces right: its local x runs the other way.
			"press editor OnBack", "tap LevelButton 4", "tap Tools 1", "drag 452 744 100 0", "press editor OnBack", "press editorMain OnSave");
		string xml = File.ReadAllText(Path.Combine(data, "levels.xml"));
		Assert.Contains(carrot + "\n        <Item type=\"Mandatory\" vehicleId=\"-1\" start=\"150\" end=\"150\" />", xml);
		Assert.Contains("<Powerups>\n        <Item type=\"SuperJump\" start=\"400\" end=\"400\" />\n      </Powerups>", xml);
		// The log faces right, so a 100-pixel drag to the right stores -100 in the carrot's local
		// position.
		Assert.Contains("<Item type=\"Mandatory\" vehicleId=\"0\" start=\"-100\" end=\"-100\" />", xml);
		// The second drag starts 100 px to the right, where the log's carrot now is, and Remove
		// then takes it away.
		host.Do("tap LevelButton 4", "tap Tools 1", "press editor OnRemoveCar", "drag 552 744 0 0", "press editor OnBack", "press editorMain OnSave");
		Assert.DoesNotContain("vehicleId=\"0\"", File.ReadAllText(Path.Combine(data, "levels.xml")));
	}

	[Fact]
	public void EditorSameVehicleAgainClearsTheLane()
	{
		var data = Play.NewData();
		var host = Play.Start(data);
		// Choosing the hog twice clears the first lane again. The bike then fills the second lane.
		host.Do("press main OnEditor", "tap LevelButton 1", "tap Tools 1", "press editor OnNextPage", "press editor OnNextPage",
			"press editor SetVehicleHog", "press editor SetVehicleHog", "tap Tools 2", "press editor SetVehicleBike",
			"press editor OnBack", "press editorMain OnSave");
		var xml = File.ReadAllText(Path.Combine(data, "levels.xml"));
		// The first 400 characters cover only the first level's first lane.
		Assert.Contains("<Lane type=\"SAFE\" double=\"false\" object=\"None\" qty=\"0\"", xml.Substring(0, 400));
		Assert.Contains("<Lane type=\"Street\" double=\"false\" object=\"Motorbike\" qty=\"1\"", xml);
		// Reopened, the tools start again at their first page: the next one is the road page alone.
		var tools = host.Do("tap LevelButton 1", "tap Tools 1", "press editor OnNextPage", "show");
		Assert.Contains("SetRoad3", tools);
		Assert.DoesNotContain("SetStyle3", tools);
	}

	[Fact]
	public void Job20_SoundsAndMusicFollowTheGame()
	{
		var host = Play.Start();
		Assert.Contains("sounds: menu", host.Show());
		// The options screen plays no sound, so show prints no sounds line.
		Assert.DoesNotContain("sounds:", host.Do("press main OnOptions", "show"));
		host.Do("press options OnButtonBack", "press main OnPlayGame", "press bonusCode OnCancel", "press chooseLevel StartLevel", "press shop OnButtonPlay");
		Assert.Contains("music: jungle (sound on, music on)\n", host.Show());
		// While paused, the level music keeps playing through a low-pass filter.
		Assert.Contains("music: jungle (sound on, music on) low-pass", host.Do("key Escape", "show"));
		host.Do("press pause OnButtonResume");
		Hop(host, 2);
		// After two hops and 9 s, the bunny collects, a horn sounds and the first death follows.
		Assert.Contains("sounds: collect, horn, death1", host.Do("wait 9", "show"));
		host.Do("wait 3");
		Hop(host, 12);
		// The shop's jungle track goes on where it was left for the gem shop's menu track.
		var music = MenuManager.Instance.shop.music;
		host.Do("press endLevel OnButtonPlay", "wait 1");
		// The jungle track's time is noted before the gem shop plays its own track.
		float left = music.time;
		host.Do("press shop OnMoreGems", "wait 5", "press gemShop OnButtonBack");
		Assert.Equal("jungle", music.clip.name);
		// The track carries on within 0.2 s of the noted time, not from the start.
		Assert.InRange(music.time, left, left + 0.2f);
		Assert.Contains("music: city", host.Do("press shop OnButtonPlay", "show"));
		Hop(host, 12);
		host.Do("press endLevel OnButtonPlay", "press shop OnButtonPlay", "show");	// level 3 has a super jump
		Hop(host, 12);
		Assert.Contains("jump, horn, land", host.Show());
		host.Do("press endLevel OnButtonPlay", "press shop OnButtonPlay");
		Hop(host, 1);	// level 4: into the water beside the bridge
		// A swipe right and then a hop up land in the water beside the bridge.
		Assert.Contains("sink, death2", host.Do("swipe 300 0", "wait 0.3", "swipe 0 150", "wait 0.5", "show"));
	}

	[Fact]
	public void Job22_MainMenuBabyBunniesParticlesAndSorting()
	{
		var host = Play.Start();
		var baby = Find<tk2dSpriteAnimator>("BabyBunny1");
		var starts = new System.Collections.Generic.List<float>();
		bool was = baby.Playing;
		// 300 steps of 0.03 s watch the baby bunny for 9 s, and each change from stopped to
		// playing is recorded.
		for (int f = 0; f < 300; f++)
		{
			host.Do("wait 0.03");
			if (baby.Playing && !was)
				starts.Add(Time.time);
			was = baby.Playing;
		}
		Assert.True(starts.Count >= 2);
		for (int i = 1; i < starts.Count; i++)
			Assert.InRange(starts[i] - starts[i - 1], 0.9f, 4.1f);
		var magnet = Find<ParticleMagnet>("ParticleMagnet");
		Assert.Equal(3, magnet.particleSystemsToAffect.Length);
		// On the main menu, each of the three affected particle systems is empty and drawn on
		// sorting layer 1.
		Assert.All(magnet.particleSystemsToAffect, ps => Assert.Equal(0, ps.particleCount));
		Assert.All(magnet.particleSystemsToAffect, ps => Assert.Equal(1, ps.GetComponent<Renderer>().sortingLayerID));
	}

	[Fact]
	public void Job22_DestroyMessageRemovesTheWholeV2Message()
	{
		var host = Play.Start();
		// A new member registers, with a referral code, and then logs in, so the first profile
		// reaches Play.
		host.Do("press main TryLogin", "press login OnRegister", "type ralvirelInput friend", "press bonusCode Submit", "press bonusCode OnRegister",
			"type usernameInput sam", "type passwordInput pw", "press register OnRegister", "wait 1",
			"type usernameInput sam", "type passwordInput pw", "press login OnLogin", "wait 1", "press main OnPlayGame");
		// A new member's first profile has level times but has not seen the v2 message.
		Assert.Contains("text v2Text: Welcome to the new version!", host.Show());
		host.Do("tap Close");
		Assert.DoesNotContain("v2Text", host.Show());
		// Close destroys the message objects rather than hiding them.
		Assert.DoesNotContain(Engine.Objects, o => o.name.StartsWith("v2Msg") || o.name == "v2Text");
	}

	[Fact]
	public void Job22_TallBlockerMovesBehindOrInFrontAsTheBunnyPasses()
	{
		var host = Levels(4);
		// Levels(4) ends on level four's end screen, so Next and the shop's Play start level five.
		host.Do("press endLevel OnButtonPlay", "press shop OnButtonPlay", "wait 0.5");
		var tree = Find<Blocker>("BlockerJungleTree").transform;
		float below = tree.position.z;
		Hop(host, 6);
		Assert.True(GameCtrl.Instance.bunny.transform.position.y > tree.position.y);
		// Once the bunny is above the tree, the tree's z has changed and it is drawn on the other
		// side of the bunny.
		Assert.NotEqual(below, tree.position.z);
	}
}
