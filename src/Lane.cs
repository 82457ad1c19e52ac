/*
 * Forwards each OnAdd, OnRemove and OnTools message it receives to target, passing itself, and
 * does nothing when target has no handler.
 */
using UnityEngine;

public class Lane : MonoBehaviour {
	public int id;
	public GameObject target;
	void OnAdd () {
		target.SendMessage("OnAdd", this, SendMessageOptions.DontRequireReceiver);
	}
	
	void OnRemove() {
		target.SendMessage("OnRemove", this, SendMessageOptions.DontRequireReceiver);
	}
	
	void OnTools () {
		target.SendMessage("OnTools", this, SendMessageOptions.DontRequireReceiver);
	}
}
