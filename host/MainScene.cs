// The host's Main scene: GameCtrl, MenuManager, camera, sounds, payments and every menu, built from the game's classes with blank placeholders.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

partial class MainScene
{
	/// <summary>
	/// Set by Build, which also gives it its loading and sync dialogs, its HUD texts and its menus.
	/// </summary>
	public GameCtrl gameCtrl;
	/// <summary>
	/// MakeMenu copies this into every menu, so Build sets it before the first menu is made.
	/// </summary>
	public MenuManager menuManager;
	/// <summary>
	/// Parent of every menu that MakeMenu creates.
	/// </summary>
	public GameObject menusRoot;
	/// <summary>
	/// Handed to every menu by MakeMenu; it carries the low-pass filter that Host's show reads.
	/// </summary>
	public AudioSource music;

	/// <summary>
	/// True gives the chooseLevel slot a LevelMenu grid, false a MapMenu.
	/// </summary>
	readonly bool grid;
	/// <summary>
	/// Clips by name, one cache per MainScene; Host makes a new MainScene each time it builds the
	/// Main scene, so the cache starts empty then.
	/// </summary>
	readonly Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();

	// A member-data answer as the service sends it, for JustAnotherNewScript.
	const string SampleMemberJson = "{\"mid\":\"42\",\"MembersName\":\"Sam Sample\",\"Username\":\"sam\",\"gender\":\"Male\","
		+ "\"MemberPoints\":\"120\",\"ReferrersName\":\"Ann\",\"Avatar120x120\":\"default\",\"Avatar800x1200\":\"default\","
		+ "\"SponsorRewards\":\"\",\"PrizeStarsLevel1\":\"3\",\"PrizeStarsLevel2\":2,\"PrizeStarsLevel3\":\"1\",\"PrizeStarsLevel4\":false,"
		+ "\"PrizeEntries\":4,\"RecentWeeklyPrizes\":[{\"id\":\"9\",\"notified\":\"0\",\"type\":\"gems\",\"prize\":\"500\",\"image\":\"default\"},"
		+ "{\"id\":\"8\",\"notified\":\"1\",\"type\":\"gems\",\"prize\":\"100\",\"image\":\"default\"}],\"MembersProfile\":\"\"}";

	public MainScene(bool grid)
	{
		this.grid = grid;
	}

	// One clip object per name, so menus that share a clip keep playing it.
	AudioClip Clip(string name)
	{
		// Main, options and both shops all ask for "menu" and get the same clip object.
		AudioClip c;
		if (!clips.TryGetValue(name, out c))
			clips[name] = c = Make.Clip(name);
		return c;
	}

	AudioClipContainer Container(GameObject go, string clipName)
	{
		// The container goes on go itself; the caller stores the returned component in a menu or
		// the manager.
		var c = go.AddComponent<AudioClipContainer>();
		c.clip = Clip(clipName);
		return c;
	}

	public T MakeMenu<T>(string name, string clipName, bool lowPass) where T : Menu
	{
		// Needs menusRoot, menuManager and music already set, as Build does before its first menu.
		// The clip is optional, and lowPass becomes the menu's low-pass flag, true only for the
		// pause menu here. Every menu starts inactive.
		var menu = Make.With<T>(name, menusRoot);
		menu.menuManager = menuManager;
		menu.music = music;
		menu.lowPassFilter = lowPass;
		if (clipName != null)
			menu.clip = Container(menu.gameObject, clipName);
		menu.gameObject.SetActive(false);
		return menu;
	}

	static GameObject Group(string name, GameObject parent, bool active)
	{
		// Used for dialogs and messages that start hidden, and for content groups that start
		// shown.
		var go = Make.Obj(name, parent);
		go.SetActive(active);
		return go;
	}

	static tk2dSprite Sprite(string name, GameObject parent, string id)
	{
		// id is the sprite to show, e.g. "lock" or "star0".
		var s = Make.With<tk2dSprite>(name, parent);
		s.SetSprite(id);
		return s;
	}

	static tk2dSprite[] Stars(GameObject parent)
	{
		// Three sprites, Star1 to Star3, all starting as "star0".
		var stars = new tk2dSprite[3];
		for (int i = 0; i < 3; i++)
			stars[i] = Sprite("Star" + (i + 1), parent, "star0");
		return stars;
	}

