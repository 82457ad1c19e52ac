/*
 * Component that holds an audio clip together with a float time value.
 */
using UnityEngine;

public class AudioClipContainer : MonoBehaviour {
	public AudioClip clip;
	public float time;
}
