/*
 * Runs the game session as one persistent controller. It loads the level list from XML and drives
 * each attempt as a chain of coroutines: a camera preview, a wait for input, a timed run, then
 * either the finish menu or a restart. It also holds the player's currencies and the best and last
 * time for each level. SaveGame turns progress into a MembersProfile, writes it as JSON passed
 * through Encrypt into PlayerPrefs, and sends it through the SaveData component when logged in.
 * SetGameData takes account data and either applies it at once or shows the sync prompt, whose two
 * handlers merge or discard local progress before LoadGameRalvirel and SaveGame run.
 */
using UnityEngine;
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using Ralvirel;

public class GameCtrl : MonoBehaviour {
	public int numberOfMadeLevels;
	public EditorLevel editorLevel;
	/// <summary>
	/// Times for the current level, loaded from its LevelData when GameLogic starts and written
	/// back by UpdateLevelResults; float.MaxValue means no time has been recorded yet.
	/// </summary>
	public float lastUserTime;
	public float bestUserTime;

	public Level level;
	public Bunny bunny;
	public tk2dTextMesh messageText;
	public tk2dTextMesh hintText;
	public tk2dTextMesh timerText;
	public HUDMenu hudMenu;
	public LevelList levels;
	/// <summary>
	/// SaveGame writes these into the profile only when the list is non-empty, and LoadGameRalvirel
	/// replaces the whole list from the profile.
	/// </summary>
	public List<int> bonusLevelScores;
	
	[HideInInspector]
	public int selectedLevel;
	[HideInInspector]
	public int selectedBonusLevel;
	
	[HideInInspector]
	public string userName;
	[HideInInspector]
	public string password;	
	
	[HideInInspector]
	public string sessionID;
	[HideInInspector]
	public int memberID;
	[HideInInspector]
	public int refID;
	[HideInInspector]
	public string membersName;
	[HideInInspector]
	public string referrerName;
	
	/// <summary>
	/// Account data set by SetGameData; its MembersProfile holds the progress that was last loaded
	/// or saved.
	/// </summary>
	public GameData data;

	GameObject powerup;
		
    /// <summary>
    /// Camera scroll rate used by ShowLevel, in world units per second.
    /// </summary>
    const float showLevelSpeed = 400f;
	int levelId;
	float timer;	
	// Collection
	int numCollect;
	int getCollect;
	
	[SerializeField]
	int socialPoints;

	public int spentSocialPoints;
	public int Gems;
		
	public ShopItems shopItems;
	public ShopItems items;
	public MainMenu mainMenu;
	public GameObject loading;
	public GameObject sync;
	/// <summary>
	/// Awake uses this fallback when the XML yields no levels: one street lane with a single red
	/// car at position 0 and speed 0.
	/// </summary>
	LevelData defaultLevel = new LevelData() {
		name = "default",
		stdTime = 5f,
		bestTime = 5f,
		lanes = new List<LevelData.Lane> {
			new LevelData.Lane {
				type = LevelData.Lane.Type.Street,
				@object = LevelData.Lane.Object.RedCar,
				qty = 1,
				direction = LevelData.Lane.Direction.Right,
				speed = 0,
				positions = new List<float> {0}
			}
		}
	};

	/// <summary>
	/// Set by the first Awake; any later copy destroys its own GameObject.
	/// </summary>
	static GameCtrl instance = null;
	public static GameCtrl Instance {
		get {
			return instance;
		}
	}

	/// <summary>
	/// Needs both a session string and a nonzero member ID, whereas EverLoggedIn needs only the
	/// session string.
	/// </summary>
	public bool IsLoggedIn {
		get {
			return !string.IsNullOrEmpty(sessionID) && memberID != 0;
		}
	}

	public bool EverLoggedIn {
		get {
			return !string.IsNullOrEmpty(sessionID);
		}
	}

	public bool IsInEditor {
		get;
		set;
	}

	public int LevelId {
		get {
			return levelId;
		}
	}

	public float Timer {
		get {
			return timer;
		}
	}

	public int NumCollect {
		get {
			return numCollect;
		}
	}
	
	public void SetNumCollect (int value) {
		numCollect = value;
	}

	public int GetCollect {
		get {
			return getCollect;
		}
	}
	
	public void CollectItem() {
		getCollect++;
	}
	
	public int SocialPoints {
		get {
			return socialPoints;
		}
	}
	
