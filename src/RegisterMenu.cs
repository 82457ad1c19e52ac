/*
 * Sends the referral code, username and password through the Register component on the same
 * object. When the answer comes back, it either shows the error here or switches the login menu to
 * its thank-you content and returns.
 */
using Ralvirel;
using UnityEngine;

public class RegisterMenu : Menu
{
	public tk2dUITextInput		ralvirelInput;
	public tk2dUITextInput		usernameInput;
	public tk2dUITextInput		passwordInput;
	public tk2dTextMesh			errorMessage;
	
	
	protected override void OnEnable()
	{
		base.OnEnable();
		
		// The text is cleared each time the menu opens, so an error from an earlier attempt does
		// not show again. Commit makes the text mesh display the change.
		errorMessage.text = string.Empty;
		errorMessage.Commit();
	}
	
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
			OnCancel();
	}
	
	public void OnCancel()
	{
		Return();
	}
	
	/// <summary>
	/// Register is sent only when both fields are non-empty, with the referral code as refID.
	/// </summary>
	public void OnRegister()
	{
		if (!string.IsNullOrEmpty(usernameInput.Text) && !string.IsNullOrEmpty(passwordInput.Text))
		{
			Register request = GetComponent<Register>();
			request.refID = ralvirelInput.Text;
			request.username = usernameInput.Text;
			request.password = passwordInput.Text;
			request.Execute(OnRegisterDone);
		}
	}
	
	private void OnRegisterDone(Ralvirel.Register obj)
	{
		// An error keeps this menu open with the message shown.
		if (!string.IsNullOrEmpty(obj.error))
		{
			errorMessage.text = obj.error;
			errorMessage.Commit();
		}
		else
		{
			((LoginMenu)menuManager.login).ChangeToThankYouContent();
			Return();
		}
	}
}
