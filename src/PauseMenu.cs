/*
 * Pause menu. Escape or Resume goes back to the previous menu, Retry restarts the game before
 * going back, and Quit leaves the level and goes to the level chooser.
 */
using UnityEngine;

public class PauseMenu : Menu
{
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnButtonResume();
        }
    }

    public void OnButtonResume()
    {
        Return();
    }

	public void OnButtonRetry()
	{
		GameCtrl.Instance.RestartGame();
		Return();
	}

	public void OnButtonQuit()
	{		

        // The game is exited and the level cleared before the menus change. Main becomes the root,
        // and the level chooser is called on top of it.
        GameCtrl.Instance.ExitGame();
        GameCtrl.Instance.level.Clear();
        SwitchTo(menuManager.main);
        Call(menuManager.chooseLevel);
	}
}