	/// <summary>
	/// Currency 1 charges gems at ten per price unit, so a price of 5 costs 50 gems. Currency 2
	/// charges social points one for one and adds the same amount to spentSocialPoints. Any other
	/// currency, or a balance that is too small, changes nothing and returns false.
	/// </summary>
	public bool BuyItem (int price, int currency) {
		bool result = false;		

		switch (currency)
		{
			case 1:
				if (Gems >= (price * 10)) {
					Gems -= (price * 10);
					result = true;
				}else {
					result = false;
				}
				break;
			case 2:
				if (socialPoints >= price) {
					socialPoints -= price;
					spentSocialPoints += price;
					result = true;
				}else {
					result = false;
				}
				break;
		}
		return result;
	}

	/// <summary>
	/// Refunds exactly what BuyItem charged for the same price and currency, with no balance check;
	/// an unknown currency changes nothing and returns false.
	/// </summary>
	public bool SellItem (int price, int currencyUsed) {
		bool result = false;

		switch (currencyUsed)
		{
			case 1:				
				Gems += (price * 10);				
				result = true;
				break;
			case 2:				
				socialPoints += price;
				spentSocialPoints -= price;
				result = true;
				break;
		}
		return result;
	}

	/// <summary>
	/// Static, so the state can be read without the instance; the coroutines below skip their
	/// per-frame work while isPaused is true.
	/// </summary>
	static bool isPaused;
	public static bool IsPaused {
		get {
			return isPaused;
		}
		set {
			isPaused = value;
		}
	}

	/// <summary>
	/// True only while Run is timing the bunny, including the extra delay after a death.
	/// </summary>
	static bool isRunning;
	public static bool IsRunning {
		get {
			return isRunning;
		}
	}
	
	bool got3StarsFirstTry;
	public bool Got3StarsFirstTry {
		get {
			return got3StarsFirstTry;
		}
	}

	void Awake () {
		if (instance) {
			Debug.LogError("Cannot create a second instance of the GameCtrl!");
            Destroy(gameObject);
			return;
		}
		Screen.sleepTimeout = SleepTimeout.NeverSleep;	//NeverSleep
		instance = this;
		
		DontDestroyOnLoad(gameObject);
		
		timer = 0f;	
		
		// LoadLevelsFromResources replaces levels, and the null and empty checks after it
		// guarantee at least one level for the levels.list[0] access below.
		LoadLevelsFromResources();
		if (levels == null)
			levels = new LevelList();
		
		if (levels.list == null || levels.list.Count == 0) {
			levels.list = new List<LevelData>();
			levels.list.Add(defaultLevel);
		}
		
		if (bonusLevelScores == null)
			bonusLevelScores = new List<int>();
		
		
		// An unknown stored value falls back to Swipe and also overwrites the preference, so the
		// next launch reads a valid value.
		string inputType = PlayerPrefs.GetString("InputType", "Swipe");
		switch(inputType) {
			case "Swipe":
				bunny.inputType = Bunny.InputType.Swipe;
				break;
			case "Joystick":
				bunny.inputType = Bunny.InputType.Joystick;
				break;
			case "Keyboard":
				bunny.inputType = Bunny.InputType.Keyboard;
				break;
			case "SwipeKeyboard":
				bunny.inputType = Bunny.InputType.SwipeKeyboard;
				break;
			case "JoystickKeyboard":
				bunny.inputType = Bunny.InputType.JoystickKeyboard;
				break;
			default:
				bunny.inputType = Bunny.InputType.Swipe;
				PlayerPrefs.SetString("InputType", "Swipe");
				break;
		}

		levels.list[0].isUnlocked = true;
		// Only a stored 0 turns sound or music off; a missing key (-1) or any other value leaves
		// it on.
		if (PlayerPrefs.GetInt("Sound", -1) == 0)
			Sound = false;
		else
			Sound = true;
		
		if (PlayerPrefs.GetInt("Music", -1) == 0)
			Music = false;
		else
			Music = true;
		
		options.Init();
	}
	
	/// <summary>
	/// Prepares the level for editor play: it removes any powerup, moves the camera to the start
	/// view and resets the collection counts and the bunny, but starts neither the game coroutine
	/// nor the timer.
	/// </summary>
	public void StartEditor () {
        // Powerup
        if (powerup != null)
        {
            Destroy(powerup);
            powerup = null;
        }

		isPaused = false;
		isRunning = false;
					
		Camera.main.transform.position = new Vector3(0.0f,200.0f,-20.0f);
		
		numCollect = level.NumCollect;
		getCollect = 0;
		
		bunny.Reset();
	}
	
