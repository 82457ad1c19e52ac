/*
 * Plays the attached sprite animation again after each random one-to-four-second pause.
 */
using UnityEngine;
using System.Collections;

public class BabyBunnyAnimator : MonoBehaviour {
	IEnumerator Start()
	{
		tk2dSpriteAnimator anim = GetComponent<tk2dSpriteAnimator>();
		while(true)
		{
			yield return new WaitForSeconds(Random.Range(1f, 4f));
			anim.Play();
		}
	}
}
