/*
 * The first SoundPlayer to wake becomes the static Instance; later ones leave it unchanged.
 */
using UnityEngine;


public class SoundPlayer : MonoBehaviour {
	public AudioSource source;

	
	private static SoundPlayer instance;
	
	public static SoundPlayer Instance {
		get { return instance; }
	}
	
	void Awake() 
	{
		if(instance == null)
			instance = this;
	}
}
