/*
 * Level map screen: it shows the player's progress on map level buttons, moves a bunny marker to
 * the chosen level, and routes to the shop, bonus tutorial or bonus level menus. OnEnable fills in
 * stars and unlock states from GameCtrl, selects the furthest unlocked button and moves the GUI
 * camera vertically to the bunny. Update pans the camera by mouse or single touch, with a gliding
 * scroll after release, and zooms with a two-finger pinch. Every path clamps the camera into a
 * rectangle that widens with zoom. Each way out of the map restores the camera position saved in
 * OnEnable and resets zoom.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapMenu : Menu
{
    public static MapMenu Instance;
	public BunnyMap			bunny;
	public Transform		levels;
	public Transform		bonusLevelsParent;
	public Transform		waypoints;
	public Transform[]		points;
	public MapLevelButton[]	levelBtns;
	public BonusLevelVariables[]	bonusLevels;
	public float			MovingMapSpeed;
	public float			zoom;
	public float			zoomSpeed;
	public bool				showWaypoints;
	public tk2dCamera       guiCamera;
	public PopUPLevelInfo	popup;
	public GameObject		backBtn;
	public float			zoomDelay;
	
	public float			KineticScrollingSpeed;	// world unit / s
	public float			maxKineticScrollingValue;		// world unit
	
	/// <summary>
	/// Map index of the last selected button, set by both selection methods.
	/// </summary>
	internal int			currentLevel;
	
	/// <summary>
	/// Camera position captured in OnEnable and restored by each exit path.
	/// </summary>
	private Vector3			cameraFixedPos;
	private Vector3			startPos;
	private float			swipeDistance;
	private float			lastSpaceBetweenFingers;
	private float			zoomDelayCounter;
	/// <summary>
	/// Next active state for the popup's parent; each tap on the map flips it.
	/// </summary>
	private bool			popUPToggle;
	/// <summary>
	/// Stays true after the first redirect, so the bonus code menu is forced at most once for this
	/// object.
	/// </summary>
	private	bool			bonusCodePageForced;
	
	// Kinetic Scrolling
	private Vector3			mapScrollingDirection;
	private float			kineticScrollingValue;
	
	protected override void OnEnable()
	{
		base.OnEnable();
		
		// Force the player to enter the bonus code
		if (!bonusCodePageForced && !GameCtrl.Instance.IsLoggedIn)
		{
			bonusCodePageForced = true;
			Call(menuManager.bonusCode);
			return;
		}
		
        Instance = this;
        cameraFixedPos = guiCamera.transform.position;
		List<LevelData> levelsList = GameCtrl.Instance.levels.list;
		// Level 0 is marked unlocked on every full entry.
		levelsList[0].isUnlocked = true;

		int lastIndex = -1;
		// i walks the level list and j the buttons. Buttons with levelNumber above 0 are regular
		// levels; the rest are bonus levels, which do not use up a list entry because i is stepped
		// back. With buttons [1, 2, -1, 3], the bonus button reads level index 2, and the button
		// for level 3 reads index 2 again.
		for (int i=0, j=0; i<levelsList.Count && j<levelBtns.Length; i++, j++)
		{
			if (levelBtns[j].levelNumber > 0)
			{
				if (GameCtrl.Instance.unlockAllLevels)
					levelBtns[j].Unlocked = true;
				else
					levelBtns[j].Unlocked = levelsList[i].isUnlocked;
                // A best time above 180000 shows 0 stars; otherwise under bestTime gives 3, under
                // stdTime gives 2, and anything else gives 1.
                if (levelsList[i].bestUserTime > 180000f)
                {
                    levelBtns[j].NumStars = 0;
                }
                else if (levelsList[i].bestUserTime < levelsList[i].bestTime)
                {
                    levelBtns[j].NumStars = 3;
                }
                else if (levelsList[i].bestUserTime < levelsList[i].stdTime)
                {
                    levelBtns[j].NumStars = 2;
                }
                else
                {
                    levelBtns[j].NumStars = 1;
                }
				
				// lastIndex counts unlocked buttons minus one. It points at the furthest unlocked
				// button only when the unlocked buttons form an unbroken run from the start.
				if (levelBtns[j].Unlocked)
					lastIndex = lastIndex + 1;
			}
			else
			{
				if (GameCtrl.Instance.unlockAllLevels)
					levelBtns[j].Unlocked = true;
				else
					levelBtns[j].Unlocked = levelsList[i].isUnlocked;
				i = i - 1;
				// levelNumber -1 maps to bonus index 0, and -2 maps to 1.
				int bonusIndex = levelBtns[j].levelNumber * -1;
				--bonusIndex;
				// Stars stay unchanged when no score is stored for this bonus. Otherwise a score
				// of 0 gives 0 stars, under twoStarScore gives 1, under threeStarScore gives 2,
				// and anything else gives 3.
				if (GameCtrl.Instance.bonusLevelScores.Count > bonusIndex)
				{
					int TwoStarScore = bonusLevels[bonusIndex].twoStarScore;
					int ThreeStarScore = bonusLevels[bonusIndex].threeStarScore;
					int userScore = GameCtrl.Instance.bonusLevelScores[bonusIndex];
					if (userScore == 0)
					{
						levelBtns[j].NumStars = 0;
					}
					else if (userScore < TwoStarScore)
					{
						levelBtns[j].NumStars = 1;
					}
					else if (userScore < ThreeStarScore)
					{
						levelBtns[j].NumStars = 2;
					}
					else
					{
						levelBtns[j].NumStars = 3;
					}
				}
				if (levelBtns[j].Unlocked)
					lastIndex = lastIndex + 1;
			}
		}

        backBtn.SetActive(true);
        this.bunny.Init();
		levelBtns[lastIndex].SelectButton();
		Vector3 cameraPos = guiCamera.transform.position;
		cameraPos.y = this.bunny.pivot.transform.position.y;
		// At zoom 0 the camera y is kept within 0..5490; at full zoom the range widens by 196 on
		// each side.
		cameraPos.y = Mathf.Clamp(cameraPos.y, -196f*zoom, 5490f+196f*zoom);
		guiCamera.transform.position = cameraPos;
	}

	public void LevelSelected(int index, int levelNumber, int stars, bool moveBunny)
	{
		// Both branches move the bunny; without moveBunny it is also told that the level is
		// starting.
		if (moveBunny)
		{
			bunny.MoveToLevel(index);
		}
		else
		{
			bunny.MoveToLevel(index);
			bunny.LevelStarting();
		}
		
		currentLevel = index;
        // Button numbers are 1-based, while selectedLevel is 0-based.
        GameCtrl.Instance.selectedLevel = levelNumber-1;
        LevelData level = GameCtrl.Instance.levels.list[GameCtrl.Instance.selectedLevel];
        this.popup.PopUp(levelNumber, level.bestUserTime, stars);
	}
	
	public void BonusLevelSelected(int index, int levelNumber, int stars, bool moveBunny)
	{
		if (moveBunny)
		{
			bunny.MoveToLevel(index);
		}
		else
		{
			bunny.MoveToLevel(index);
			bunny.LevelStarting();
		}
		currentLevel = index;
		// Bonus buttons carry negative numbers: -2 becomes 2, with levelIndex 1.
		levelNumber *= -1;
		int levelIndex = levelNumber-1;
        GameCtrl.Instance.selectedBonusLevel = levelIndex;
		BonusLevelVariables.Instance = bonusLevels[levelIndex];
		// Evaluates to 6 × levelNumber, so bonus 2 selects 12.
		GameCtrl.Instance.selectedLevel = levelNumber * 7-levelNumber;
		Debug.Log("Next level is "+GameCtrl.Instance.selectedLevel);
		int userScore = 0;
		// A bonus level without a stored score shows 0 in the popup.
		if (GameCtrl.Instance.bonusLevelScores.Count > levelIndex)
		{
			userScore = GameCtrl.Instance.bonusLevelScores[levelIndex];
		}
        this.popup.PopUpBonus(levelNumber, userScore, stars);
	}
	
	public void StartLevel()
	{
		this.bunny.LevelStarting();
		
		// Disable popup info
		popup.transform.parent.gameObject.SetActive(false);
		backBtn.SetActive(false);
		popup.transform.parent.localScale = Vector3.one;
		backBtn.transform.localScale = Vector3.one;
		// Same reset as in StartBonusLevel and OnButtonBack: hide the popup, undo the zoom scaling
		// and put the camera back where OnEnable found it.
		guiCamera.transform.position = cameraFixedPos;
		zoom = 0;
		guiCamera.ZoomFactor = 1;

        Call(menuManager.shop);
	}
	public void StartBonusLevel()
	{
		this.bunny.LevelStarting();
		
		// Disable popup info
		popup.transform.parent.gameObject.SetActive(false);
		backBtn.SetActive(false);
		popup.transform.parent.localScale = Vector3.one;
		backBtn.transform.localScale = Vector3.one;
		guiCamera.transform.position = cameraFixedPos;
		zoom = 0;
		guiCamera.ZoomFactor = 1;
		
		// The first bonus level opens the bonus tutorial instead of the bonus level menu.
		if (GameCtrl.Instance.selectedBonusLevel == 0)
		{
			Call(menuManager.bonusTutorial);
		}
		else
		{
			Call(menuManager.bonusLevel);
		}
	}
	
	public void OnButtonBack()
	{
		this.bunny.LevelStarting();
		
		// Disable popup info
		popup.transform.parent.gameObject.SetActive(false);
		backBtn.SetActive(false);
		popup.transform.parent.localScale = Vector3.one;
		backBtn.transform.localScale = Vector3.one;
		guiCamera.transform.position = cameraFixedPos;
		zoom = 0;
		guiCamera.ZoomFactor = 1;
		
		Return();
	}
	
	private void OnMouseUpAsButton()
	{
		// Counts as a tap only with fewer than two touches and a pointer that moved under 3 pixels
		// since the press; each tap flips the popup.
		if (Input.touchCount < 2 && Vector3.Distance(Input.mousePosition, startPos) < 3)
		{
			popup.transform.parent.gameObject.SetActive(popUPToggle);
			popUPToggle = !popUPToggle;
		}
	}
	
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
			OnButtonBack();	
		
		if (Input.touchCount < 2)
		{
			if (Input.GetMouseButtonDown(0))
			{
				startPos = Input.mousePosition;
				swipeDistance = 0;
				kineticScrollingValue = 0;
			}
			if (Input.GetMouseButton(0))
			{
				// Offset from the current pointer back to the press point, in viewport units, so
				// the camera moves against the drag.
				Vector3 dir=guiCamera.GetComponent<Camera>().ScreenToViewportPoint(startPos - Input.mousePosition);
				Vector3 movment = new Vector3(dir.x * MovingMapSpeed*Time.deltaTime, dir.y * MovingMapSpeed*Time.deltaTime, 0);
				float movementMagnitude = movment.magnitude;
				// The camera moves only on frames where this offset is larger than any seen
				// earlier in the drag; swipeDistance holds that maximum. On the other frames the
				// glide strength decays at ten times KineticScrollingSpeed.
				if (swipeDistance < movementMagnitude)
				{
					mapScrollingDirection = movment.normalized;
					// Adds this frame's movement to the glide strength, capped at
					// maxKineticScrollingValue.
					kineticScrollingValue = (kineticScrollingValue + movementMagnitude <= maxKineticScrollingValue) ? (kineticScrollingValue + movementMagnitude) : maxKineticScrollingValue;
					swipeDistance = movementMagnitude;
					Vector3 cameraPos = guiCamera.transform.position + movment;
					// x is pinned to 0 at zoom 0 and may range over ±256 at full zoom.
					cameraPos.x = Mathf.Clamp(cameraPos.x, -256*zoom, 256*zoom);
					cameraPos.y = Mathf.Clamp(cameraPos.y, -196*zoom, 5490+196*zoom);
					guiCamera.transform.position = cameraPos;
				}
				else
				{
					kineticScrollingValue = Mathf.Clamp(kineticScrollingValue - KineticScrollingSpeed * Time.deltaTime*10f, 0f, float.MaxValue);
				}
			}
			
			// Check if the map is still scrolling
			if (kineticScrollingValue > 0 && !Input.GetMouseButton(0))
			{
				// After release the glide strength drops by five times KineticScrollingSpeed per
				// second, while the camera keeps moving along the last drag direction.
				kineticScrollingValue -= KineticScrollingSpeed * Time.deltaTime * 5f;
				Vector3 cameraPos = guiCamera.transform.position + mapScrollingDirection * kineticScrollingValue * Time.deltaTime * 8f;
				cameraPos.x = Mathf.Clamp(cameraPos.x, -256*zoom, 256*zoom);
				cameraPos.y = Mathf.Clamp(cameraPos.y, -196*zoom, 5490+196*zoom);
				guiCamera.transform.position = cameraPos;
			}
		}
		else if (Input.touchCount == 2)
		{
			float currentDistance = (Input.touches[0].position - Input.touches[1].position).magnitude;
			// A changing finger distance must last longer than zoomDelay before zoom reacts; a
			// frame with no change resets the counter.
			if (currentDistance != lastSpaceBetweenFingers)
			{
				zoomDelayCounter += Time.deltaTime;
				
				if (zoomDelayCounter > zoomDelay)
				{
					if (currentDistance > lastSpaceBetweenFingers)
					{
						zoom += zoomSpeed * Time.deltaTime;
						zoom = Mathf.Clamp01(zoom);
		
		                // ZoomFactor goes from 1 at zoom 0 to 2 at zoom 1. The popup and back
		                // button scale of 1 − zoom/2 falls to 0.5 at the same time, so they keep
		                // their on-screen size.
		                guiCamera.ZoomFactor = 2 / (2 - zoom);
						Vector3 cameraPos = guiCamera.transform.position;
						cameraPos.x = Mathf.Clamp(cameraPos.x, -256*zoom, 256*zoom);
						cameraPos.y = Mathf.Clamp(cameraPos.y, -196*zoom, 5490+196*zoom);
						popup.transform.parent.localScale = Vector3.one * (1-zoom/2);
						backBtn.transform.localScale = Vector3.one * (1-zoom/2);
						guiCamera.transform.position = cameraPos;
					}
					else
					{
						zoom -= zoomSpeed * Time.deltaTime;
						zoom = Mathf.Clamp01(zoom);
						
		                guiCamera.ZoomFactor = 2 / (2 - zoom);
						Vector3 cameraPos = guiCamera.transform.position;
						cameraPos.x = Mathf.Clamp(cameraPos.x, -256*zoom, 256*zoom);
						cameraPos.y = Mathf.Clamp(cameraPos.y, -196*zoom, 5490+196*zoom);
						popup.transform.parent.localScale = Vector3.one * (1-zoom/2);
						backBtn.transform.localScale = Vector3.one * (1-zoom/2);
						guiCamera.transform.position = cameraPos;
					}
				}
			}
			else
			{
				zoomDelayCounter = 0;
			}
			// Stored on every two-finger frame for comparison on the next one.
			lastSpaceBetweenFingers = currentDistance;
		}
	
	}
	
    void OnDrawGizmos()
    {
        if (showWaypoints)
        {
            // Draws a gizmo sphere of radius 10 at each waypoint child while showWaypoints is set.
            for (int i = 0; i < this.waypoints.childCount; i++)
            {
                Gizmos.DrawSphere(this.waypoints.GetChild(i).position, 10f);
            }
        }
    }
}
