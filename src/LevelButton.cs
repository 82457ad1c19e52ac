/*
 * Shows one level's number, lock icon and star row, and forwards its click as a zero-based level
 * index.
 */
using UnityEngine;

public class LevelButton : MonoBehaviour
{
	public tk2dTextMesh text;
	public tk2dSprite @lock;
	public tk2dSprite[] stars;
	public GameObject target;

	private int levelNo;
	private bool locked;
	private int numStars;

	public int LevelNo
	{
		get
		{
			return levelNo;
		}
		set
		{
			// The text updates only when the value changes, so the default 0 is never drawn.
			// Commit makes the tk2d text mesh rebuild.
			if (levelNo != value)
			{
				levelNo = value;
				text.text = value.ToString();
				text.Commit();
			}
		}
	}

	public bool Locked
	{
		get
		{
			return locked;
		}
		set
		{
			locked = value;
			@lock.gameObject.SetActive(value);
		}
	}

	public int NumStars
	{
		get
		{
			return numStars;
		}

		set
		{
			if (numStars != value)
			{
				// n counts down across the stars. For example, with 2 stars and three sprites the
				// row reads star1, star1, star0.
				int n = numStars = value;
				foreach (tk2dSprite star in stars)
				{
					star.SetSprite(n-- > 0 ? "star1" : "star0");
				}
			}
		}
	}

    private void RouteClick()
    {
        if (target != null)
        {
            // The displayed number starts at 1, so level 1 is sent as index 0.
            target.SendMessage("OnStartLevel", LevelNo - 1);
        }
    }
}
