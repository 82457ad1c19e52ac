/*
 * Sets each blocker's depth from its height in the level. Blockers that can hide the bunny keep
 * switching between a front and a back depth, depending on which side of the bunny they are on.
 */
using UnityEngine;
using System.Collections;

public class Blocker : MonoBehaviour {
	public Lane lane;
	public Type type;
	public float z_offset;
	[HideInInspector]
	public int id;
	public bool canHideBunny;
	
	Vector3 toFront, toBack;
	
	void Start()
	{
		GameCtrl game = GameCtrl.Instance;
		Vector3 pos = transform.position;
		// Lower objects get a more negative z. For example, with level length 1000 and y 200, z is
		// -0.8 + z_offset.
		pos.z = (game.level.Length - pos.y) * -0.001f + z_offset;
		transform.position = pos;
		
		if(canHideBunny)
		{
			toFront = pos;
			toBack = pos;
			// Subtracting z_offset instead of adding it puts toBack 2 × z_offset away from
			// toFront.
			toBack.z = (game.level.Length - toBack.y) * -0.001f - z_offset;
			StartCoroutine(MyUpdate());
		}
	}
	
	IEnumerator MyUpdate()
	{
		Transform bunny = GameCtrl.Instance.bunny.transform;
		
		while(true)
		{
			// The blocker goes behind when the bunny is below it. This is checked every 0.15
			// seconds, not every frame.
			if(bunny.position.y < transform.position.y)
				transform.position = toBack;
			else
				transform.position = toFront;
			
			yield return new WaitForSeconds(0.15f);
		}
	}
	
	public enum Type
	{
		BlockerCountryBush,
		BlockerCountryFence,
		BlockerCountryPumkin,
		BlockerCountryRock1,
		BlockerCountryRock2,
		BlockerCountryScarecrow,
		BlockerCountryTreeStump,
		BlockerMountainsBush,
		BlockerMountainsHole,
		BlockerMountainsRock1,
		BlockerMountainsRock2,
		BlockerTownBin,
		BlockerTownCone,
		BlockerJungleFlytrap,
		BlockerJungleHead,
		BlockerJungleTree
	}
}
