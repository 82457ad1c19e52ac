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
			GameCtrl instance = GameCtrl.Instance;
			instance.sessionID = obj.result.sid;
			instance.memberID = int.Parse(obj.result.mid);
			PlayerPrefs.SetString("mid", instance.memberID.ToString());
			PlayerPrefs.SetString("SessionID", instance.sessionID);
			PlayerPrefs.SetString("RefID", instance.Encrypt(this.ralvirelInput.Text));
			string @string = PlayerPrefs.GetString("MemberProfile", "None");
			if (!@string.Equals("None"))
			{
				PlayerPrefs.SetString(instance.memberID.ToString(), @string);
				PlayerPrefs.DeleteKey("MemberProfile");
			}
			if (!instance.data.MembersProfile.receivedRegistrationBonus)
			{
				instance.Gems += 250;
				instance.data.MembersProfile.receivedRegistrationBonus = true;
				instance.SaveGame();
			}
			this.SwitchTo(this.menuManager.main);
		}
	}
}
