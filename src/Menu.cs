using UnityEngine;

/// <summary>
/// Base menu: switches background music clip while keeping each menu's playback position, and
/// navigates through MenuManager.
/// </summary>
public class Menu : MonoBehaviour
{
	public MenuManager		menuManager;
	public AudioSource		music;
	public AudioClipContainer	clip;
	public bool				lowPassFilter;

	protected AudioLowPassFilter	lowPass;
	
	protected virtual void OnEnable()
	{
		if (music != null)
		{
			// Restarting happens only when the clip differs, so menus sharing a clip keep playing
			// without a jump.
			if (clip != null && music.clip != clip.clip)
				{
					music.clip = clip.clip;
					music.Play();
					music.time = clip.time;
				}
			if (lowPass == null)
				lowPass = music.gameObject.GetComponent<AudioLowPassFilter>();
			if (lowPass != null)
				lowPass.enabled = lowPassFilter;
		}
	}
	
	public virtual void OnReturn(Menu menu)
	{
		// Saves the playback position in the clip container so it resumes there later, only
		// while this menu's own clip is playing: another menu's track has its own position.
		if (clip != null && music.clip == clip.clip)
			clip.time = music.time;
		gameObject.SetActive(true);
	}
	
	public void Call(Menu menu)
	{
		if (menuManager != null)
		{
			if (clip != null)
				clip.time = music.time;
			menuManager.Call(menu);
		}
	}
	
	public void SwitchTo(Menu menu)
	{
		if (menuManager != null)
		{
			if (clip != null)
				clip.time = music.time;
			menuManager.SwitchTo(menu);
		}
	}
	
	/// <summary>
	/// Unlike the methods below, this throws if menuManager is null.
	/// </summary>
	public bool CanReturn { get { return menuManager.CanReturn; } }
	public void Return()
	{
		if (menuManager != null)
		{
			menuManager.Return();
		}
	}

}
