/*
 * Drives the game through a Host by scripted text commands (tap, type, wait, swipe, show) and
 * checks the printed screen for the account features: login, the saved session at start, the sync
 * prompt, bonus code quick registration, registration, gem purchases, avatars and member data
 * parsing. Most tests first write a Store with one member through Data and start the game on that
 * folder with Play.Start. LogIn and Shop replay fixed command lists. Several tests load the saved
 * Store with Service.Load to check what was recorded, or edit it and save it back before the next
 * start, so the order of Save and the next Start matters.
 */
using System;
using System.IO;
using System.Linq;
using Ralvirel;
using UnityEngine;
using Xunit;

/// <summary>Jobs 12 to 17, 19 and 21: login, session at start, sync, bonus code, register, gem shop, avatar, member data.</summary>
public class AccountJobsTests
{
	/// <summary>A fresh data folder whose member file holds ann (password secret, 30 points) with what set adds.</summary>
	static string Data(Action<Member> set = null)
	{
		// The new folder becomes persistentDataPath before the store is saved, and that same path
		// is what the method returns for Play.Start.
		Application.persistentDataPath = Play.NewData();
		Store store = new Store();
		// Tests below expect a member who signs up with ann's code to get referrer 1.
		Member ann = store.Add();
		ann.username = "ann";
		ann.password = "secret";
		ann.name = "Ann Lee";
		ann.points = 30;
		// set runs after the defaults, so it can replace any of them, for example rewards = 40 or
		// a profile JSON.
		if (set != null)
			set(ann);
		Service.Save(store);
		return Application.persistentDataPath;
	}

	static string LogIn(Host host, string user, string password)
	{
		// The order matters: the login page needs 0.2 s to open before typing, and the answer
		// needs 0.5 s before show prints the screen that is returned.
		return host.Do("tap Connect", "wait 0.2", "type usernameInput " + user, "type passwordInput " + password, "tap Login", "wait 0.5", "show");
	}

	/// <summary>From the main menu to level 1's shop, past the bonus code page or the v2 message when they come.</summary>
	static string Shop(Host host)
	{
		// Cancel is there for the bonus code page and Close for the v2 message; the second Play
		// then reaches the map, button 1 picks level 1 and Start opens its shop.
		return host.Do("tap Play", "tap Cancel", "tap Close", "tap Play", "wait 1", "tap 1", "wait 2", "tap Start", "wait 1", "show");
	}

	[Fact]
	public void LoginNeedsBothFieldsShowsTheServiceErrorAndAppliesTheMembersData()
	{
		var data = Data(m => m.rewards = 40);
		var host = Play.Start(data);
		// Login tapped with both fields empty must stay on the login page without asking the
		// service, so no error text appears.
		string empty = host.Do("tap Connect", "wait 0.2", "tap Login", "wait 0.5", "show");
		Assert.Contains("menu: login", empty);
		Assert.DoesNotContain("errorMessage", empty);
		Assert.Contains("text errorMessage: Invalid username or password", LogIn(host, "ann", "wrong"));
		string main = LogIn(host, "ann", "secret");
		Assert.Contains("menu: main", main);
		Assert.Contains("Logout", main);
		Assert.Contains("message: Congratulations | Since you're a sponsor you earned 40 from your referred friends", main);
		string shop = Shop(host);
		// 290 is the 250 a fresh account shows in other tests plus the 40 sponsor rewards set
		// through Data.
		Assert.Contains("text gems: 290", shop);
		// Social shows ann's 30 points from the member file.
		Assert.Contains("text social: 30", shop);
		// The last wait gives the logout time to finish before the screen and the saved state are
		// checked.
		host.Do("tap Back", "wait 1", "tap Back", "wait 1", "tap Logout", "wait 1.5");
		Assert.Contains("Connect", host.Show());
		// A later start stays logged out.
		Assert.Contains("Connect", Play.Start(data).Show());
	}