	// Buttons given as name, handler pairs, each sending to the menu.
	static void Buttons(Component menu, params string[] pairs)
	{
		// Read two at a time as a name, then a handler; each button lives on the menu and sends to
		// it.
		for (int i = 0; i < pairs.Length; i += 2)
			Make.Button(pairs[i], menu.gameObject, menu.gameObject, pairs[i + 1]);
	}

	static GameObject Button(string name, GameObject parent, Component target, string handler)
	{
		// Parent and target may differ: the Sync button sits in the sync group but sends to
		// GameCtrl.
		return Make.Button(name, parent, target.gameObject, handler).gameObject;
	}

	static Transform Find(Transform t, string name)
	{
		// Depth first by exact object name, t included; null when nothing matches, which leaves
		// that HUD field null.
		if (t.name == name)
			return t;
		for (int i = 0; i < t.childCount; i++)
		{
			var found = Find(t.GetChild(i), name);
			if (found != null)
				return found;
		}
		return null;
	}

	public void Build()
	{
		// Order matters: GameCtrl, MenuManager, the menus root and the music source exist before
		// any menu, because MakeMenu wires each menu to them. BuildWorld runs before the menus,
		// whose builders read level, editorLevel, hudControls and bunny. main is built before
		// login, which keeps it, and register before bonusCode, which keeps that.
		var gc = Make.Obj("GameCtrl");
		gameCtrl = gc.AddComponent<GameCtrl>();
		gc.AddComponent<Ralvirel.SaveData>();
		menuManager = Make.With<MenuManager>("MenuManager");
		menusRoot = Make.Obj("Menus");

		var cam = Make.Obj("Main Camera", null, 0, 384, -20);
		// Camera.main finds a camera by this tag, and Host's ScreenPoint tries that camera first.
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		music = Make.With<AudioSource>("MusicSource");
		// Host's show reads this filter's enabled flag through the music source of options, so the
		// source needs the component.
		music.gameObject.AddComponent<AudioLowPassFilter>();
		var sound = Make.With<SoundPlayer>("SoundPlayer");
		// The same source goes to options as its sound, so the sound toggle, and show's "sound
		// on/off", concern this player.
		sound.source = sound.gameObject.AddComponent<AudioSource>();
		var pay = Make.Obj("PaymentManager");
		pay.AddComponent<PaymentManager>();
		pay.AddComponent<Ralvirel.AppStorePurchase>();
		Make.With<JustAnotherNewScript>("JustAnotherNewScript").Json = SampleMemberJson;

		// GameCtrl's own placeholders; they travel with it (DontDestroyOnLoad).
		gameCtrl.numberOfMadeLevels = 8;	// the levels of Resources/levels.xml
		// Both dialogs hang under GameCtrl and start hidden; show lists either one as a dialog
		// line while it is active.
		gameCtrl.loading = Group("loading", gc, false);
		Make.Text("loadingText", gameCtrl.loading, "Loading...");
		gameCtrl.sync = Group("sync", gc, false);
		Make.Text("syncText", gameCtrl.sync, "Keep the progress of this device for your account?");
		Button("Sync", gameCtrl.sync, gameCtrl, "SyncWithServer");
		Button("DontSync", gameCtrl.sync, gameCtrl, "DontSyncWithServer");

		// The jungle and city music containers hang under the MenuManager object.
		menuManager.jungleMusic = Container(Make.Obj("jungleMusic", menuManager.gameObject), "jungle");
		menuManager.cityMusic = Container(Make.Obj("cityMusic", menuManager.gameObject), "city");

		BuildWorld();

		var main = BuildMain();
		menuManager.main = main;
		menuManager.hud = BuildHud();
		// Both kinds are named chooseLevel, so commands reach the level chooser by one name
		// whichever is built.
		menuManager.chooseLevel = grid ? (Menu)BuildGrid() : BuildMap();
		menuManager.endLevel = BuildEndLevel();
		menuManager.pause = MakeMenu<PauseMenu>("pause", "jungle", true);
		Buttons(menuManager.pause, "Resume", "OnButtonResume", "Retry", "OnButtonRetry", "Quit", "OnButtonQuit");
		// One options menu serves both the manager and GameCtrl, built around the SoundPlayer's
		// source.
		menuManager.options = gameCtrl.options = BuildOptions(sound.source);
		menuManager.shop = BuildShop();
		menuManager.gemShop = MakeMenu<GemShopMenu>("gemShop", "menu", false);
		// The cast reaches the gem shop's own text fields through the manager's slot.
		var gemShop = (GemShopMenu)menuManager.gemShop;
		gemShop.gems = Make.Text("gems", gemShop.gameObject);
		gemShop.social = Make.Text("social", gemShop.gameObject);
		Buttons(gemShop, "Back", "OnButtonBack", "Invite", "OnInvite", "TeaCup", "OnTeaCup", "Tub", "OnTub",
			"Crate", "OnCrate", "HandCart", "OnHandCart", "HugeTreasure", "OnHugeTreasure");
		menuManager.tutorial = MakeMenu<Menu>("tutorial", "menu", false);
		Make.Text("tutorialText", menuManager.tutorial.gameObject, "Swipe to hop. Collect every carrot, then reach the finish.");
		// The tutorial's only button is Back, which sends Return.
		Buttons(menuManager.tutorial, "Back", "Return");
		menuManager.register = BuildRegister();
		menuManager.login = BuildLogin(main);
		menuManager.bonusCode = BuildBonusCode((RegisterMenu)menuManager.register);
		menuManager.editorMain = BuildEditorMain();
		menuManager.editor = BuildEditor();
	}

