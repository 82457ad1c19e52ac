// Stand-in for the 2D Toolkit's text mesh: keeps the text and its look for the host to print.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
	public string text = "";
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;
	public int maxChars = 16;

	public void Commit()
	{
	}
}
