// Stand-in for the 2D Toolkit's sprite animator: a clip plays for half a second of game time, then stops.
using UnityEngine;

public class tk2dSpriteAnimator : MonoBehaviour
{
	public string clip;
	float left;

	public bool Playing
	{
		get { return left > 0; }
	}

	public bool IsPlaying(string name)
	{
		return Playing && clip == name;
	}

	public void Play()
	{
		left = 0.5f;
	}

	public void Play(string name)
	{
		clip = name;
		Play();
	}

	void Update()
	{
		if (left > 0)
			left -= Time.deltaTime;
	}
}
