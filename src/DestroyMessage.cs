/*
 * Destroys the whole hierarchy this object belongs to, from its root.
 */
using System.Timers;
using UnityEngine;

public class DestroyMessage : MonoBehaviour {
	public void SelfDestroy() {
		Destroy(transform.root.gameObject);
	}
}