	public void StartGame () {
        // Powerup
        if (powerup != null)
        {
            Destroy(powerup);
        }

        isPaused = false;
		isRunning = false;

        // Each run gets a fresh copy of the purchased items, so clearing shopItems later does not
        // change this run. With threeSeconds the timer starts at -3, giving three seconds before
        // it passes zero.
        items = new ShopItems { threeSeconds = shopItems.threeSeconds, speedBoost = shopItems.speedBoost, babyMagnet = shopItems.babyMagnet, slowTraffic = shopItems.slowTraffic };
        timer = items.threeSeconds ? -3f : 0f;

		Camera.main.transform.position = new Vector3(0.0f,200.0f,-20.0f);		
		timerText.gameObject.SetActive(true);
		timerText.text = "0.0s";
		timerText.color = Color.white;
		timerText.Commit();
		
		numCollect = level.NumCollect;
		getCollect = 0;
		
		bunny.Reset();
		
		StartCoroutine(GameLogic());
	}
	
	/// <summary>
	/// A negative timer, which happens when finishing inside the threeSeconds head start, counts as
	/// zero. Example: with a best of 8.4, a timer of 7.1 sets both last and best to 7.1, while 9.0
	/// sets last to 9.0 and leaves best at 8.4.
	/// </summary>
	void UpdateLastLevelData () {
        float t = (timer > 0f) ? timer : 0f;
        lastUserTime = t;
		if (t <= bestUserTime) {
			bestUserTime = t;
		}		
	}
	
	/// <summary>
	/// The stored best is replaced only when the session best is strictly lower; float.MaxValue in
	/// the level data means no time yet, so any real time replaces it.
	/// </summary>
	public void UpdateLevelResults()
	{
		LevelData levelData = level.Data;
		levelData.lastUserTime = lastUserTime;
		if (bestUserTime < levelData.bestUserTime) {
			levelData.bestUserTime = bestUserTime;
		}
	}

	/// <summary>
	/// Stops the coroutines and clears purchases, but leaves the level and this run's items in
	/// place; StopGame does the reverse, clearing both item sets and the level without stopping
	/// coroutines.
	/// </summary>
	public void ExitGame () {
		// Stop game logic
		StopAllCoroutines();

		shopItems.Clear();
		
		// Reset bunny
		bunny.Reset();
	}

	public void StopGame()
	{		
		// Reset bunny
		bunny.Reset();

		shopItems.Clear();
		items.Clear();
		
		level.Clear();		
	}

	/// <summary>
	/// The running GameLogic must be stopped before StartGame launches a new one; level.ReCreate
	/// rebuilds the current level.
	/// </summary>
	public void RestartGame()
	{	
		StopAllCoroutines();
		bunny.Reset();
		level.ReCreate();
		StartGame ();
	}
	
	/// <summary>
	/// Advances levelId and selectedLevel by one and builds that level; if no next level exists,
	/// the list index throws.
	/// </summary>
	public void NextLevel()
	{				
		bunny.Reset();
		
		shopItems.Clear();		
		
		selectedLevel = levelId += 1;
		
		level.Create(levels.list[levelId]);		
	}
	
	/// <summary>
	/// The stored levelId becomes _levelId + 1, and that level is built; for example, passing 2
	/// builds level 3 and stores 3.
	/// </summary>
	public void NextLevel(int _levelId)
	{		
		levelId = _levelId;
		
		level.Create(levels.list[levelId += 1]);		
	}

