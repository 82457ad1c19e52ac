// Stand-in for the 2D Toolkit's camera: keeps its zoom factor.
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
	public float ZoomFactor = 1;
}