	[Fact]
	public void RegistrationBonusAndSponsorRewardsAreHandedOnce()
	{
		var host = Play.Start(Data(m => m.rewards = 40));
		LogIn(host, "ann", "secret");
		host.Do("tap Logout", "wait 1.5");
		string again = LogIn(host, "ann", "secret");
		Assert.Contains("Logout", again);
		Assert.DoesNotContain("Congratulations", again);
		// Still 290, not 330 or 580, so neither the 40 rewards nor the bonus were added again at
		// the second login.
		Assert.Contains("text gems: 290", Shop(host));
	}

	[Fact]
	public void SavedSessionIsConfirmedAtStartOrFallsBackToLocalProgress()
	{
		string data = Data();
		// This first host logs in so that a session is saved; every later start here reuses the
		// same folder.
		LogIn(Play.Start(data), "ann", "secret");
		var known = Play.Start(data);
		Assert.Contains("Logout", known.Show());
		Assert.Contains("text social: 30", Shop(known));
		// With the service down the session can't be confirmed, so the shop shows 250 gems and
		// social 0 instead of ann's 30 points.
		var down = Play.Start(data, serviceDown: true);
		string shop = Shop(down);
		Assert.Contains("text gems: 250", shop);
		Assert.Contains("text social: 0", shop);
		Store store = Service.Load();
		// Clearing every session makes the saved one unknown to the service at the next start.
		store.sessions.Clear();
		Service.Save(store);
		string unknown = Play.Start(data).Show();
		Assert.Contains("text reloginText: Your session has ended, please log in again", unknown);
		Assert.Contains("Connect", unknown);
	}

	[Fact]
	public void UnknownSessionWithAStoredCodeQuickRegistersAgain()
	{
		string data = Data();
		// Quick-registers with the code ann, so a code is kept on the device before the sessions
		// are cleared.
		Play.Start(data).Do("tap Play", "type ralvirelInput ann", "tap Submit", "tap NoThanks", "wait 0.5");
		Store store = Service.Load();
		store.sessions.Clear();
		Service.Save(store);
		var host = Play.Start(data);
		// Unlike the previous test, the stored code means no relogin message is shown.
		Assert.DoesNotContain("reloginText", host.Show());
		// Single also fails if the start left no session or more than one.
		Assert.Equal(2, Service.Load().sessions.Single().mid);
		Assert.Contains("text gems: 250", Shop(host));
	}

	[Theory]
	[InlineData("Sync", "text gems: 250")]
	[InlineData("DontSync", "text gems: 1000")]
	public void LoginWithLocalProgressAsksToSync(string choice, string gems)
	{
		// ann's stored profile says the bonus was received and holds 1000 gems, while the device
		// quick-registers and logs out first, so logging in as ann meets two different progresses.
		var host = Play.Start(Data(m => m.profile = "{\"receivedRegistrationBonus\":true,\"gems\":1000}"));
		host.Do("tap Play", "type ralvirelInput code", "tap Submit", "tap NoThanks", "wait 0.5", "tap Logout", "wait 1.5");
		Assert.Contains("dialog: sync", LogIn(host, "ann", "secret"));
		// The InlineData pairs each choice with the gems expected afterwards: 250 as after a quick
		// registration, or the 1000 in ann's profile.
		host.Do("tap " + choice, "wait 0.5");
		Assert.DoesNotContain("dialog: sync", host.Show());
		Assert.Contains(gems, Shop(host));
		// A new start on the same folder checks that the choice was saved, not only shown.
		Assert.Contains(gems, Shop(Play.Start(Application.persistentDataPath)));
	}