	MainMenu BuildMain()
	{
		// Its three extra scripts sit on the main menu's own object, next to MainMenu.
		var m = MakeMenu<MainMenu>("main", "menu", false);
		var go = m.gameObject;
		go.AddComponent<Ralvirel.Login>();
		go.AddComponent<Ralvirel.GameInformation>();
		go.AddComponent<Ralvirel.QuickRegister>();
		m.level = level.gameObject;
		m.editorLevel = editorLevel.gameObject;
		gameCtrl.mainMenu = m;
		Buttons(m, "Play", "OnPlayGame", "Tutorial", "OnTutorial", "Options", "OnOptions", "Editor", "OnEditor");
		m.connectButton = Button("Connect", go, m, "TryLogin");
		m.logoutButton = Button("Logout", go, m, "Logout");
		// Connect shows from the start; Logout starts hidden.
		m.logoutButton.SetActive(false);
		// The session message starts hidden, and its OK button sends ReloginMessage back to main.
		m.reloginMessage = Group("reloginMessage", go, false);
		Make.Text("reloginText", m.reloginMessage, "Your session has ended, please log in again");
		Button("ReloginOK", m.reloginMessage, m, "ReloginMessage");

		// The v2 message: a prefab whose close button removes the whole copy.
		var v2 = Make.Obj("v2Msg");
		Make.Text("v2Text", v2, "Welcome to the new version! Your progress starts anew.");
		var close = Make.Button("Close", v2, null, "SelfDestroy");
		close.gameObject.AddComponent<DestroyMessage>();
		// main keeps the prefab made from the v2 object above; the close button carries
		// DestroyMessage for SelfDestroy.
		m.v2Msg = Make.Prefab(v2);

		// Decoration: baby bunnies, particles drawn to the centre, particles sorted on layer 1.
		for (int i = 1; i <= 2; i++)
		{
			// Two baby bunnies at x = -300 and -600, y = -250, each with a sprite, a sprite
			// animator and a BabyBunnyAnimator.
			var baby = Make.Obj("BabyBunny" + i, go, -300 * i, -250);
			baby.AddComponent<tk2dSprite>();
			baby.AddComponent<tk2dSpriteAnimator>();
			baby.AddComponent<BabyBunnyAnimator>();
		}
		var sparkles = Make.Obj("Sparkles", go, 200, 150);
		var systems = new List<ParticleSystem>();
		for (int i = 0; i <= 2; i++)
		{
			// For i = 0 the system goes on Sparkles itself; 1 and 2 go on children at x = 50 and
			// 100 from it. Each gets a MeshRenderer and emits 5 particles at once.
			var ps = (i == 0 ? sparkles : Make.Obj("Sparkles" + i, sparkles, 50 * i, 0)).AddComponent<ParticleSystem>();
			ps.gameObject.AddComponent<MeshRenderer>();
			ps.Emit(5);
			systems.Add(ps);
		}
		sparkles.AddComponent<ParticleForceRendering>();
		Make.With<ParticleMagnet>("ParticleMagnet", go).particleSystemsToAffect = systems.ToArray();
		// Of the menus made through MakeMenu, this is the only one turned back on, so main is the
		// menu showing when the Main scene comes up.
		go.SetActive(true);
		return m;
	}

