/*
 * Sets the pickup's depth from its y so it sorts like the bunny. While overlapping the bunny's
 * baby-magnet trigger, and the bunny is near the ground, it moves toward the magnet by magnetSpeed
 * per second.
 */
using UnityEngine;

public class Collectible : MonoBehaviour {
	
	public enum Type { Mandatory, Once, Complex }

	public Type type;
	public float z_offset;

	[HideInInspector]
	public int id;

	private Bunny owner;

	public float magnetSpeed = 200f;
	void Start () {
		GameCtrl g = GameCtrl.Instance;
		owner = g.bunny;
		Vector3 pos = transform.position;
		// Uses the same depth formula as Bunny.Update, plus z_offset for layering.
		pos.z = ((g.level.Length - pos.y) * -0.001f) + z_offset;
		transform.position = pos;
	}
	
	void OnTriggerEnter(Collider other)
	{
		if(other.tag == "BabyMagnet" && owner.Height<0.5f)
		{
			transform.position = Vector3.MoveTowards(transform.position, other.transform.position, magnetSpeed * Time.deltaTime);
		}
	}

	void OnTriggerStay(Collider other)
	{
		// The same pull as on enter, repeated for each step of overlap.
		if (other.tag == "BabyMagnet" && owner.Height < 0.5f)
		{
			transform.position = Vector3.MoveTowards(transform.position, other.transform.position, magnetSpeed * Time.deltaTime);
		}
	}
}
