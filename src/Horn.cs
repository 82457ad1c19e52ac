using UnityEngine;

public class Horn : MonoBehaviour {
	public AudioClip sound;
	float time;
	// Use this for initialization
	void Start () {
		time = 0f;
	}
	
	// Update is called once per frame
	void Update () {
		if(time > 0)
			time -= Time.deltaTime;
	}
	
	void OnTriggerEnter(Collider other) {
		if(other.tag == "Player") {
			// A two-second cooldown, so each horn sounds at most once per two seconds.
			if(time <= 0) {
				time = 2.0f;
				SoundPlayer.Instance.source.PlayOneShot(sound);
			}
		}
	}
}