	HUDMenu BuildHud()
	{
		var h = MakeMenu<HUDMenu>("hud", "jungle", false);
		var go = h.gameObject;
		go.AddComponent<Animator>();
		// The controls move under the HUD, so they hide and show with it. The four transforms are
		// then found inside them by exact name.
		hudControls.transform.parent = go.transform;
		h.dpad = Find(hudControls.transform, "dpad");
		h.knob = Find(hudControls.transform, "knob");
		h.leftFinger = Find(hudControls.transform, "leftFinger");
		h.rightFinger = Find(hudControls.transform, "rightFinger");
		h.itemsText = Make.Text("itemsText", go, "0/0");
		Buttons(h, "Pause", "OnPauseButton");
		// GameCtrl's message, hint and timer texts live in the HUD and show only while it is
		// active; the timer starts at "0.0s".
		gameCtrl.messageText = Make.Text("messageText", go);
		gameCtrl.hintText = Make.Text("hintText", go);
		gameCtrl.timerText = Make.Text("timerText", go, "0.0s");
		gameCtrl.hudMenu = h;
		bunny.hud = h;
		return h;
	}

	// The level button of the grid and the editor: a tk2dUIItem that sends RouteClick to itself.
	Transform LevelButtonPrefab()
	{
		// Grid and editor each call this and get their own prefab; its click message RouteClick
		// goes to the button's object, where LevelButton sits.
		var b = Make.Obj("LevelButton");
		b.AddComponent<tk2dUIItem>().SendMessageOnClickMethodName = "RouteClick";
		var lb = b.AddComponent<LevelButton>();
		lb.text = Make.Text("text", b);
		lb.@lock = Sprite("lock", b, "lock");
		lb.stars = Stars(b);
		Make.Prefab(b);
		return b.transform;
	}

	LevelMenu BuildGrid()
	{
		var m = MakeMenu<LevelMenu>("chooseLevel", "menu", false);
		m.levelButtonPrefab = LevelButtonPrefab();
		m.pageMovingTime = 0.5f;
		m.nextButton = Button("Next", m.gameObject, m, "NextPage");
		m.previousButton = Button("Previous", m.gameObject, m, "PreviousPage");
		Buttons(m, "Back", "OnButtonBack");
		return m;
	}

