/*
 * Fills and animates the level info popup for a normal level or a bonus level. Each entry point
 * shows only its own start button and activates the parent object. It then sets the title,
 * best-time or best-score line, and stars before playing the tween from smallScale.
 */
using UnityEngine;

public class PopUPLevelInfo : MonoBehaviour 
{
	public iTweenEvent tween;
	public tk2dTextMesh levelNumber;
	public tk2dTextMesh bestTime;
	public tk2dSprite[] stars;
	
	public Vector3 smallScale;
	
	public GameObject startLevelBtn;
	public GameObject startBonusBtn;
	
	int levNum;
	float bestTm;
	int strs;
	
	public void PopUp(int _levelNumber, float _bestTime, int _stars)
	{
		startBonusBtn.SetActive(false);
		startLevelBtn.SetActive(true);
		
		levNum = _levelNumber;
		bestTm = _bestTime;
		strs = _stars;
		
		transform.parent.gameObject.SetActive(true);
		transform.localScale = smallScale;
		
		levelNumber.text = "LEVEL "+_levelNumber;
		
		// A best time at or above this limit is treated as unbeaten. Lower values show one decimal
		// place, so 12.34 shows "12.3s".
		if(_bestTime < 1.8E+5f)
			bestTime.text = "Best Time: "+string.Format("{0:N1}s",_bestTime);
		else
			bestTime.text = "Not Beaten Yet";
		
		for(int i = 0; i < stars.Length; i++)
		{
			stars[i].gameObject.SetActive(true);
			
			// _stars counts down across the sprites. For example, 2 stars over three sprites gives
			// star1, star1, star0.
			stars[i].SetSprite(_stars-- > 0 ? "star1" : "star0");
		}
		
		tween.Play();
	}
	
	public void PopUpBonus(int _levelNumber, int _bestScore, int _stars)
	{
		startBonusBtn.SetActive(true);
		startLevelBtn.SetActive(false);
		
		levNum = _levelNumber;
		// The int score is stored in the same float field that the normal popup uses for best
		// time.
		bestTm = _bestScore;
		strs = _stars;
		
		transform.parent.gameObject.SetActive(true);
		transform.localScale = smallScale;
		
        levelNumber.text = "Bonus " + _levelNumber;

        // A score of 0 or below shows "Not Beaten Yet".
        if (_bestScore > 0)
            bestTime.text = "Best Score: " + _bestScore;
		else
			bestTime.text = "Not Beaten Yet";
		
		for(int i = 0; i < stars.Length; i++)
		{
			stars[i].gameObject.SetActive(true);
			
			stars[i].SetSprite(_stars-- > 0 ? "star1" : "star0");
		}
		
		tween.Play();
	}
}
