/*
 * Main menu that restores a saved session on start, opens the other menus and handles login
 * results. Start loads the session id from PlayerPrefs. If GameCtrl reports an earlier login, it
 * requests game information, and CheckingSessionID then chooses between the returned data, a quick
 * registration with a stored reference id, or the local save. OnLoggedIn fetches game information
 * and, on success, swaps the connect button for logout.
 */
using Ralvirel;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MainMenu : Menu
{
	/// <summary>
	/// Set in Awake; the last MainMenu to wake is the one kept.
	/// </summary>
	public static MainMenu Instance;
	
	public GameObject 		level;
	public GameObject		editorLevel;
	public GameObject		connectButton;
	public GameObject		logoutButton;
	public GameObject		reloginMessage;
	public bool				dropBoxBuild;
	public GameObject		v2Msg;
	
	public bool				showConnectButtonInWeb;
	
	private bool			isFirstRun = true;
	
	
	void Awake()
	{
		Instance = this;
	}
	
	protected override void OnEnable()
	{
        base.OnEnable();
		reloginMessage.SetActive(false);
		
		// Switches to the logout button only when a session exists; the buttons are left as they
		// are when it is empty.
		if (!string.IsNullOrEmpty(GameCtrl.Instance.sessionID))
		{
			logoutButton.SetActive(true);
			connectButton.SetActive(false);
		}
	}
	
	private void Start()
	{
		GameCtrl game = GameCtrl.Instance;
		game.sessionID = PlayerPrefs.GetString("SessionID", string.Empty);
		
		if(game.EverLoggedIn)
		{
			connectButton.SetActive(false);
			logoutButton.SetActive(true);

			// The loading overlay stays up until CheckingSessionID or OnQuickRegister hides it.
			game.loading.SetActive(true);
			
			GameInformation request = this.GetComponent<GameInformation>();
			request.Execute(this.CheckingSessionID);
		}
		else
		{
			game.LoadGame();
		}
	}
	
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Application.Quit();
		}
	}
	
	private void CheckingSessionID(GameInformation req)
	{
		GameCtrl game = GameCtrl.Instance;
		
		// Auto Register
		QuickRegister quickRegister = this.GetComponent<QuickRegister>();
		quickRegister.refID = game.Decrypt(PlayerPrefs.GetString("RefID", string.Empty));
		// Errors in req.result and in req itself are handled apart. A result error leads to quick
		// registration when a reference id is stored, or else to the relogin message and the local
		// save. A request error just loads the local save.
		if (!string.IsNullOrEmpty(req.result.error))
		{
			if (!string.IsNullOrEmpty(quickRegister.refID))
			{
				quickRegister.deviceID = SystemInfo.deviceUniqueIdentifier;
				quickRegister.Execute(OnQuickRegister);
			}
			else
			{
				reloginMessage.SetActive(true);
				connectButton.SetActive(true);
				logoutButton.SetActive(false);
				game.LoadGame();
				game.loading.SetActive(false);
			}
		}
		else if (!string.IsNullOrEmpty(req.error))
		{
			game.LoadGame();
			game.loading.SetActive(false);
		}
		else
		{
            // With no reference id the returned data is applied; otherwise the local save is
            // loaded.
            if (string.IsNullOrEmpty((quickRegister.refID)))
            {
                game.SetGameData(req.result);
            }
            else
            {
                game.LoadGame();
            }
            game.loading.SetActive(false);
		}
	}
	
	private void OnQuickRegister(QuickRegister obj)
	{
		GameCtrl game = GameCtrl.Instance;
		game.loading.SetActive(false);
		if (string.IsNullOrEmpty(obj.error))
		{
			game.sessionID = obj.result.sid;
			// int.Parse throws a FormatException unless mid is a numeric string.
			game.memberID = int.Parse(obj.result.mid);
			PlayerPrefs.SetString("SessionID", game.sessionID);
		}
		// The game loads whether or not the registration succeeded.
		game.LoadGame();
	}
	
	private void OnLogin(Ralvirel.Login obj)
	{
		if (!string.IsNullOrEmpty(obj.error))
		{
			ShowLoginDialog();
		}
		else
		{
			OnLoggedIn();
		}
	}
	
	private void ShowLoginDialog()
	{
		Call(menuManager.login);
	}
	
	private void TryLogin()
	{
		Login request = this.GetComponent<Login>();
		request.Execute(this.OnLogin);
	}
	
	public void OnOptions()
	{
		Call(menuManager.options);
	}
	
	public void OnPlayGame()
	{
		level.SetActive(true);
		if (editorLevel)
		{
			editorLevel.SetActive(false);
		}
		
		// v2 Changes
		MembersProfile prof = GameCtrl.Instance.data.MembersProfile;
		// Runs once per profile. When level times exist and the v2 message has not been seen, it
		// shows the message, locks the levels, clears their user times and unlocks only level 0.
		// On this click the level chooser is not opened.
		if (prof.levelTimes.Length > 0 && !prof.sawV2Msg)
		{
			Instantiate(v2Msg, v2Msg.transform.position, v2Msg.transform.rotation);
			prof.sawV2Msg = true;
			int numLevels = GameCtrl.Instance.levels.list.Count;
			if (numLevels < 1)
				numLevels = 1;
			for (int i=0; i<numLevels; i++)
			{
				// Inside the loop this local level hides the GameObject field of the same name.
				LevelData level = GameCtrl.Instance.levels.list[i];
				level.isUnlocked = false;
				// float.MaxValue is above the 180000 cutoff MapMenu uses, so reset levels show 0
				// stars on the map.
				level.bestUserTime = float.MaxValue;
				level.lastUserTime = float.MaxValue;
			}
			prof.unlockedLevels = 1;
			prof.levelTimes = new float[0];
			
			LevelData level0 = GameCtrl.Instance.levels.list[0];
			level0.isUnlocked = true;
		}
		else
		{
			prof.sawV2Msg = true;
			Call(menuManager.chooseLevel);
		}
	}
	
	public void OnTutorial()
	{
		level.SetActive(true);
		if (editorLevel)
		{
			editorLevel.SetActive(false);
		}
		
		Call(menuManager.tutorial);
	}
	
	public void OnEditor()
	{
		level.SetActive(false);
		if (editorLevel)
		{
			editorLevel.SetActive(true);
		}
		
		Call(menuManager.editorMain);
	}
	
	public void OnLoggedIn()
	{
		GameInformation request = this.GetComponent<GameInformation>();
		request.Execute(this.OnGetGameInfo);
	}
	
	private void OnGetGameInfo(GameInformation obj)
	{
		if (!string.IsNullOrEmpty(obj.error))
		{
			Debug.LogError("OnGameInfo: " + obj.error);
		}
		else
		{
			GameCtrl.Instance.SetGameData(obj.result);
			connectButton.SetActive(false);
			logoutButton.SetActive(true);
		}
	}
	
	/// <summary>
	/// Clears the session in memory and in PlayerPrefs straight away, but shows the connect button
	/// only one second after hiding logout.
	/// </summary>
	private IEnumerator Logout()
	{
		GameCtrl.Instance.sessionID = string.Empty;
		GameCtrl.Instance.memberID = 0;
		PlayerPrefs.DeleteKey("SessionID");
		logoutButton.SetActive(false);
		yield return new WaitForSeconds(1.0f);
		connectButton.SetActive(true);
	}
	
	private void ReloginMessage()
	{
		reloginMessage.SetActive(false);
	}
}