	MapMenu BuildMap()
	{
		var m = MakeMenu<MapMenu>("chooseLevel", "menu", false);
		var go = m.gameObject;
		// The box that a tap on the map meets (OnMouseUpAsButton), off to the side so that no world box overlaps it.
		Make.Box(go, 1000, 1000).center = new Vector3(3000, 384, 50);
		m.MovingMapSpeed = 3000;
		m.zoomSpeed = 1;
		m.zoomDelay = 0.1f;
		m.KineticScrollingSpeed = 200;
		m.maxKineticScrollingValue = 600;

		var guiCam = Make.Obj("guiCamera", go, 0, 384, -20);
		guiCam.AddComponent<Camera>();
		m.guiCamera = guiCam.AddComponent<tk2dCamera>();
		m.backBtn = Button("Back", go, m, "OnButtonBack");

		// The path: button k (named k, 1-based) on waypoint 2k-2, a bend between buttons.
		int[] numbers = { 1, 2, 3, 4, 5, 6, -1, 7, 8 };
		m.levels = Make.Obj("levels", go).transform;
		m.waypoints = Make.Obj("waypoints", go).transform;
		m.bonusLevelsParent = Make.Obj("bonusLevels", go).transform;
		m.bonusLevels = new[] { Make.With<BonusLevelVariables>("bonus1", m.bonusLevelsParent.gameObject) };
		m.levelBtns = new MapLevelButton[numbers.Length];
		// Two waypoints per button: 18 for the nine entries.
		m.points = new Transform[numbers.Length * 2];
		for (int k = 0; k < numbers.Length; k++)
		{
			// Worked positions: k = 0 puts point0 and button "1" at (-200, 0) and point1 at (0,
			// 300). k = 1 puts point2 and button "2" at (200, 600). Entry k = 6 holds -1, so
			// button "7" is a bonus with text "Bonus 1", and buttons "8" and "9" carry levels 7
			// and 8.
			float x = k % 2 == 0 ? -200 : 200, y = k * 600;
			m.points[2 * k] = Make.Obj("point" + (2 * k), m.waypoints.gameObject, x, y).transform;
			m.points[2 * k + 1] = Make.Obj("point" + (2 * k + 1), m.waypoints.gameObject, 0, y + 300).transform;
			var b = Make.With<MapLevelButton>((k + 1).ToString(), m.levels.gameObject, x, y);
			Make.Box(b.gameObject, 120, 120);
			b.levelNumber = numbers[k];
			b.lockGraphic = Sprite("lockGraphic", b.gameObject, "lock").gameObject;
			b.stars = Stars(b.gameObject);
			// Stars and the number text start hidden on every map button.
			foreach (var s in b.stars)
				s.gameObject.SetActive(false);
			b.text = Make.Text("text", b.gameObject, numbers[k] > 0 ? numbers[k].ToString() : "Bonus " + -numbers[k]);
			b.text.gameObject.SetActive(false);
			m.levelBtns[k] = b;
		}

		// The map bunny's pivot starts at the first waypoint's x, at y = 0 and z = -5.
		var pivot = Make.Obj("bunnyPivot", go, m.points[0].localPosition.x, 0, -5);
		var bm = Make.With<BunnyMap>("mapBunny", pivot);
		bm.gameObject.AddComponent<tk2dSprite>();
		bm.gameObject.AddComponent<tk2dSpriteAnimator>();
		bm.speed = 800;
		bm.pivot = pivot.transform;
		m.bunny = bm;

		var popupRoot = Group("popupRoot", go, false);
		var p = Make.With<PopUPLevelInfo>("popup", popupRoot);
		p.tween = p.gameObject.AddComponent<iTweenEvent>();
		p.levelNumber = Make.Text("levelNumber", p.gameObject);
		p.bestTime = Make.Text("bestTime", p.gameObject);
		p.stars = Stars(p.gameObject);
		p.smallScale = new Vector3(0.1f, 0.1f, 1);
		// Both popup buttons are named Start and differ only by handler, StartLevel or
		// StartBonusLevel, each sent to the map menu. Press chooseLevel with a handler picks the
		// right one, while tap Start needs an index.
		p.startLevelBtn = Button("Start", p.gameObject, m, "StartLevel");
		p.startBonusBtn = Button("Start", p.gameObject, m, "StartBonusLevel");
		m.popup = p;
		return m;
	}

	EndLevelMenu BuildEndLevel()
	{
		var m = MakeMenu<EndLevelMenu>("endLevel", "jungle", false);
		var go = m.gameObject;
		m.stars = Stars(go);
		m.textTime = Make.Text("textTime", go);
		m.textRecord = Make.Text("textRecord", go);
		m.newRecordSprite = Sprite("newRecordSprite", go, "new_record").gameObject;
		m.bonusSocialPoints = Group("bonusSocialPoints", go, false);
		// An object holding the earned-gems text next to a gem sprite.
		m.earnedGemsText = Make.Obj("earnedGemsText", go);
		Make.Text("earnedGems", m.earnedGemsText);
		Sprite("Gem", m.earnedGemsText, "gem");
		m.avatar = Sprite("avatar", go, "avatar_default");
		m.comingSoonMessage = Group("comingSoonMessage", go, false);
		Make.Text("comingSoonText", m.comingSoonMessage, "More levels coming soon!");
		Button("CloseComingSoon", m.comingSoonMessage, m, "OnCloseComingSoon");
		Buttons(m, "Retry", "OnButtonRetry", "Next", "OnButtonPlay", "Home", "OnButtonHome", "Pause", "OnButtonPause");
		var full = Make.Obj("fullAvatar", go);
		// GameCtrl's full avatar renderer starts on a hidden object under endLevel; once it is
		// active and its material has a texture, show lists it as an image.
		gameCtrl.fullAvatar = full.AddComponent<MeshRenderer>();
		full.SetActive(false);
		return m;
	}

