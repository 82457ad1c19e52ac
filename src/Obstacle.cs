using UnityEngine;

public class Obstacle : MonoBehaviour
{
	public enum Type
	{
		Bridge,
		Hole,
		Obstacle,
		ShopNPC,
		Lillypad
	}
	
	// user must to setup this parameters
	public Lane lane;
	public Type type;
	public float   z_offset;

	// GEN'd set these
	[HideInInspector]
    public int   id;
    
    // Use this for initialization
    void Start () 
    {    
		// setup Z
		GameCtrl g = GameCtrl.Instance;
		Vector3 pos = transform.position;
		// Objects lower in the level are placed further back in z: at y 0 in a level of length
		// 1000 z is -1 plus z_offset, and near the top it is close to z_offset.
		pos.z = (g.level.Length - pos.y) * -0.001f + z_offset;
		transform.position = pos;

    	if (type == Type.Hole)
    	{
			pos = transform.localPosition;
			// After the depth is set, holes are moved 0.1 further back, so they draw behind other
			// obstacles at the same height.
			pos.z += 0.1f;
			transform.localPosition = pos;
    	}
		if (type == Type.Bridge)
		{
			transform.localScale = new Vector3(1, 1, 1);
		}
    }
}