	/// <summary>
	/// Each attempt shows the title and hint, previews the level, waits for input and runs the
	/// timer. On a finish it unlocks the next level, records the times and opens the finish menu
	/// after 1.5 s; on a death it restarts after 1 s.
	/// </summary>
	IEnumerator GameLogic () {
		isRunning = false;
		got3StarsFirstTry = false;
		messageText.gameObject.SetActive(true);
		hintText.gameObject.SetActive(true);
		
		// Taking the index from the list position of level.Data keeps levelId in line with the
		// level actually built; the title shows it one-based.
		levelId = levels.list.IndexOf(level.Data);		
		messageText.text = "Level " + (levelId + 1);
		messageText.Commit();
		
		// A missing hint becomes an empty string, giving maxChars 0 and empty text.
		string hintStr = string.IsNullOrEmpty(level.Data.hint) ? string.Empty : level.Data.hint;
		hintText.maxChars = hintStr.Length;
		hintText.text = hintStr;
		hintText.Commit();
		
		lastUserTime = level.Data.lastUserTime;
		bestUserTime = level.Data.bestUserTime;
		
        yield return StartCoroutine(ShowLevel());
		messageText.gameObject.SetActive(false);
		hintText.gameObject.SetActive(false);
		yield return StartCoroutine(WaitForStart());
		yield return StartCoroutine(Run());

		if (bunny.IsFinished) {
            int nextLevel = levelId + 1;
            if (nextLevel < levels.list.Count)
            {
                // The last level has no successor, so nothing is unlocked.
                levels.list[nextLevel].isUnlocked = true;
            }

            UpdateLastLevelData();

            yield return new WaitForSeconds(1.5f);
			hudMenu.FinishMenu();
		} else if (bunny.IsDead) {
			yield return new WaitForSeconds(1f);
			RestartGame();
		}
	}
	
    /// <summary>
    /// Places the camera at the far end of the level, holds it for one second, then scrolls it to
    /// the start. Example: Length 2000 with the level at y 0 starts at 1616 and ends at 384,
    /// scrolling 1232 units at 400 per second in about 3.1 s. A key press ends either phase, and
    /// pausing freezes both.
    /// </summary>
    IEnumerator ShowLevel () {
		Transform cam = Camera.main.transform;
        Vector3 cpos = cam.position;
        float pos = level.Length + level.transform.position.y - 384f;
        cpos.y = pos;
        cam.position = cpos;
        float target = level.transform.position.y + 384f;
        float time = 1f;
        while (time > 0f && !Input.anyKeyDown) {
            yield return null;
            if (isPaused) continue;
            time -= Time.deltaTime;
        }
        while (pos > target && !Input.anyKeyDown) {
            yield return null;
            if (isPaused) continue;
            pos = Mathf.MoveTowards(pos, target, showLevelSpeed * Time.deltaTime);
            cpos = cam.position;
            cpos.y = pos;
            cam.position = cpos;
        }
		
		// Snaps to the target whether the loop ended by arriving or by a key press.
		cpos.y = target;
		cam.position = cpos;
    }
	
	/// <summary>
	/// Finishes on the first unpaused frame in which any key or mouse button is held.
	/// </summary>
	IEnumerator WaitForStart () {
		while (isPaused || !Input.anyKey) {
            yield return null;
		}
	}
	
	/// <summary>
	/// The timer grows only on unpaused frames. The label shows one decimal, in white below
	/// bestTime and red from it on, and it is hidden once the timer passes stdTime. Example: with
	/// stdTime 20 and bestTime 12, at 12.3 s the label reads "12.3s" in red, and after 20 s it
	/// disappears.
	/// </summary>
	IEnumerator Run () {
		bunny.StartRun();
		
		LevelData ld = level.Data;
		isRunning = true;
		
		while (!bunny.IsFinished && !bunny.IsDead) {
			yield return null;
            if (isPaused) continue;
            timer += Time.deltaTime;
            if (timer > ld.stdTime) {
                timerText.gameObject.SetActive(false);
            }
            else {
                timerText.text = string.Format("{0:F1}s", timer);
                timerText.color = (timer < ld.bestTime) ? Color.white : Color.red;
                timerText.Commit();
            }
		}
		
		// After a death, isRunning stays true for two more seconds, before GameLogic's own
		// one-second wait and restart.
		if (bunny.IsDead)
			yield return new WaitForSeconds(2f);
		isRunning = false;
		
	}