	OptionsMenu BuildOptions(AudioSource sound)
	{
		var m = MakeMenu<OptionsMenu>("options", "menu", false);
		var go = m.gameObject;
		m.sound = sound;
		// The Sound and Music buttons carry the sprites the menu keeps for them.
		m.spriteSound = Button("Sound", go, m, "OnButtonSound").AddComponent<tk2dSprite>();
		m.spriteMusic = Button("Music", go, m, "OnButtonMusic").AddComponent<tk2dSprite>();
		// The input label is a text on the Input button itself, starting at "Swipe".
		m.inputText = Make.Text("inputText", Button("Input", go, m, "OnChangeInput"), "Swipe");
		m.speedText = Make.Text("speedText", go, "Speed: 50");
		m.dragText = Make.Text("dragText", go, "Drag: 25");
		// Both field names are keys in Host's change table, so set speedScroll sends OnScrollSpeed
		// and set dragScroll sends OnScrollDrag.
		m.speedScroll = Make.With<tk2dUIScrollbar>("speedScroll", go);
		m.dragScroll = Make.With<tk2dUIScrollbar>("dragScroll", go);
		Buttons(m, "Back", "OnButtonBack");
		return m;
	}

	ShopMenu BuildShop()
	{
		var m = MakeMenu<ShopMenu>("shop", "menu", false);
		var go = m.gameObject;
		m.avatar = Sprite("avatar", go, "avatar_default");
		m.gems = Make.Text("gems", go);
		m.social = Make.Text("social", go);
		// Prices: gems are charged at price x 10 (currency 1), social points at price (currency 2).
		m.threeSecondsPrice = 1; m.threeSecondsCurrency = 1;
		m.speedBoostPrice = 2; m.speedBoostCurrency = 1;
		m.babyMagnetPrice = 50; m.babyMagnetCurrency = 2;
		m.slowTrafficPrice = 3; m.slowTrafficCurrency = 1;
		Buttons(m, "ThreeSeconds", "OnThreeSeconds", "SpeedBoost", "OnSpeedBoost", "BabyMagnet", "OnBabyMagnet",
			"SlowTraffic", "OnSlowTraffic", "MoreGems", "OnMoreGems", "Play", "OnButtonPlay", "Back", "OnButtonBack");
		return m;
	}

	RegisterMenu BuildRegister()
	{
		var m = MakeMenu<RegisterMenu>("register", "menu", false);
		var go = m.gameObject;
		go.AddComponent<Ralvirel.Register>();
		m.ralvirelInput = Make.With<tk2dUITextInput>("ralvirelInput", go);
		// These two field names are keys in Host's change table, so typing into them sends
		// OnChangeUserName and OnChangePassword. ralvirelInput has no key, so typing there sends
		// nothing.
		m.usernameInput = Make.With<tk2dUITextInput>("usernameInput", go);
		m.passwordInput = Make.With<tk2dUITextInput>("passwordInput", go);
		m.errorMessage = Make.Text("errorMessage", go);
		Buttons(m, "Register", "OnRegister", "Cancel", "OnCancel");
		return m;
	}

	LoginMenu BuildLogin(MainMenu main)
	{
		var m = MakeMenu<LoginMenu>("login", "menu", false);
		var go = m.gameObject;
		go.AddComponent<Ralvirel.Login>();
		m.usernameInput = Make.With<tk2dUITextInput>("usernameInput", go);
		m.passwordInput = Make.With<tk2dUITextInput>("passwordInput", go);
		m.errorMessage = Make.Text("errorMessage", go);
		m.onLoggedInTarget = main;
		// The not-registered content shows from the start, while the thank-you content below
		// starts hidden.
		m.notRegisteredContent = Make.Obj("notRegisteredContent", go);
		Make.Text("notRegisteredText", m.notRegisteredContent, "Not a member yet?");
		Button("Register", m.notRegisteredContent, m, "OnRegister");
		m.thankYouContent = Group("thankYouContent", go, false);
		Make.Text("thankYouText", m.thankYouContent, "Thank you for registering! Log in with your new account.");
		Buttons(m, "Login", "OnLogin", "Cancel", "OnCancel");
		return m;
	}

