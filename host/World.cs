// The host's Main scene, world part: the level and the editor level with their prefabs, the bunny and the HUD controls it steers, the bonus level.
using System;
using System.Reflection;
using UnityEngine;

partial class MainScene
{
	public Level level;
	public EditorLevel editorLevel;
	public Bunny bunny;
	public GameObject hudControls;
	public BonusLevelMenu bonusLevel;
	public BonusTutorialMenu bonusTutorial;

	// One world unit is a pixel of a 1024x768 screen; lanes are 1024 wide and this high.
	const float LaneHeight = 100;
	// The bonus world lies this far below the level, so that the two never touch.
	const float BonusY = -3000;

	static void Set(object o, string field, object value)
	{
		o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(o, value);
	}

	// A placeholder with a trigger box of w x h centred at (0, cy), a tag and a layer.
	static GameObject Thing(string name, GameObject parent, float w, float h, string tag, string layer, float cy = 0)
	{
		var go = Make.Obj(name, parent);
		Make.Box(go, w, h).center = new Vector3(0, cy, 0);
		if (tag != null)
			go.tag = tag;
		if (layer != null)
			go.layer = LayerMask.NameToLayer(layer);
		return go;
	}

	static Transform Prefab(GameObject go)
	{
		return Make.Prefab(go).transform;
	}

	// A lane block: its bottom edge at its origin, a sliced sprite of its size, a Lane and a box.
	static GameObject LaneBlock(string name, string tag, float h)
	{
		var go = Thing(name, null, 1024, h, tag, "Lane", h / 2);
		go.AddComponent<tk2dSlicedSprite>().dimensions = new Vector2(1024, h);
		go.AddComponent<Lane>();
		return go;
	}

	static Transform VehiclePrefab(string name, float w, float h, float speed, bool raft, bool horn, AudioClip hornClip)
	{
		var go = Thing(name, null, w, h, raft ? "Raft" : "Obstacle", "Vehicle");
		go.AddComponent<tk2dSprite>();
		go.AddComponent<tk2dSpriteAnimator>();
		go.AddComponent<Vehicle>().speed = speed;
		if (horn)
		{
			// Honks when the bunny comes near: a wider box of its own, untagged.
			var near = Make.Obj("Horn", go);
			Make.Box(near, w + 200, h + 120);
			near.AddComponent<Horn>().sound = hornClip;
		}
		return Prefab(go);
	}

	// Collectibles and power-ups sit at a lane's bottom edge (or 10 above a vehicle); the box rises into the lane.
	static Transform PickupPrefab(string name, string tag)
	{
		var go = Thing(name, null, 60, 60, tag, tag, 40);
		go.AddComponent<tk2dSprite>();
		if (tag == "Collectible")
			go.AddComponent<Collectible>();
		return Prefab(go);
	}

	static Transform PowerupPrefab(string name, PowerupType type)
	{
		var t = PickupPrefab(name, "Powerup");
		t.gameObject.AddComponent<PowerupItem>().type = type;
		return t;
	}

	static GameObject ObstacleObj(string name, float w, float h, string tag, Obstacle.Type type)
	{
		var go = Thing(name, null, w, h, tag, "Obstacle");
		go.AddComponent<tk2dSprite>();
		go.AddComponent<Obstacle>().type = type;
		return go;
	}

	static Transform BlockerPrefab(Blocker.Type type)
	{
		bool hole = type == Blocker.Type.BlockerMountainsHole;
		string n = type.ToString();
		// The tall ones can hide the bunny behind them.
		bool tall = n.Contains("Tree") || n.Contains("Scarecrow") || n.Contains("Head") || n.Contains("Flytrap");
		// A hole is not in the bunny's blocker list: it swallows the bunny like an obstacle.
		var go = Thing(n, null, tall ? 80 : 100, tall ? 60 : 50, hole ? "Obstacle" : null, "Blocker");
		go.AddComponent<tk2dSprite>();
		var b = go.AddComponent<Blocker>();
		b.type = type;
		b.canHideBunny = tall;
		b.z_offset = 0.05f;
		return Prefab(go);
	}

