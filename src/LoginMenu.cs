/*
 * Login screen that mirrors the username and password fields into GameCtrl and sends a request
 * through a Login component on the same object. On success it stores the session id, closes itself
 * and sends OnLoggedIn to an optional target. Cancel, register and a successful login all reset
 * the panel to its not-registered content.
 */
using Ralvirel;
using UnityEngine;

public class LoginMenu : Menu
{
	public tk2dUITextInput		usernameInput;
	public tk2dUITextInput		passwordInput;
	public tk2dTextMesh			errorMessage;
	public MonoBehaviour		onLoggedInTarget;
	
	public GameObject			notRegisteredContent;
	public GameObject			thankYouContent;
	
	
    protected override void OnEnable()
	{
        base.OnEnable();
		
		GameCtrl game = GameCtrl.Instance;
		// Prefills the fields from the credentials held on GameCtrl, so values typed earlier
		// survive reopening the menu.
		usernameInput.Text = game.userName;
		passwordInput.Text = game.password;
		
		errorMessage.text = string.Empty;
		errorMessage.Commit();
	}
	
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
			OnCancel();
	}
	
	public void OnChangeUserName()
	{
		GameCtrl game = GameCtrl.Instance;
		game.userName = usernameInput.Text;
	}
	
	public void OnChangePassword()
	{
		GameCtrl game = GameCtrl.Instance;
		game.password = passwordInput.Text;
	}
	
	public void OnLogin()
	{
		GameCtrl game = GameCtrl.Instance;
		game.userName = usernameInput.Text;
		game.password = passwordInput.Text;
		// Nothing happens unless both fields are non-empty. The session and member ids are cleared
		// first so that old values do not remain while the request runs.
		if (!string.IsNullOrEmpty(game.userName) && !string.IsNullOrEmpty(game.password))
		{
			game.sessionID = string.Empty;
			game.memberID = 0;
			Login request = GetComponent<Login>();
			GameCtrl.Instance.loading.SetActive(true);
			request.Execute(OnLoginDone);
		}
	}
	
	public void OnCancel()
	{
		notRegisteredContent.SetActive(true);
		thankYouContent.SetActive(false);
		// Cancel forgets the typed credentials, unlike OnRegister, which keeps them.
		GameCtrl.Instance.userName = string.Empty;
		GameCtrl.Instance.password = string.Empty;
		Return();
	}
	
	public void OnRegister()
	{
		notRegisteredContent.SetActive(true);
		thankYouContent.SetActive(false);
		Call(menuManager.bonusCode);
	}
	
	/// <summary>
	/// The loading overlay is hidden; on failure the error is shown, on success the session id is
	/// saved so MainMenu can restore it on the next start.
	/// </summary>
	private void OnLoginDone(Ralvirel.Login obj)
	{
		if (!string.IsNullOrEmpty(obj.error))
		{
			errorMessage.text = obj.error;
			errorMessage.Commit();
			GameCtrl.Instance.loading.SetActive(false);
		}
		else
		{
			notRegisteredContent.SetActive(true);
			thankYouContent.SetActive(false);
			GameCtrl.Instance.loading.SetActive(false);
			PlayerPrefs.SetString("SessionID", GameCtrl.Instance.sessionID);
			// Return runs before the message is sent, so the target receives OnLoggedIn after this
			// menu has been left.
			Return();
			if (onLoggedInTarget != null)
				onLoggedInTarget.SendMessage("OnLoggedIn");
		}
	}
	
	public void ChangeToThankYouContent()
	{
		notRegisteredContent.SetActive(false);
		thankYouContent.SetActive(true);
	}
}
