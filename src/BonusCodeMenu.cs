/*
 * Collects a referral code and, once a non-empty code is submitted, swaps the code panel for a
 * panel asking whether to register. Choosing to register hands the code to the register menu.
 * Declining sends a quick registration with the code and the device identifier. A failed reply
 * restores the code panel and shows the error. A successful one stores the session, member id and
 * encrypted code in PlayerPrefs, moves any saved profile under the member id, grants a one-time
 * gem bonus and switches to the main menu.
 */
using System;
using UnityEngine;
using Ralvirel;

public class BonusCodeMenu : Menu
{
	public tk2dUITextInput ralvirelInput;

	public tk2dTextMesh errorMessage;

	public GameObject bonuseCode;

	public GameObject askingRegister;

	public RegisterMenu registerMenu;

	private Ralvirel.QuickRegister quickRgisterRequest;

	private void Awake()
	{
		// The quick registration component must sit on the same GameObject, because NoThanks uses
		// the one found here.
		this.quickRgisterRequest = base.GetComponent<Ralvirel.QuickRegister>();
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			this.OnCancel();
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		this.ralvirelInput.Text = string.Empty;
		this.errorMessage.text = string.Empty;
		// Each time the menu is shown it starts on the code panel with empty input and error text.
		this.bonuseCode.SetActive(true);
		this.askingRegister.SetActive(false);
	}

	private void OnCancel()
	{
		this.Return();
	}

	public void Submit()
	{
		if (!string.IsNullOrEmpty(this.ralvirelInput.Text))
		{
			this.bonuseCode.SetActive(false);
			this.askingRegister.SetActive(true);
		}
	}

	private void OnRegister()
	{
		this.Return();
		this.Call(this.menuManager.register);
		this.registerMenu.ralvirelInput.Text = this.ralvirelInput.Text;
	}

	private void NoThanks()
	{
		this.errorMessage.text = "Please wait";
		this.quickRgisterRequest.refID = this.ralvirelInput.Text;
		this.quickRgisterRequest.deviceID = SystemInfo.deviceUniqueIdentifier;
		this.quickRgisterRequest.Execute(new Ralvirel.QuickRegister.OnComplete(this.OnQuickRegister));
	}

	private void OnQuickRegister(Ralvirel.QuickRegister obj)
	{
		if (!string.IsNullOrEmpty(obj.error))
		{
			this.errorMessage.text = obj.error;
			this.errorMessage.Commit();
			this.bonuseCode.SetActive(true);
			this.askingRegister.SetActive(false);
		}
		else
		{
			GameCtrl game = GameCtrl.Instance;
			game.sessionID = obj.result.sid;
			// int.Parse throws if the returned member id is not a whole number.
			game.memberID = int.Parse(obj.result.mid);
			PlayerPrefs.SetString("mid", game.memberID.ToString());
			PlayerPrefs.SetString("SessionID", game.sessionID);
			PlayerPrefs.SetString("RefID", game.Encrypt(this.ralvirelInput.Text));
			// "None" marks that no profile was saved before registration. A found profile is
			// stored again under the member id string, for example "42", and the old key is
			// removed.
			string json = PlayerPrefs.GetString("MemberProfile", "None");
			if (!json.Equals("None"))
			{
				PlayerPrefs.SetString(game.memberID.ToString(), json);
				PlayerPrefs.DeleteKey("MemberProfile");
			}
			// The flag stops the 250-gem bonus from being granted twice to the same profile.
			if (!game.data.MembersProfile.receivedRegistrationBonus)
			{
				game.Gems += 250;
				game.data.MembersProfile.receivedRegistrationBonus = true;
				game.SaveGame();
			}
			this.SwitchTo(this.menuManager.main);
		}
	}
}