	void BuildLevelPrefabs(Level l)
	{
		// Start and finish blocks, one per style; the finish has a trigger across its lower part.
		var styles = Enum.GetNames(typeof(LevelData.Style));
		l.startPrefabs = new Transform[styles.Length];
		l.finishPrefabs = new Transform[styles.Length];
		for (int i = 0; i < styles.Length; i++)
		{
			l.startPrefabs[i] = Prefab(LaneBlock("Start" + styles[i], "Road", 200));
			var finish = LaneBlock("Finish" + styles[i], "Road", 400);
			Thing("Finish", finish, 1024, 150, "Finish", null, 75);
			l.finishPrefabs[i] = Prefab(finish);
		}

		foreach (var f in new[] { "roadPrefab", "road2Prefab", "railsPrefab", "safePrefab", "safeCity1Prefab", "safeCity2Prefab",
			"safeDesertPrefab", "lawnPrefab", "RoadCountry", "SafeCountry", "RoadJungle", "RoadJungleGrass", "RoadJungleStone",
			"RoadMountain1", "RoadMountain2", "RoadMountain3", "RoadSwamp1", "RoadSwamp2", "RoadSwamp3",
			"RoadTropics1", "RoadTropics2", "RoadTropics3", "RoadTropics4" })
			Set(l, f, Prefab(LaneBlock(f, "Road", LaneHeight)));
		l.waterPrefab = Prefab(LaneBlock("waterPrefab", "Water", LaneHeight));
		foreach (var f in new[] { "linePrefab", "transDirtToRoad", "transWaterAbove", "transWaterBelow" })
		{
			var go = Make.Obj(f);
			go.AddComponent<tk2dSprite>();
			Set(l, f, Prefab(go));
		}

		// Vehicles by kind: cars, bikes, trucks and trains honk; logs and hippos are rafts.
		var horn = Clip("horn");
		float[] logs = { 200, 260, 330, 400 }, hippos = { 150, 200, 250, 300 };
		string[] sizes = { "S", "M", "L", "XL" };
		foreach (LevelData.Lane.Object o in Enum.GetValues(typeof(LevelData.Lane.Object)))
		{
			string n = o.ToString();
			if (o == LevelData.Lane.Object.None)
				continue;
			Transform p;
			if (n.StartsWith("Log") || n.StartsWith("Hippo"))
			{
				int s = Array.IndexOf(sizes, n.Substring(n.StartsWith("Log") ? 3 : 5));
				p = VehiclePrefab(n, n.StartsWith("Log") ? logs[s] : hippos[s], 90, 8, true, false, null);
			}
			else if (n.StartsWith("Train"))
				p = VehiclePrefab(n, 600, 70, 2.5f, false, true, horn);
			else if (n == "Truck")
				p = VehiclePrefab(n, 200, 60, 8, false, true, horn);
			else if (n == "Motorbike")
				p = VehiclePrefab(n, 80, 50, 4, false, true, horn);
			else if (n.Contains("Car") || n == "Ferrari")
				p = VehiclePrefab(n, 100, 60, n == "Ferrari" ? 3 : 5, false, true, horn);
			else
				p = VehiclePrefab(n, 120, 60, 6, false, false, null);
			var field = typeof(Level).GetField(n) ?? typeof(Level).GetField(char.ToLower(n[0]) + n.Substring(1) + "Prefab");
			field.SetValue(l, p);
		}

		l.collectPrefab = PickupPrefab("Carrot", "Collectible");
		l.powerupPrefab = PowerupPrefab("SuperJump", PowerupType.SuperJump);
		l.MegaCarrot = PowerupPrefab("MegaCarrot", PowerupType.MegaCarrot);
		l.SuperCarrot = PowerupPrefab("SuperCarrot", PowerupType.SuperCarrot);
		l.SlowTraffic = PowerupPrefab("SlowTraffic", PowerupType.SlowTraffic);
		l.BabyMagnet = PowerupPrefab("BabyMagnet", PowerupType.BabyMagnet);
		l.SpeedBoost = PowerupPrefab("SpeedBoost", PowerupType.SpeedBoost);

		// Bridges and the lily pad carry the bunny over water like rafts; the others kill it.
		l.bridgePrefab = Prefab(ObstacleObj("Bridge", 200, LaneHeight, "Raft", Obstacle.Type.Bridge));
		l.bridge2Prefab = Prefab(ObstacleObj("Bridge2", 300, LaneHeight, "Raft", Obstacle.Type.Bridge));
		l.cactusPrefab = Prefab(ObstacleObj("Cactus", 60, 60, "Obstacle", Obstacle.Type.Obstacle));
		l.manholePrefab = Prefab(ObstacleObj("Manhole", 70, 40, "Obstacle", Obstacle.Type.Hole));
		var npc = ObstacleObj("ShopNPC", 80, 80, "ShopNPC", Obstacle.Type.ShopNPC);
		npc.AddComponent<tk2dSpriteAnimator>();
		npc.AddComponent<ShopNPC>();
		l.shopNPC_Prefab = Prefab(npc);
		var pad = ObstacleObj("Lillypad", 140, 90, "Raft", Obstacle.Type.Lillypad);
		Thing("LilypadBorder", pad, 100, 60, "LilypadBorder", null);
		l.Lillypad = Prefab(pad);

		// Blockers: the Level field of each is named after its type.
		foreach (Blocker.Type t in Enum.GetValues(typeof(Blocker.Type)))
			Set(l, t.ToString(), BlockerPrefab(t));
	}

