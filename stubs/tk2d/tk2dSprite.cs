// Stand-in for the 2D Toolkit's sprites: the sprite name set, colour, scale, flip and slice size.
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
	public string spriteName = "";
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;
	public bool FlipX;
	public Texture texture;

	public void SetSprite(string name)
	{
		spriteName = name;
	}

	// A new object whose sprite T shows the texture.
	public static GameObject CreateFromTexture<T>(Texture texture, tk2dSpriteCollectionSize size, Rect region, Vector2 anchor) where T : tk2dBaseSprite
	{
		var go = new GameObject(typeof(T).Name);
		go.AddComponent<T>().texture = texture;
		return go;
	}
}

public class tk2dSprite : tk2dBaseSprite
{
}

public class tk2dSlicedSprite : tk2dBaseSprite
{
	public Vector2 dimensions;
}

public class tk2dSpriteCollectionSize
{
}