	/// <summary>
	/// Saves only unlocked levels, as consecutive pairs of best time then last time, and
	/// unlockedLevels counts them. LoadGameRalvirel reads the same pairs back for the first
	/// unlockedLevels levels. Example: levels 0 and 1 unlocked give unlockedLevels 2 and levelTimes
	/// [best0, last0, best1, last1].
	/// </summary>
	public void SaveGame () {
		int n = levels.list.Count;
		
		MembersProfile profile = new MembersProfile();
		
		List<float> times = new List<float>();
		for (int i = 0; i < n; ++i) {
			LevelData level = levels.list[i];
			if (!level.isUnlocked) continue;
			++profile.unlockedLevels;
			times.Add(level.bestUserTime);
			times.Add(level.lastUserTime);
		}
		profile.levelTimes = times.ToArray();
		profile.gems = Gems;
		// These flags are read from the current profile, so data.MembersProfile must already be
		// set.
		profile.receivedRegistrationBonus = data.MembersProfile.receivedRegistrationBonus;
        profile.sawV2Msg = data.MembersProfile.sawV2Msg;

        // With no scores the array stays null, which LoadGameRalvirel treats as an empty list.
        if (bonusLevelScores.Count > 0)
		    profile.bonusLevelScores = bonusLevelScores.ToArray();
		
		data.MembersProfile = profile;
		string str = JsonMapper.ToJson(data.MembersProfile);

        str = Encrypt(str);

        // The "<memberID> Sync" flag is set to 0 when a server save is attempted now and to 1 when
        // the save exists only locally; OnSaveData sets it to 1 if the server save fails, and
        // SetGameData shows the sync prompt when it is 1.
        if (memberID != 0)
        {
            PlayerPrefs.SetString(memberID.ToString(), str);
            Debug.Log("Saved " + memberID);
			if(IsLoggedIn)
            	PlayerPrefs.SetInt(memberID.ToString() + " Sync", 0);
			else
				PlayerPrefs.SetInt(memberID.ToString() + " Sync", 1);
        }
        else
        {
            // With no member ID, the profile goes under the shared "MemberProfile" key, which
            // LoadGame reads when "mid" is unset.
            PlayerPrefs.SetString("MemberProfile", str);
        }
        PlayerPrefs.Save();
		SaveData saveData = GetComponent<SaveData>();
		if(IsLoggedIn)
			saveData.Execute(OnSaveData);
		else
			PlayerPrefs.SetInt(Encrypt("SponsorRewards"), saveData.SponsorRewards);
	}

	/// <summary>
	/// On an error, the local copy is flagged as unsynced and the sponsor reward count is stored
	/// locally, as in the logged-out path of SaveGame.
	/// </summary>
	void OnSaveData(SaveData obj) {
		if(!string.IsNullOrEmpty(obj.error)) {
			if(memberID != 0)
				PlayerPrefs.SetInt(memberID.ToString() + " Sync", 1);			
			PlayerPrefs.SetInt(Encrypt("SponsorRewards"), GetComponent<SaveData>().SponsorRewards);
		} else {
			if(memberID != 0)
				PlayerPrefs.SetInt(memberID.ToString() + " Sync", 0);			
		}
	}

	/// <summary>
	/// The "mid" key decides where the profile is read from: "MemberProfile" when it is unset,
	/// otherwise the key named by the member ID, which also sets memberID. int.Parse throws if the
	/// stored value is not a number. With no stored profile, every level is locked with
	/// float.MaxValue times except level 0.
	/// </summary>
	public void LoadGame () {
		socialPoints = 0;
        string tmp = PlayerPrefs.GetString("mid", "None");

        Debug.Log(tmp);

        if (tmp.Equals("None"))
        {
            string json = PlayerPrefs.GetString("MemberProfile", "None");
            if (!json.Equals("None"))
            {
                json = Decrypt(json);
                data.MembersProfile = JsonMapper.ToObject<MembersProfile>(json);
				LoadGameRalvirel();
            }
            else
            {
                int n = levels.list.Count;
                for (int i = 0; i < n; ++i)
                {
                    LevelData level = levels.list[i];
                    level.isUnlocked = false;
                    level.bestUserTime = float.MaxValue;
                    level.lastUserTime = float.MaxValue;
                }
                LevelData ld = levels.list[0];
                ld.isUnlocked = true;
                ld.bestUserTime = float.MaxValue;
                ld.lastUserTime = float.MaxValue;
            }
        }
        else
        {
            memberID = int.Parse(tmp);
            string json = PlayerPrefs.GetString(tmp, "None");

            Debug.Log(json);

            if (!json.Equals("None"))
			{
				json = Decrypt(json);
                data.MembersProfile = JsonMapper.ToObject<MembersProfile>(json);
				LoadGameRalvirel();
			}
            else
            {
                int n = levels.list.Count;
                for (int i = 0; i < n; ++i)
                {
                    LevelData level = levels.list[i];
                    level.isUnlocked = false;
                    level.bestUserTime = float.MaxValue;
                    level.lastUserTime = float.MaxValue;
                }
                LevelData ld = levels.list[0];
                ld.isUnlocked = true;
                ld.bestUserTime = float.MaxValue;
                ld.lastUserTime = float.MaxValue;
            }
        }
    }

