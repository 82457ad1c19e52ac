// Stand-in for UnityEngine's audio: named clips, sources that record what they play and whose play position runs on, the low-pass filter.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public AudioClip(string name) { this.name = name; }
	}

	public class AudioSource : Behaviour
	{
		// Names of the clips played by unmuted sources, for the host; the host clears it.
		public static List<string> played = new List<string>();

		public AudioClip clip;
		public float time;
		public bool mute;
		internal bool playing;

		public void Play()
		{
			time = 0;
			playing = true;
			Record(clip);
		}

		public void PlayOneShot(AudioClip shot) { Record(shot); }

		void Record(AudioClip c)
		{
			if (c != null && !mute)
				played.Add(c.name);
		}
	}

	public class AudioLowPassFilter : Behaviour
	{
	}
}
