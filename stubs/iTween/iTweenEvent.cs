// Stand-in for iTween's tween event component: Play only marks it played.
using UnityEngine;

public class iTweenEvent : MonoBehaviour
{
	public bool played;

	public void Play()
	{
		played = true;
	}
}
