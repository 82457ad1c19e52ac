/*
 * Moves a text up 60 units and grows its scale to 2 over one second. It then restores the scale
 * and deactivates itself so the object can be reused.
 */
using UnityEngine;
using System.Collections;

public class BonusCollectTextAnimator : MonoBehaviour {
	public tk2dTextMesh text;
	
	/// <summary>
	/// This colour is applied on every enable, so it must be set before the object is activated.
	/// </summary>
	internal Color color;
	
	void OnEnable()
	{
		text.color = color;
		StartCoroutine(Animate());
	}
	
	IEnumerator Animate()
	{
		float startingTime = Time.time;
		Vector3 startPos = transform.position, startScale = text.scale;
		Vector3 targetPos = startPos, targetScale = new Vector3(2, 2, 2);
		targetPos.y += 60;
		float duration = 1;
		
		// Lerp clamps t at 1, so after one second the position reaches targetPos exactly and the
		// loop ends.
		while(transform.position != targetPos)
		{
			transform.position = Vector3.Lerp(startPos, targetPos, (Time.time - startingTime) / duration);
			text.scale = Vector3.Lerp(startScale, targetScale, (Time.time - startingTime) / duration);
			yield return null;
		}

		// Revert scale to original scale so that we don't get scaling issues when re-using this gameobject
		text.scale = startScale;
		
		gameObject.SetActive(false);
	}
}