	void BuildWorld()
	{
		// The running level, and the editor's, which shares its prefabs and starts hidden (MainMenu.OnEditor shows it).
		level = Make.With<Level>("Level");
		BuildLevelPrefabs(level);
		editorLevel = Make.With<EditorLevel>("EditorLevel");
		foreach (var f in typeof(Level).GetFields(BindingFlags.Instance | BindingFlags.Public))
			f.SetValue(editorLevel, f.GetValue(level));
		editorLevel.addButtonPrefab = EditorButton("Add");
		editorLevel.removeButtonPrefab = EditorButton("Remove");
		editorLevel.materialButtonPrefab = EditorButton("Tools");
		editorLevel.gameObject.SetActive(false);

		BuildBunny();

		// The HUD's joystick (knob inside the dpad) and the hint fingers; the menus helper puts it under the HUD.
		hudControls = Make.Obj("hudControls");
		hudControls.AddComponent<Animator>();
		var dpad = Make.With<tk2dSprite>("dpad", hudControls);
		dpad.SetSprite("dpad");
		Make.With<tk2dSprite>("knob", dpad.gameObject).SetSprite("knob");
		Make.With<tk2dSprite>("leftFinger", hudControls, -200, -200).SetSprite("finger");
		Make.With<tk2dSprite>("rightFinger", hudControls, 200, -200).SetSprite("finger");

		BuildBonus();
		bonusTutorial = MakeMenu<BonusTutorialMenu>("bonusTutorial", null, true);
		Make.Text("bonusTutorialText", bonusTutorial.gameObject, "Drag the bunny to catch the falling fruit. Avoid the bad ones!");
		Make.Button("Start", bonusTutorial.gameObject, bonusTutorial.gameObject, "OnStart");
		Make.Button("Exit", bonusTutorial.gameObject, bonusTutorial.gameObject, "OnExit");

		gameCtrl.level = level;
		gameCtrl.editorLevel = editorLevel;
		gameCtrl.bunny = bunny;
		menuManager.bonusLevel = bonusLevel;
		menuManager.bonusTutorial = bonusTutorial;
	}

	static Transform EditorButton(string name)
	{
		var go = Make.Obj(name);
		Make.Box(go, 80, 80);
		go.AddComponent<tk2dSprite>();
		go.AddComponent<tk2dUIItem>();
		return Prefab(go);
	}

