/*
 * Shows the result of a finished level. On enable it compares GameCtrl's last run time with the
 * level's stored times to decide the new-record badge, the gems earned and the star count. It
 * writes the stars and difficulty into the SaveData component, fills in the time labels, and then
 * has GameCtrl update the level results and save. The other handlers lead to retry, pause, home,
 * the next level or a bonus level, and Escape acts as home.
 */
using UnityEngine;

public class EndLevelMenu : Menu
{
    public tk2dSprite[
        ]
        stars;
    public tk2dTextMesh
        textTime,
        textRecord;
    public GameObject
        newRecordSprite,
        bonusSocialPoints,
        earnedGemsText;
    public tk2dSprite
        avatar;
	public GameObject
		comingSoonMessage;


    protected override void OnEnable()
    {
        base.OnEnable();
		comingSoonMessage.SetActive(false);
		
        Level level = GameCtrl.Instance.level;
        LevelData data = level.Data;

        // Compared against the stored best, before UpdateLevelResults runs at the end of this
        // method.
        if (GameCtrl.Instance.lastUserTime < data.bestUserTime)
        {
            newRecordSprite.SetActive(true);
        }
        else
        {
            newRecordSprite.SetActive(false);
        }

        int
            gems = 0;

        // Each of the three checks adds 10, giving 0 to 30 gems. The second and third pay only
        // when this run reaches stdTime or bestTime and the stored best had not yet reached it, so
        // each threshold pays once.
        if (data.lastUserTime > 180000f)
            gems += 10;
        if (GameCtrl.Instance.lastUserTime <= data.stdTime && data.bestUserTime > data.stdTime)
            gems += 10;
        if (GameCtrl.Instance.lastUserTime <= data.bestTime && data.bestUserTime > data.bestTime)
            gems += 10;
        Ralvirel.SaveData save = GameCtrl.Instance.GetComponent<Ralvirel.SaveData>();

        // No gems and a best time still above bestTime means the player is prompted to reach it;
        // no gems once bestTime is reached falls through to the last branch.
        if (gems == 0 && GameCtrl.Instance.bestUserTime > data.bestTime)
        {
            earnedGemsText.GetComponentInChildren<tk2dTextMesh>().text = "Earn 3 stars to get a reward!";
            earnedGemsText.transform.FindChild("Gem").gameObject.SetActive(false);
        }
        else if (gems > 0)
        {
            GameCtrl.Instance.Gems += gems;
            earnedGemsText.transform.FindChild("Gem").gameObject.SetActive(true);
            tk2dTextMesh text = earnedGemsText.GetComponentInChildren<tk2dTextMesh>();
            if (data.lastUserTime > 180000f)
            {
                text.text = "You earned         " + gems + " Gems";
                // The referrer text shows half the gems, so 20 gems show 10.
                if (GameCtrl.Instance.EverLoggedIn)
                    text.text += " And your referrer got " + (gems / 2).ToString();
                // Integer division, so 30 gems add 3 to SponsorRewards and 10 gems add 1.
                save.SponsorRewards += gems / 10;
            }
            else
            {
                text.text = "You earned         " + gems + " Gems";
            }
        }
        else
        {
            earnedGemsText.GetComponentInChildren<tk2dTextMesh>().text = "No more gems for this level";
            earnedGemsText.transform.FindChild("Gem").gameObject.SetActive(false);
        }
        int earnedStars = 0;
        // Strictly under bestTime gives 3 stars, under stdTime gives 2, and anything else gives 1,
        // so every finish earns at least one.
        if (GameCtrl.Instance.lastUserTime < data.bestTime)
            earnedStars = 3;
        else if (GameCtrl.Instance.lastUserTime < data.stdTime)
            earnedStars = 2;
        else
            earnedStars = 1;

        save.PrizeStars = earnedStars;
        // The clamped value is written back into the level data, so a difficulty of 0 is stored as
        // 1 and 7 as 4.
        data.difficulty = Mathf.Clamp(data.difficulty, 1, 4);
        save.PrizeStarsLevel = data.difficulty;

        float timeCur = GameCtrl.Instance.lastUserTime;
        float timeBest = GameCtrl.Instance.bestUserTime;

        foreach (tk2dSprite star in this.stars)
        {
            // The post-decrement lights the first earnedStars sprites: with 2 stars and 3 sprites,
            // the first two get star1 and the last gets star0.
            star.SetSprite(earnedStars-- > 0 ? "star1" : "star0");
        }

        textTime.text = string.Format("Time: {0:N1}s", timeCur);
        textTime.Commit();

        textRecord.text = string.Format("Best: {0:N1}s", timeBest);
        textRecord.Commit();

        GameCtrl.Instance.UpdateLevelResults();
        GameCtrl.Instance.SaveGame();

    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
            OnButtonHome();
    }

    void OnButtonPause()
    {
        Call(menuManager.pause);
    }

    void OnButtonRetry()
    {
		GameCtrl.Instance.RestartGame();
        SwitchTo(menuManager.hud);
    }

    void OnButtonPlay()
    {
	    // Levels come in groups of 6. When the next index is a multiple of 6, a bonus level opens
	    // instead; otherwise the next level loads and the shop opens over the main menu.
	    if (GameCtrl.Instance.selectedLevel + 1 < GameCtrl.Instance.numberOfMadeLevels)
	    {
	    	if ((GameCtrl.Instance.selectedLevel + 1) % 6 != 0)
	    	{
		        GameCtrl.Instance.NextLevel();
		        SwitchTo(menuManager.main);
		        Call(menuManager.shop);
		    }
		    else
		    {
		    	GameCtrl.Instance.selectedLevel++;
		        SwitchTo(menuManager.main);
				// After index 5, selectedLevel becomes 6 and bonus level 6 / 6 - 1 = 0 is used;
				// after index 11 it is bonus level 1.
				BonusLevelVariables.Instance = MapMenu.Instance.bonusLevels[GameCtrl.Instance.selectedLevel / 6 - 1];
		    	Call(menuManager.bonusLevel);
		    }
		}
		else
		{
			// No made level follows, so only the notice is shown and no menu is switched.
			comingSoonMessage.SetActive(true);
		}
    }

	void OnCloseComingSoon()
	{
		comingSoonMessage.SetActive(false);
	}

    void OnButtonHome()
    {
		GameCtrl.Instance.StopGame();
        SwitchTo(menuManager.main); 
		Call(menuManager.chooseLevel);
    }
}
