using UnityEngine;

// Force sorting layer for particles and children
public class ParticleForceRendering : MonoBehaviour 
{
    void Awake() 
	{
		// The object and each direct child need a Renderer; deeper children are not changed.
		GetComponent<Renderer>().sortingLayerID = 1;
		for (int i = 0; i < transform.childCount; i++)
		{
			var child = transform.GetChild(i).GetComponent<Renderer>();
			child.sortingLayerID = 1;
		}
    }
}