	void BuildBunny()
	{
		var go = Make.Obj("Bunny", null, 0, 0, 0.5f);
		go.tag = "Player";
		Make.Box(go, 50, 40, false);
		go.AddComponent<Rigidbody>();
		bunny = go.AddComponent<Bunny>();
		bunny.KeyboardSpeed = 20;	// a one-frame arrow press hops about a lane
		bunny.speedScale = 5.5f;
		bunny.drag = 5;

		var model = Make.Obj("Model", go);
		model.AddComponent<tk2dSprite>();
		model.AddComponent<tk2dSpriteAnimator>();
		bunny.model = model.transform;
		bunny.shadow = Make.With<tk2dSlicedSprite>("Shadow", go).transform;

		// The magnet's box draws collectibles in; it has a body of its own so that its touches are not the bunny's.
		// (Not named BabyMagnet: the shop's button is.)
		var magnet = Thing("Magnet", go, 400, 400, "BabyMagnet", null);
		magnet.AddComponent<Rigidbody>();
		magnet.SetActive(false);
		bunny.babyMagnetParticles = magnet.transform;

		bunny.jumpSound = Clip("jump");
		bunny.landSound = Clip("land");
		bunny.collectSound = Clip("collect");
		bunny.sinkSound = Clip("sink");
		bunny.deathSounds = new[] { Clip("death1"), Clip("death2") };

		var speed = go.AddComponent<SpeedBoostPowerup>();
		speed.duration = 5;
		speed.flashingAfter = 3.5f;
		// A jump ends itself on landing; the duration only bounds it.
		var jump = go.AddComponent<SuperJumpPowerup>();
		jump.duration = 10;
		jump.flashingAfter = 10;
		jump.immortal = true;
		var flight = go.AddComponent<SuperFlightPowerup>();
		flight.duration = 5;
		flight.flashingAfter = 3.5f;
		flight.immortal = true;
		flight.startSound = Clip("flightStart");
		flight.endSound = Clip("flightEnd");
		var slow = go.AddComponent<SlowTrafficPowerup>();
		slow.duration = 8;
		slow.flashingAfter = 6;
		var magnetPower = go.AddComponent<BabyMagnetPowerup>();
		magnetPower.duration = 8;
		magnetPower.flashingAfter = 6;
	}

	// A falling bonus object: BonusCollectible, a body that its velocity moves, a trigger box.
	static GameObject Fruit(string name, string tag, bool fever)
	{
		var go = Thing(name, null, 60, 60, tag, null);
		go.AddComponent<Rigidbody>();
		var c = go.AddComponent<BonusCollectible>();
		c.sprite = go.AddComponent<tk2dSprite>();
		c.animateColor = fever;
		c.animateTo = new Color(1, 0.8f, 0, 1);
		return Make.Prefab(go);
	}

