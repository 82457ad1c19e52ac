using UnityEngine;

/// <summary>
/// Intro screen before the bonus round; Start switches to the bonus level menu and Escape returns.
/// </summary>
public class BonusTutorialMenu : Menu {

	public void OnStart() {
		SwitchTo(menuManager.bonusLevel);
	}

	private void Update() {
		// return when pressing the escape key
		if (Input.GetKeyDown(KeyCode.Escape)) {
			OnExit();
		}
	}

	public void OnExit() {
		Return();
	}
}