	/// <summary>
	/// Applies data.MembersProfile to the levels and balances. n is raised to 1 so that level 0 is
	/// processed even for an empty count. Levels below unlockedLevels are unlocked and read
	/// levelTimes[2i] and [2i+1]; the rest are locked with float.MaxValue. Example: unlockedLevels
	/// 3 unlocks levels 0 to 2 from levelTimes 0 to 5.
	/// </summary>
	private void LoadGameRalvirel() {
		socialPoints = data.MemberPoints;
		
		
		int n = levels.list.Count;
		if (n < 1)
			n = 1;

		MembersProfile profile = data.MembersProfile;
		if(profile != null) {
			for (int i = 0; i < n; ++i)
			{
				LevelData level = levels.list[i];
				level.isUnlocked = i < profile.unlockedLevels;
				int t = i * 2;
				level.bestUserTime = level.isUnlocked ? profile.levelTimes[t + 0] : float.MaxValue;
				level.lastUserTime = level.isUnlocked ? profile.levelTimes[t + 1] : float.MaxValue;
			}		
			// A profile with no unlocked levels is raised to one, with level 0 open and no times.
			if (profile.unlockedLevels < 1) {
				profile.unlockedLevels = 1;
				LevelData ld = levels.list[0];
				ld.isUnlocked = true;
				ld.bestUserTime = float.MaxValue;
				ld.lastUserTime = float.MaxValue;
			}

			Gems = profile.gems;
			// Scores are replaced, not merged.
			bonusLevelScores.Clear();
			if (profile.bonusLevelScores != null)
				bonusLevelScores.AddRange(profile.bonusLevelScores);		
		}
		
		loading.SetActive(false);
		// Adds the locally stored sponsor reward count to the SaveData component each time this
		// method runs.
		GetComponent<SaveData>().SponsorRewards += PlayerPrefs.GetInt(Encrypt("SponsorRewards"), 0);
	}

	/// <summary>
	/// Reads the "levels" TextAsset from Resources and deserializes it as a LevelList, replacing
	/// levels.
	/// </summary>
	void LoadLevelsFromResources () {
		TextAsset textXML = (TextAsset)Resources.Load("levels");
		MemoryStream stream = new MemoryStream(textXML.bytes);
		XmlSerializer serializer = new XmlSerializer(typeof(LevelList));
		
		levels = serializer.Deserialize(stream) as LevelList;
		stream.Close();
	}

	/// <summary>
	/// Returns false and keeps the current levels when the file is missing or fails to parse, and
	/// true after replacing them.
	/// </summary>
	public bool LoadLevels () {
		string filePath = GetDocumentsPath() + "/levels.xml";
		if (!File.Exists(filePath)) {
			return false;
		}
		
		try {
			using (StreamReader reader = File.OpenText(filePath)) {
				XmlSerializer serializer = new XmlSerializer(typeof(LevelList));
				levels = serializer.Deserialize(reader) as LevelList;
			}
		}
		catch {
			// The levels stay as they were.
			return false;
		}
		return true;
	}

	public void SaveLevels () {
		string filePath = GetDocumentsPath() + "/levels.xml";
		
		// Passing false overwrites any existing file, and the root element is named "LevelList" to
		// match what the loaders expect.
		using (StreamWriter writer = new StreamWriter(filePath, false, System.Text.Encoding.UTF8)) {
			XmlRootAttribute root = new XmlRootAttribute("LevelList");
			XmlSerializer serializer = new XmlSerializer(typeof(LevelList), root);
			serializer.Serialize(writer, levels);
			writer.Flush();
			writer.Close();
			writer.Dispose();
		}
	}
	
	public static string GetDocumentsPath () {
		return Application.persistentDataPath;
	}
	