	[Fact]
	public void BonusCodeQuickRegistersTheDeviceWithTheReferrer()
	{
		var host = Play.Start(Data());
		// Submit with the code field empty keeps the bonus code page and doesn't offer NoThanks.
		string empty = host.Do("tap Play", "wait 0.5", "tap Submit", "show");
		Assert.Contains("menu: bonusCode", empty);
		Assert.DoesNotContain("NoThanks", empty);
		string main = host.Do("type ralvirelInput ann", "tap Submit", "tap NoThanks", "wait 0.5", "show");
		Assert.Contains("menu: main", main);
		Assert.Contains("Logout", main);
		// members[1] is the member added by this quick registration, after ann at index 0.
		Assert.Equal(1, Service.Load().members[1].referrer);
		Assert.Contains("text gems: 250", Shop(host));
	}

	[Fact]
	public void BonusCodeShowsTheServiceError()
	{
		// No Data folder is needed here: the service being down makes Submit fail before any
		// member is read.
		var host = Play.Start(serviceDown: true);
		string page = host.Do("tap Play", "type ralvirelInput ann", "tap Submit", "tap NoThanks", "wait 0.5", "show");
		Assert.Contains("menu: bonusCode", page);
		Assert.Contains("text errorMessage: Could not connect to the server", page);
		Assert.Contains("Submit", page);
	}

	[Fact]
	public void RegisterWithTheCodeThenLogIn()
	{
		var host = Play.Start(Data());
		host.Do("tap Connect", "wait 0.2", "tap Register", "type ralvirelInput ann", "tap Submit");
		// The code submitted on the register page is kept in ralvirelInput when the page is
		// reopened.
		Assert.Contains("input ralvirelInput: ann", host.Do("tap Register", "show"));
		// ann already exists, so this first attempt must fail; only the username is changed for
		// the second.
		host.Do("type usernameInput ann", "type passwordInput pw", "tap Register", "wait 0.5");
		Assert.Contains("text errorMessage: This username is already taken", host.Show());
		host.Do("type usernameInput bob", "tap Register", "wait 0.5");
		Assert.Contains("text thankYouText: Thank you for registering! Log in with your new account.", host.Show());
		// Referrer 1 links the new member bob to ann through the code.
		Assert.Equal(1, Service.Load().members[1].referrer);
		host.Do("type usernameInput bob", "type passwordInput pw", "tap Login", "wait 0.5");
		Assert.Contains("Logout", host.Show());
	}

	[Fact]
	public void GemShopPurchaseFailsUnpaidAndAddsThePackWhenPaid()
	{
		var host = Play.Start(Data());
		LogIn(host, "ann", "secret");
		Shop(host);
		// No payment is set up yet, so the TeaCup purchase fails as not paid.
		Assert.Contains("message: Product Purchase Failed | 1 Purchase not paid", host.Do("tap MoreGems", "tap TeaCup", "show"));
		// Marks the next purchase as paid, so the Tub tap that follows succeeds.
		SA_Singleton<AndroidInAppPurchaseManager>.instance.PayNextPurchaseForTest();
		Assert.Contains("message: Gems Added | You bought Tub Of Gems", host.Do("tap Tub", "wait 0.5", "show"));
		// 2450 is 2200 more than the 250 a plain login shows in the shop.
		Assert.Contains("text gems: 2450", host.Do("tap Back", "show"));
		// Single proves the failed TeaCup buy was not recorded, only the paid Tub with its price.
		Purchase told = Service.Load().purchases.Single();
		Assert.Equal("Tub Of Gems", told.product);
		Assert.Equal("1.99", told.price);
		// A new start on the same folder still shows 2450, so the pack was saved.
		Assert.Contains("text gems: 2450", Shop(Play.Start(Application.persistentDataPath)));
	}