	BonusCodeMenu BuildBonusCode(RegisterMenu register)
	{
		var m = MakeMenu<BonusCodeMenu>("bonusCode", "menu", false);
		var go = m.gameObject;
		go.AddComponent<Ralvirel.QuickRegister>();
		m.registerMenu = register;
		m.errorMessage = Make.Text("errorMessage", go);
		// The code-entry group shows from the start, with its input and Submit inside; the
		// askingRegister group below starts hidden.
		m.bonuseCode = Make.Obj("bonuseCode", go);
		Make.Text("bonusCodeText", m.bonuseCode, "Got a referral code? Enter it for a bonus.");
		m.ralvirelInput = Make.With<tk2dUITextInput>("ralvirelInput", m.bonuseCode);
		Button("Submit", m.bonuseCode, m, "Submit");
		m.askingRegister = Group("askingRegister", go, false);
		Make.Text("askingRegisterText", m.askingRegister, "Register an account, or play as a guest?");
		Button("Register", m.askingRegister, m, "OnRegister");
		Button("NoThanks", m.askingRegister, m, "NoThanks");
		Buttons(m, "Cancel", "OnCancel");
		return m;
	}

	EditorMenu BuildEditorMain()
	{
		var m = MakeMenu<EditorMenu>("editorMain", "menu", false);
		m.levelButtonPrefab = LevelButtonPrefab();
		m.pageMovingTime = 0.5f;
		// The editor's grid offers 40 level slots and its own button prefab, separate from the
		// chooser's.
		m.numberOfLevels = 40;
		m.nextButton = Button("Next", m.gameObject, m, "NextPage");
		m.previousButton = Button("Previous", m.gameObject, m, "PreviousPage");
		Buttons(m, "Back", "OnButtonBack", "Save", "OnSave", "Load", "OnLoad");
		return m;
	}

	// Tool pages: 0 lane and style, 1 road types, 2 vehicles, 3 obstacles, blockers and power-ups.
	static int ToolPage(string handler)
	{
		// Matching is by prefix: a name beginning SetRoad gives 1, SetVehicle gives 2, and
		// AddObstacle, AddPowerup or Blocker gives 3. Anything else gives 0.
		if (handler.StartsWith("SetRoad"))
			return 1;
		if (handler.StartsWith("SetVehicle"))
			return 2;
		if (handler.StartsWith("AddObstacle") || handler.StartsWith("AddPowerup") || handler.StartsWith("Blocker"))
			return 3;
		return 0;
	}

	EditorHUDMenu BuildEditor()
	{
		var m = MakeMenu<EditorHUDMenu>("editor", "menu", false);
		var go = m.gameObject;
		Buttons(m, "Back", "OnBack");
		var tools = Make.Obj("materials", go);
		m.materials = tools.transform;
		m.speedSlider = Make.With<tk2dUIScrollbar>("speedSlider", tools);
		m.dirLeftButton = Button("DirLeft", tools, m, "OnDirLeft").transform;
		m.dirRightButton = Button("DirRight", tools, m, "OnDirRight").transform;
		m.removeCarSprite = Button("RemoveCar", tools, m, "OnRemoveCar").AddComponent<tk2dSprite>();
		Button("NextPage", tools, m, "OnNextPage");
		Button("PreviousPage", tools, m, "OnPreviousPage");
		Button("HideTools", tools, m, "OnHideTools");
		// The difficulty drop-down's selected text starts at "1".
		var difficulty = Make.With<tk2dUIDropDownMenu>("difficulty", tools);
		difficulty.selectedTextMesh = Make.Text("difficultyText", difficulty.gameObject, "1");
		// Page i is named Page(i + 1), so ToolPage's 3 means Page4.
		m.pages = new GameObject[4];
		for (int i = 0; i < m.pages.Length; i++)
			m.pages[i] = Make.Obj("Page" + (i + 1), tools);
		// Every other tool handler gets a button of its own name on its page.
		string[] done = { "OnBack", "OnDirLeft", "OnDirRight", "OnRemoveCar", "OnCarRemoved", "OnSpeed" };
		// Only public, parameterless, void methods declared on EditorHUDMenu itself, not inherited
		// ones, are taken, minus those named in done. OnSpeed is reached through the speed
		// slider's change message instead. A leading "On" is dropped from the button name, so a
		// handler OnX gets a button X sending OnX on the page ToolPage picks.
		foreach (var h in typeof(EditorHUDMenu).GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
			if (h.GetParameters().Length == 0 && h.ReturnType == typeof(void) && System.Array.IndexOf(done, h.Name) < 0)
				Button(h.Name.StartsWith("On") ? h.Name.Substring(2) : h.Name, m.pages[ToolPage(h.Name)], m, h.Name);
		return m;
	}
}
