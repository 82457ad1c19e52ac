using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The rules the jobs rest on: the levels' XML form, the saved game, prices, rewards and the menu stack.</summary>
public class RulesTests
{
	[Fact]
	public void LevelsXmlIsReadAndWrittenBackInItsShippedForm()
	{
		string data = Play.NewData(), file = Path.Combine(data, "levels.xml");
		Play.Start(data);
		var g = GameCtrl.Instance;
		var list = g.levels.list;
		Assert.Equal(8, list.Count);
		var street = list[1].lanes[1];
		Assert.Equal(new[] { 250f, 550f }, street.positions);
		Assert.Equal(-300f, street.obstacles.Single().position);
		Assert.Empty(street.collectibles);
		var safe = list[0].lanes[0];
		Assert.Null(safe.positions);
		var carrot = safe.collectibles.Single();
		Assert.Equal(new Vector2(256, 256), carrot.range);
		Assert.Equal(-1, carrot.vehicleId);

		// Written back unchanged, the file is the shipped one.
		g.SaveLevels();
		Assert.Equal(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "levels.xml")).TrimEnd(), File.ReadAllText(file));

		// Emptied lists leave their elements out; unlocked goes out as Yes and comes back.
		street.positions.Clear();
		street.obstacles.Clear();
		list[2].isUnlocked = true;
		g.SaveLevels();
		string text = File.ReadAllText(file);
		Assert.Contains("<Lane type=\"Street\" double=\"false\" object=\"RedCar\" qty=\"2\" direction=\"Right\" speed=\"8\" />", text);
		Assert.Contains("name=\"Level 3\" style=\"Desert\" stdTime=\"30\" bestTime=\"15\" difficulty=\"2\" unlocked=\"Yes\"", text);
		Assert.True(g.LoadLevels());
		street = g.levels.list[1].lanes[1];
		Assert.Null(street.positions);
		Assert.Empty(street.obstacles);
		Assert.Equal(new[] { true, false, true, false }, g.levels.list.Take(4).Select(l => l.isUnlocked));
	}

	[Fact]
	public void SavedGameIsRestoredOnTheNextStart()
	{
		string data = Play.NewData();
		var host = Play.Start(data);
		// The first Play marks the new-version message seen, so the next start keeps the progress.
		host.Do("tap Play", "tap Cancel", "tap Back");
		var g = GameCtrl.Instance;
		var list = g.levels.list;
		list[0].bestUserTime = 9.5f;
		list[0].lastUserTime = 12f;
		list[1].isUnlocked = list[2].isUnlocked = true;
		list[1].bestUserTime = list[1].lastUserTime = 20f;
		g.Gems = 123;
		g.bonusLevelScores.Add(450);
		g.SaveGame();

		host = Play.Start(data);
		g = GameCtrl.Instance;
		list = g.levels.list;
		Assert.Equal(123, g.Gems);
		Assert.Equal(new[] { 450 }, g.bonusLevelScores);
		Assert.Equal(new[] { true, true, true, false }, list.Take(4).Select(l => l.isUnlocked));
		Assert.Equal(new[] { 9.5f, 12f, 20f, 20f, float.MaxValue, float.MaxValue, float.MaxValue, float.MaxValue },
			list.Take(4).SelectMany(l => new[] { l.bestUserTime, l.lastUserTime }));
		string map = host.Do("tap Play", "tap Cancel", "show");
		// Stars from the best times: level 1 under its best time, level 2 under its standard time, level 3 never finished.
		Assert.Contains("sprite 1/Star3: star1\nsprite 2/Star1: star1\nsprite 2/Star2: star1\nsprite 2/Star3: star0\nsprite 3/Star1: star0\n", map);
		Assert.Contains("4/lockGraphic: lock", map);
	}

	[Fact]
	public void ItemsAreBoughtAndSoldInGemsTimesTenOrInSocialPoints()
	{
		Play.Start();
		var g = GameCtrl.Instance;
		g.Gems = 25;
		Assert.False(g.BuyItem(3, 1));
		Assert.Equal(25, g.Gems);
		Assert.True(g.BuyItem(2, 1));
		Assert.Equal(5, g.Gems);
		Assert.True(g.SellItem(2, 1));
		Assert.Equal(25, g.Gems);

		// Social points come from the member's data; the scene field stands for them here.
		typeof(GameCtrl).GetField("socialPoints", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(g, 60);
		Assert.True(g.BuyItem(50, 2));
		Assert.Equal(new[] { 10, 50 }, new[] { g.SocialPoints, g.spentSocialPoints });
		Assert.False(g.BuyItem(11, 2));
		Assert.Equal(new[] { 10, 50 }, new[] { g.SocialPoints, g.spentSocialPoints });
		Assert.True(g.SellItem(50, 2));
		Assert.Equal(new[] { 60, 0, 25 }, new[] { g.SocialPoints, g.spentSocialPoints, g.Gems });
	}

	// Level 1 (best time 10 s, standard 20 s) from a touch that starts the clock, idle seconds, then five hops to the finish.
	static string Finish(Host host, int idle)
	{
		host.Do("swipe 0 10", "wait " + idle);
		for (int i = 0; i < 5; i++)
			host.Do("swipe 0 150");
		return host.Do("wait 2", "show");
	}

	static string Stars(int n)
	{
		return string.Concat(Enumerable.Range(1, 3).Select(i => "sprite Star" + i + ": star" + (i <= n ? 1 : 0) + "\n"));
	}

	[Fact]
	public void EndScreenGivesStarsByTimeAndGemsOncePerThreshold()
	{
		var host = Play.Start();
		host.Do("tap Play", "tap Cancel", "tap 1", "wait 2", "tap Start", "tap Play", "wait 3");
		var runs = new[] {
			(idle: 20, time: "21.5s", stars: 1, gems: "You earned         10 Gems", total: 10, record: true),
			(idle: 13, time: "14.5s", stars: 2, gems: "You earned         10 Gems", total: 20, record: true),
			(idle: 13, time: "14.5s", stars: 2, gems: "Earn 3 stars to get a reward!", total: 20, record: false),
			(idle: 0, time: "1.6s", stars: 3, gems: "You earned         10 Gems", total: 30, record: true),
			(idle: 0, time: "1.6s", stars: 3, gems: "No more gems for this level", total: 30, record: false) };
		foreach (var r in runs)
		{
			string end = Finish(host, r.idle);
			Assert.Contains("text textTime: Time: " + r.time, end);
			Assert.Contains(Stars(r.stars), end);
			Assert.Contains("text earnedGems: " + r.gems, end);
			Assert.Equal(r.gems.StartsWith("You"), end.Contains("sprite Gem: gem"));
			Assert.Equal(r.total, GameCtrl.Instance.Gems);
			Assert.Equal(r.record, end.Contains("sprite newRecordSprite"));
			host.Do("tap Retry", "wait 3");
		}
		Assert.Equal(1.6f, GameCtrl.Instance.levels.list[0].bestUserTime, 0.05f);
	}

	[Fact]
	public void MenuManagerCallsReturnsAndSwitches()
	{
		var host = Play.Start();
		var mm = MenuManager.Instance;
		mm.Call(mm.options);
		mm.Call(mm.tutorial);
		Assert.Contains("menu: tutorial\n", host.Show());
		mm.Return();
		Assert.Contains("menu: options\n", host.Show());
		mm.Return();
		Assert.Contains("menu: main\n", host.Show());
		mm.Return();
		Assert.Contains("menu: main\n", host.Show());

		// SwitchTo drops the way back; a missing menu changes nothing.
		mm.Call(mm.options);
		mm.SwitchTo(mm.tutorial);
		mm.Call(null);
		mm.SwitchTo(null);
		mm.Return();
		Assert.Contains("menu: tutorial\n", host.Show());
	}
}