	/// <summary>
	/// Stored guest progress (the "RefID" or "MemberProfile" keys) or an unsynced flag for this
	/// member shows the sync prompt and stops here, leaving SyncWithServer or DontSyncWithServer to
	/// finish. Otherwise the server profile is used directly: the 250-gem registration bonus is
	/// added once, sponsor rewards are added, and the result is applied and saved.
	/// </summary>
	public void SetGameData (GameInformationResult info) {
		data = new GameData(info);
		membersName = data.MembersName;
		memberID = data.mid;

		// The avatar download runs alongside and keeps the loading indicator visible until it
		// ends.
		StartCoroutine(GetPlayerAvatar());

		PlayerPrefs.SetString("Gender", data.gender.ToString());

		if (!PlayerPrefs.GetString("RefID","None").Equals("None")) {
			sync.SetActive(true);
		} else if (!PlayerPrefs.GetString("MemberProfile", "None").Equals("None")) {
    		sync.SetActive(true);
    	} else if (PlayerPrefs.GetInt(memberID + " Sync", 0) == 1) {
			sync.SetActive(true);
		} else {
    		PlayerPrefs.SetString("mid", memberID.ToString());

			// Assuming we didn't restart our app...
			Debug.Log("Already received bonus gems: " + data.MembersProfile.receivedRegistrationBonus);
			if(!data.MembersProfile.receivedRegistrationBonus) {
				data.MembersProfile.receivedRegistrationBonus = true;
				data.MembersProfile.gems += 250;
			}
			
			// Sponsor rewards
			data.MembersProfile.gems += data.SponsorRewards;
			if(data.SponsorRewards > 0)
				AndroidMessage.Create("Congratulations", "Since you're a sponsor you earned " + data.SponsorRewards + " from your referred friends");
			
			LoadGameRalvirel();
			SaveGame();
		}
	}
	
	/// <summary>
	/// Moves the profile stored under the old "mid" key, and then any guest "MemberProfile", to the
	/// current member's key, so the guest profile wins if both exist, and reloads from it. The
	/// bonuses are added to Gems because LoadGame has already copied the profile's gems into Gems.
	/// </summary>
	void SyncWithServer() {
		if (!PlayerPrefs.GetString("RefID","None").Equals("None")) {
			string mid = PlayerPrefs.GetString("mid");
			string profile = PlayerPrefs.GetString(mid, "None");
			// The moved strings stay in their Encrypt form, which LoadGame decrypts.
			PlayerPrefs.SetString(memberID.ToString(), profile);
			PlayerPrefs.DeleteKey(mid);
			PlayerPrefs.DeleteKey("RefID");
		}
		
		string json = PlayerPrefs.GetString("MemberProfile", "None");
		if (!json.Equals("None")) {
			PlayerPrefs.SetString(memberID.ToString(), json);
			PlayerPrefs.DeleteKey("MemberProfile");
		}
		
		sync.SetActive(false);
		PlayerPrefs.SetString("mid",memberID.ToString());
		
		LoadGame();
		// But, we still have to check if this is a new registrant...
		if(!data.MembersProfile.receivedRegistrationBonus) {
			data.MembersProfile.receivedRegistrationBonus = true;
			Gems += 250;
		}
		
		// Sponsor rewards
		Gems += data.SponsorRewards;
		if(data.SponsorRewards > 0)
			AndroidMessage.Create("Congratulations", "Since you're a sponsor you earned " + data.SponsorRewards + " from your referred friends");
		
		SaveGame();
	}
	
	/// <summary>
	/// Deletes the local guest data and keeps the server profile; the bonuses go into
	/// data.MembersProfile.gems before LoadGameRalvirel copies them into Gems.
	/// </summary>
	void DontSyncWithServer() {
		if (!PlayerPrefs.GetString("RefID","None").Equals("None")) {
			string mid = PlayerPrefs.GetString("mid");
			PlayerPrefs.DeleteKey(mid);
			PlayerPrefs.DeleteKey("RefID");
		}
		
		if (!PlayerPrefs.GetString("MemberProfile","None").Equals("None")) {
			PlayerPrefs.DeleteKey("MemberProfile");
		}
		
		sync.SetActive(false);
		
		if(!data.MembersProfile.receivedRegistrationBonus) {
			data.MembersProfile.receivedRegistrationBonus = true;
			data.MembersProfile.gems += 250;
		}
		
		// Sponsor rewards
		data.MembersProfile.gems += data.SponsorRewards;
		if(data.SponsorRewards > 0)
			AndroidMessage.Create("Congratulations", "Since you're a sponsor you earned " + data.SponsorRewards + " from your referred friends");
		
		PlayerPrefs.SetString("mid",memberID.ToString());
		LoadGameRalvirel();
		SaveGame();
	}
	