	[Fact]
	public void UnconsumedPurchaseIsConsumedAtStartAndTheShopWaitsTillThen()
	{
		// A Host built directly starts on the Start button screen, so the purchase below happens
		// before the game begins.
		var host = new Host(Play.NewData(), 1, false);
		var store = SA_Singleton<AndroidInAppPurchaseManager>.instance;
		store.PayNextPurchaseForTest();
		// This paid purchase is left unconsumed, to be found when Start is tapped.
		store.purchase("com.selrodor.runbunnyrun.rbr_30000_gems");
		string start = host.Do("tap Start", "wait 0.5", "show");
		Assert.Contains("message: Unfinished purchases found | Number of purchases 1", start);
		// While the found purchase is still being consumed the gem shop only answers Please wait.
		Assert.Contains("message: Please wait", host.Do("tap Play", "tap Cancel", "tap Start", "tap MoreGems", "tap TeaCup", "show"));
		// Three more seconds let the consumption finish and report the pack.
		Assert.Contains("message: Gems Added | You bought Huge Treasure Chest Of Gems", host.Do("wait 3", "show"));
		Assert.Contains("text gems: 36000", host.Do("tap Back", "show"));
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void MembersAvatarIsShownInTheShopAndOnTheEndScreen(bool hasAvatar)
	{
		// avatar and fullAvatar both get a file: URI of a.png in the data folder when hasAvatar is
		// true.
		string data = Data(m => m.avatar = m.fullAvatar = hasAvatar ? new Uri(Path.Combine(Application.persistentDataPath, "a.png")).AbsoluteUri : "");
		// The WWW class reads file: URIs straight from disk, so this file has to exist before the
		// game starts.
		File.WriteAllBytes(Path.Combine(data, "a.png"), Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4z8AAAAMBAQDJ/pLvAAAAAElFTkSuQmCC"));
		var host = Play.Start(data);
		LogIn(host, "ann", "secret");
		string shop = Shop(host);
		// Three upward swipes finish level 1 and reach the end screen, where the full avatar is
		// shown.
		string end = host.Do("tap Play", "wait 4", "swipe 0 150", "swipe 0 150", "swipe 0 150", "wait 2", "show");
		Assert.Contains("menu: endLevel", end);
		Assert.Equal(hasAvatar, shop.Contains("image shop/tk2dSprite"));
		Assert.Equal(hasAvatar, end.Contains("image endLevel/fullAvatar"));
		// Without an avatar the shop falls back to the avatar_default sprite instead of an image.
		Assert.Equal(!hasAvatar, shop.Contains("sprite avatar: avatar_default"));
	}

	[Fact]
	public void MemberDataIsParsedWithDefaultsForNonStrings()
	{
		var host = Play.Start();
		// The first JustAnotherNewScript found on any object once the game has started.
		var s = Engine.Objects.Select(o => o.GetComponent<JustAnotherNewScript>()).First(c => c != null);
		Assert.Equal(new[] { "42", "Sam Sample", "sam", "Male", "120", "Ann", "default", "default", "7" },
			new[] { s.mid, s.MembersName, s.Username, s.gender, s.MemberPoints, s.ReferrersName, s.Avatar, s.FullAvatar, s.GameID });
		Assert.Equal(new[] { "0", "3", "0", "1", "0", "0" },
			new[] { s.SponsorRewards, s.PrizeStarsLevel1, s.PrizeStarsLevel2, s.PrizeStarsLevel3, s.PrizeStarsLevel4, s.PrizeEntries });
		Assert.Equal(new[] { "9", "0", "gems", "500", "default", "{}" }, new[] { s.id, s.notified, s.type, s.prize, s.image, s.MembersProfile });
		// No recent weekly prize: the rest is still read.
		var none = new GameObject("noPrize").AddComponent<JustAnotherNewScript>();
		// The lazy .*? stops at the first ], so only the RecentWeeklyPrizes array is emptied, as
		// long as its items hold no ].
		none.Json = System.Text.RegularExpressions.Regex.Replace(s.Json, @"""RecentWeeklyPrizes"":\[.*?\]", @"""RecentWeeklyPrizes"":[]");
		// Waiting a moment lets the new component parse the Json it was given.
		host.Do("wait 0.1");
		Assert.Equal(new[] { "42", "3", "{}" }, new[] { none.mid, none.PrizeStarsLevel1, none.MembersProfile });
	}
}
