/*
 * Shows a map level button's lock, number and stars, and passes clicks to MapMenu. A positive
 * levelNumber is a normal level. Zero or a negative value takes the bonus path, and a negative
 * value also hides the stars.
 */
using UnityEngine;

public class MapLevelButton : MonoBehaviour
{
    public GameObject lockGraphic;
    public tk2dSprite[] stars;
    public int levelNumber;
    public tk2dTextMesh text;

    private bool unlocked;
    private int numStars;

    public bool Unlocked
    {
        get
        {
            return unlocked;
        }
        set
        {

            // The setter runs only on a change. The button stays locked when its level is beyond
            // GameCtrl's made-level count, even if true is assigned.
            if (unlocked != value)
            {
				text.gameObject.SetActive(false);
                if(levelNumber > GameCtrl.Instance.numberOfMadeLevels || !value)
				{
                    unlocked = false;
                    lockGraphic.SetActive(true);
                    for (int i = 0; i < stars.Length; i++)
                    {
                        stars[i].gameObject.SetActive(false);
                    }

				} else if(levelNumber < 0) {                    
                    unlocked = true;
                    lockGraphic.SetActive(false);
					text.gameObject.SetActive(true);
					for(int i = 0; i < stars.Length; i++)
					{
						stars[i].gameObject.SetActive(false);
					}
				} else {
                    unlocked = true;
                    lockGraphic.SetActive(false);
					text.gameObject.SetActive(true);
					for(int i = 0; i < stars.Length; i++)
					{
						stars[i].gameObject.SetActive(true);
					}
				}
            }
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
                // Stars fill from the left. For example, 1 star over three sprites reads star1,
                // star0, star0.
                int n = numStars = value;
                for(int i = 0; i < stars.Length; i++)
                {
                    stars[i].SetSprite(n-- > 0 ? "star1" : "star0");
                }
            }
        }
    }

    void OnMouseUpAsButton()
    {
        if (Unlocked)
        {
            // The GameObject's name must parse as an integer, or int.Parse throws. The first
            // argument maps it as level*2-2, so a button named "3" sends 4.
            int level = int.Parse(name);

			if(levelNumber > 0)
			{
				MapMenu.Instance.LevelSelected(level * 2 - 2, levelNumber, numStars, true);
			} else {
                // The log shows the bonus number as the negated levelNumber, so -2 logs "Bonus 2".
                Debug.Log("Bonus " + (-1 * levelNumber));
                MapMenu.Instance.BonusLevelSelected(level * 2 - 2, levelNumber, numStars, true);
			}
        }
    }

    public void SelectButton()
    {
        if (Unlocked)
        {
            int level = int.Parse(name);
            // Same mapping and paths as a click but with the last argument false.
            if (levelNumber > 0)
                MapMenu.Instance.LevelSelected(level * 2 - 2, levelNumber, numStars, false);
            else
                MapMenu.Instance.BonusLevelSelected(level * 2 - 2, levelNumber, numStars, false);
        }
    }
}