	/// <summary>
	/// Encrypt reverses the character order and adds one to each character code; Decrypt reverses
	/// again and subtracts one, so Decrypt(Encrypt(s)) returns s. Example: "ab" becomes "cb", and
	/// "cb" decrypts back to "ab".
	/// </summary>
	public string Encrypt(string text) {
		string result = string.Empty;
		for(int i = text.Length - 1; i > -1; --i) {
			result += (char)(text[i] + 1);
		}
		return result;
	}
	
	public string Decrypt(string text) {
		string result = string.Empty;
		for(int i = text.Length - 1; i > -1; --i) {
			result += (char)(text[i] - 1);
		}
		return result;
	}

	/// <summary>
	/// Static so that they are shared across scenes; GetPlayerAvatar sets PlayerAvatar, and Awake
	/// sets Sound and Music from PlayerPrefs.
	/// </summary>
	internal static tk2dSprite PlayerAvatar;
	internal static bool Sound;
	internal static bool Music;
	 
	/// <summary>
	/// An avatar URL containing "default" removes any previous sprite and hides the full-size
	/// avatar without downloading anything. Otherwise the small avatar becomes a sprite in the shop
	/// menu, replacing its placeholder. The full-size image is then loaded into a new 400 by 600
	/// texture, and a failed full-size download shows the end-level placeholder instead.
	/// </summary>
	IEnumerator GetPlayerAvatar () {
		loading.SetActive(true);
		if(data.Avatar.Contains("default")) {
			if(PlayerAvatar) {
				Destroy(PlayerAvatar.gameObject);
			}
			fullAvatar.gameObject.SetActive(false);
		} else {
			WWW request = new WWW(data.Avatar);
			yield return request;
			if(string.IsNullOrEmpty(request.error)) {
				if(PlayerAvatar) {
					Destroy(PlayerAvatar.gameObject);
				}
				if(request.texture != null) {
					// Builds the sprite from the 100 by 100 region at the texture's origin.
					PlayerAvatar = tk2dBaseSprite.CreateFromTexture<tk2dSprite>(request.texture, new tk2dSpriteCollectionSize(), new Rect(0.0f, 0.0f, 100.0f, 100.0f), new Vector2()).GetComponent<tk2dSprite>();
				}
				if(PlayerAvatar) {	
					PlayerAvatar.scale = new Vector3(130.0f, 130.0f, 1.0f);
					PlayerAvatar.transform.position = new Vector3(345.0f, 390.0f, -6.0f);
					PlayerAvatar.gameObject.layer = 8;
					PlayerAvatar.transform.parent = MenuManager.Instance.shop.transform;
					((ShopMenu)MenuManager.Instance.shop).avatar.gameObject.SetActive(false);
				} else {
					if(PlayerAvatar) {
						Destroy(PlayerAvatar);
					}
					((ShopMenu)MenuManager.Instance.shop).avatar.gameObject.SetActive(true);
				}
			}
			request = new WWW(data.FullAvatar);
			yield return request;
			if(string.IsNullOrEmpty(request.error)) {
				fullAvatar.gameObject.SetActive(true);
				fullAvatar.material.mainTexture = new Texture2D(400, 600, TextureFormat.ARGB32, false);
				request.LoadImageIntoTexture((Texture2D)fullAvatar.material.mainTexture);
				((EndLevelMenu)MenuManager.Instance.endLevel).avatar.gameObject.SetActive(false);
			} else {
				fullAvatar.gameObject.SetActive(false);
				((EndLevelMenu)MenuManager.Instance.endLevel).avatar.gameObject.SetActive(true);
			}
		}
		loading.SetActive(false);
	}

	public OptionsMenu options;

	public MeshRenderer fullAvatar;
	public bool unlockAllLevels;
	
	/// <summary>
	/// Parses the given text as a LevelList and replaces levels; the reader rejects any DTD and
	/// resolves no external resources, so input containing a DTD throws.
	/// </summary>
	public void LoadLevelsFromWeb(string levelsFromWeb) {
		byte[] lvlTxt = System.Text.Encoding.UTF8.GetBytes(levelsFromWeb);
		MemoryStream stream = new MemoryStream(lvlTxt);
		XmlSerializer serializer = new XmlSerializer(typeof(LevelList));
		
		XmlReaderSettings settings = new XmlReaderSettings();
		settings.ProhibitDtd = true;
		settings.XmlResolver = null;
		XmlReader reader = XmlReader.Create(stream, settings);
		levels = serializer.Deserialize(reader) as LevelList;
		reader.Close();
		stream.Close();
	}
}
