/*
 * Loads the scene named in level when this object receives an OnClick message.
 */
using UnityEngine;

public class LevelLoader : MonoBehaviour
{
	public string level;

	private void OnClick()
	{
		Application.LoadLevel(this.level);
	}
}