	void BuildBonus()
	{
		var m = bonusLevel = MakeMenu<BonusLevelMenu>("bonusLevel", "bonus", false);
		var go = m.gameObject;
		// Dragging moves the bunny (OnMouseDrag): the box holds the cameras (z -20), so their rays meet it first,
		// and spans the level's heights and the bonus world's. Neither it nor the bonus bunny has a body, so they never touch.
		var drag = Make.Box(go, 4096, 12000);
		drag.center = new Vector3(0, 2500, -20);
		drag.size = new Vector3(4096, 12000, 40);
		Set(m, "fruitScore", 10);
		Set(m, "scoreSpeed", 0.1f);
		Set(m, "collectibleSpeedFeverIncrease", 2f);
		Set(m, "bunnyMinX", -450f);
		Set(m, "bunnyMaxX", 450f);
		Set(m, "animateTimerTextTo", Color.red);
		m.collectiblesSpeed = new Vector3(0, -300, 0);

		var cam = Make.Obj("bonusCamera", go, 0, BonusY, -20);
		Set(m, "bonusCamera", cam.AddComponent<Camera>());
		var bg = Make.With<tk2dSprite>("background", go, 0, BonusY);
		bg.SetSprite("bonusLevelBG");
		Set(m, "background", bg);
		var stars = Make.Obj("chubbyStars", go, 0, BonusY);
		stars.AddComponent<tk2dSprite>();
		Set(m, "chubbyStars", stars.transform);
		Set(m, "chubbyStarsStart", new Vector3(-1500, BonusY, -1));
		Set(m, "chubbyStarsEnd", new Vector3(1500, BonusY, -1));
		Set(m, "chubbyStarsDuration", 1f);
		var flash = Make.With<tk2dSprite>("flashScreen", go, 0, BonusY);
		flash.SetSprite("flash");
		flash.color = new Color(1, 0, 0, 0);
		flash.gameObject.SetActive(false);
		Set(m, "flashScreen", flash);

		Set(m, "spawner", Make.Obj("spawner", go, 0, BonusY + 350).transform);
		Thing("bottom", go, 2048, 40, null, null).AddComponent<BonusBottomCollider>().transform.localPosition = new Vector3(0, BonusY - 420, 0);
		Set(m, "goodObjects", new[] { Fruit("Apple", "GoodObject", false), Fruit("Pear", "GoodObject", false), Fruit("Cherry", "GoodObject", false) });
		Set(m, "feverFruits", new[] { Fruit("FeverFruit", "FeverFruit", true) });
		Set(m, "malusPrefab", Fruit("Malus", "BadObject", false));
		var smoke = Make.Obj("MalusSmoke");
		smoke.AddComponent<ParticleSystem>();
		Set(m, "malusParticles", Make.Prefab(smoke));

		var b = Thing("bonusBunny", go, 120, 80, null, null);
		b.transform.localPosition = new Vector3(0, BonusY - 300, 0);
		b.AddComponent<tk2dSprite>();
		b.AddComponent<tk2dSpriteAnimator>();
		var bb = m.bunny = b.AddComponent<BunnyBonus>();
		bb.speed = 1500;
		bb.leaves = Make.With<ParticleSystem>("leaves", b);
		bb.streakParticle1 = Make.With<ParticleSystem>("streakParticle1", b);
		bb.streakParticle2 = Make.With<ParticleSystem>("streakParticle2", b);

		// Texts and the fever bar along the top.
		Set(m, "scoreText", Make.Text("score", go, "0"));
		Set(m, "timerText", Make.Text("timer", go));
		var counter = Make.Text("counter", go);
		counter.gameObject.SetActive(false);
		Set(m, "counter", counter);
		var streak = Make.Text("streak", go, "0");
		streak.gameObject.AddComponent<Animator>();
		Set(m, "streakText", streak);
		var streakBonus = Make.Text("streakBonus", go, "0");
		streakBonus.gameObject.AddComponent<Animator>();
		Set(m, "streakBonusText", streakBonus);
		Set(m, "collectRate", Make.Text("collectRate", go, "0%"));
		Set(m, "nextStarScoreLabel", Make.Text("nextStarLabel", go));
		Set(m, "nextStarScore", Make.Text("nextStarScore", go));
		Set(m, "nextStarPS", Make.With<ParticleSystem>("confetti", go));
		var bar = Make.With<tk2dUIProgressBar>("feverBar", go);
		Set(m, "feverBar", bar);
		Set(m, "bunnyBar", Make.Obj("bunnyBar", bar.gameObject).transform);
		var fever = Make.Text("fever", go, "FEVER!").gameObject;
		fever.SetActive(false);
		Set(m, "feverText", fever);
		var hit = Make.With<BonusCollectTextAnimator>("scoreHit", go, 0, BonusY + 100);
		hit.text = hit.gameObject.AddComponent<tk2dTextMesh>();
		hit.gameObject.SetActive(false);
		Set(m, "scoreHit", hit);

		Set(m, "pauseButton", Make.Button("Pause", go, go, "Pause").gameObject);
		var paused = Make.Obj("pauseMessage", go);
		Make.Text("pausedText", paused, "Paused");
		Make.Button("Resume", paused, go, "Resume");
		Set(m, "pauseMessage", paused);

		// The end screen: stars, score, best, gems, and Back / Map / Next.
		var end = Make.Obj("levelEndMessage", go);
		end.SetActive(false);
		Set(m, "levelEndMessage", end);
		Set(m, "stars", Stars(end));
		Set(m, "endLevelScore", Make.Text("endScore", end));
		Set(m, "endLevelBestScore", Make.Text("endBestScore", end));
		var record = Make.With<tk2dSprite>("newRecordSprite", end);
		record.gameObject.SetActive(false);
		Set(m, "newRecordSprite", record.gameObject);
		var gems = Make.Obj("earnedGemsText", end);
		Make.Text("earnedGems", gems);
		Make.With<tk2dSprite>("Gem", gems).SetSprite("gem");
		Set(m, "earnedGemsText", gems);
		Make.Button("Back", end, go, "OnBack");
		Make.Button("Map", end, go, "OnMap");
		Make.Button("Next", end, go, "OnNextLevel");
		var soon = Make.Obj("comingSoonMessage", go);
		soon.SetActive(false);
		Make.Text("comingSoonText", soon, "More levels coming soon!");
		Make.Button("CloseComingSoon", soon, go, "OnCloseComingSoon");
		Set(m, "comingSoonMessage", soon);
	}
}
