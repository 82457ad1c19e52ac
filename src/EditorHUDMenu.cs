/*
 * Acts as the editor's tool panel, where each button handler passes one choice (style, road,
 * vehicle, obstacle, blocker, powerup, speed, direction, adding or removing a car) to the caller
 * object with SendMessage. DontRequireReceiver means a caller that has no matching handler ignores
 * the message without an error. OnTools is the only place that sets caller; it also shows the
 * materials panel and loads the selected lane's direction and speed from the caller's EditorLevel
 * into the controls, so it must run before any forwarding handler. OnEnable and OnHideTools hide
 * the panel again. The pages panels are switched so one is active at a time: the first one on
 * enable, then whichever OnNextPage and OnPreviousPage step to.
 */
using UnityEngine;

public class EditorHUDMenu : Menu
{
	/// <summary>
	/// Panel of editing tools, hidden on enable and by OnHideTools and shown by OnTools.
	/// </summary>
	public Transform
		materials;
	/// <summary>
	/// Lane speed control whose Value is the lane speed divided by 15, so a speed of 7.5 shows as
	/// 0.5 and a Value of 0.4 is sent back as 6.
	/// </summary>
	public tk2dUIScrollbar
		speedSlider;
	/// <summary>
	/// Only one of this pair is visible at a time, and it is the one that switches the lane to the
	/// other direction, so a Left lane shows only dirRightButton.
	/// </summary>
	public Transform
		dirLeftButton,
		dirRightButton;
	/// <summary>
	/// Turns red when a car removal is requested and white again when OnCarRemoved is received.
	/// </summary>
	public tk2dSprite
		removeCarSprite;

	/// <summary>
	/// Receiver of every forwarded message; OnTools is the only place that assigns it, and it is
	/// kept until the next OnTools call.
	/// </summary>
	private GameObject
		caller;

	/// <summary>
	/// Tool pages stepped through by OnNextPage and OnPreviousPage; pageIndex is the position of
	/// the active page.
	/// </summary>
	public GameObject[]
		pages;
	int
		pageIndex;

	/// <summary>
	/// Each time the menu is enabled it goes back to the first page and hides the tools panel until
	/// OnTools supplies a caller.
	/// </summary>
	protected override void OnEnable()
	{
		base.OnEnable();

		materials.gameObject.SetActive(false);

		pageIndex = 0;
		// With an empty array nothing is activated and pageIndex 0 points at no page; the bounds
		// checks in OnNextPage and OnPreviousPage then both fail, so they do nothing.
		for (int i = 0; i < pages.Length; i++)
		{
			if (i == 0)
			{
				pages[i].SetActive(true);
			}
			else
			{
				pages[i].SetActive(false);
			}
		}
	}

	public void OnBack()
	{
		Return();
	}

	/// <summary>
	/// Sends OnDoubleSize with no argument; like every forwarder here it dereferences caller, so
	/// OnTools must already have run.
	/// </summary>
	public void SetDoubleSize()
	{
		caller.SendMessage("OnDoubleSize", SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Style buttons send a zero-based index, so SetStyle1 sends 0.
	/// </summary>
	public void SetStyle1()
	{
		caller.SendMessage("OnStyleResult", 0, SendMessageOptions.DontRequireReceiver);
	}

	public void SetStyle2()
	{
		caller.SendMessage("OnStyleResult", 1, SendMessageOptions.DontRequireReceiver);
	}

	public void SetStyle3()
	{
		caller.SendMessage("OnStyleResult", 2, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Road buttons send a zero-based index, with SetRoadN sending N - 1; SetRoad1 to SetRoad24
	/// cover 0 to 23.
	/// </summary>
	public void SetRoad1()
	{
		caller.SendMessage("OnRoadResult", 0, SendMessageOptions.DontRequireReceiver);
	}

	public void SetRoad2()
	{
		caller.SendMessage("OnRoadResult", 1, SendMessageOptions.DontRequireReceiver);
	}

	public void SetRoad3()
	{
		caller.SendMessage("OnRoadResult", 2, SendMessageOptions.DontRequireReceiver);
	}

	public void SetRoad4()
	{
		caller.SendMessage("OnRoadResult", 3, SendMessageOptions.DontRequireReceiver);
	}

	public void SetRoad5()
	{
		caller.SendMessage("OnRoadResult", 4, SendMessageOptions.DontRequireReceiver);
	}

	public void SetRoad6()
	{
		caller.SendMessage("OnRoadResult", 5, SendMessageOptions.DontRequireReceiver);
	}

	public void SetRoad7()
	{
		caller.SendMessage("OnRoadResult", 6, SendMessageOptions.DontRequireReceiver);
	}

	public void SetRoad8()
	{
		caller.SendMessage("OnRoadResult", 7, SendMessageOptions.DontRequireReceiver);
	}

    public void SetRoad9()
    {
        caller.SendMessage("OnRoadResult", 8, SendMessageOptions.DontRequireReceiver);
    }
    
    /// <summary>
    /// Sends the integer 0, where the other vehicle buttons send a LevelData.Lane.Object member.
    /// </summary>
    public void SetVehicle0()
	{
		caller.SendMessage("OnVehicleResult", 0, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Button names need not match enum members: this one sends RedCar, and the Lion, Gorilla and
	/// Elephant buttons below send YellowCar, GreenCar and BlueCar. The receiver only sees the enum
	/// value.
	/// </summary>
	public void SetVehicleHog()
	{
		caller.SendMessage("OnVehicleResult", LevelData.Lane.Object.RedCar, SendMessageOptions.DontRequireReceiver);
	}

	public void SetVehicleLion()
	{
		caller.SendMessage("OnVehicleResult", LevelData.Lane.Object.YellowCar, SendMessageOptions.DontRequireReceiver);
	}

	public void SetVehicleGorilla()
	{
		caller.SendMessage("OnVehicleResult", LevelData.Lane.Object.GreenCar, SendMessageOptions.DontRequireReceiver);
	}

	public void SetVehicleElephant()
	{
		caller.SendMessage("OnVehicleResult", LevelData.Lane.Object.BlueCar, SendMessageOptions.DontRequireReceiver);
	}

	public void SetVehicleZebra()
	{
		caller.SendMessage("OnVehicleResult", LevelData.Lane.Object.Zebra, SendMessageOptions.DontRequireReceiver);
	}

	public void SetVehicleBull()
	{
		caller.SendMessage("OnVehicleResult", LevelData.Lane.Object.Bull, SendMessageOptions.DontRequireReceiver);
	}

	public void SetVehicleHippoS()
	{
		caller.SendMessage("OnVehicleResult", LevelData.Lane.Object.HippoS, SendMessageOptions.DontRequireReceiver);
	}

	public void SetVehicleHippoM()
	{
		caller.SendMessage("OnVehicleResult", LevelData.Lane.Object.HippoM, SendMessageOptions.DontRequireReceiver);
	}

	public void SetVehicleHippoL()
	{
		caller.SendMessage("OnVehicleResult", LevelData.Lane.Object.HippoL, SendMessageOptions.DontRequireReceiver);
	}

	public void SetVehicleHippoXL()
	{
		caller.SendMessage("OnVehicleResult", LevelData.Lane.Object.HippoXL, SendMessageOptions.DontRequireReceiver);
	}

	public void SetVehicleLogS()
	{
		caller.SendMessage("OnVehicleResult", LevelData.Lane.Object.LogS, SendMessageOptions.DontRequireReceiver);
	}
	public void SetVehicleLogM()
	{
		caller.SendMessage("OnVehicleResult", LevelData.Lane.Object.LogM, SendMessageOptions.DontRequireReceiver);
	}

	public void SetVehicleLogL()
	{
		caller.SendMessage("OnVehicleResult", LevelData.Lane.Object.LogL, SendMessageOptions.DontRequireReceiver);
	}

	public void SetVehicleLogXL()
	{
		caller.SendMessage("OnVehicleResult", LevelData.Lane.Object.LogXL, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Pickup and Jeep send Car1 and Car2.
	/// </summary>
	public void SetVehiclePickup()
	{
		caller.SendMessage("OnVehicleResult", LevelData.Lane.Object.Car1, SendMessageOptions.DontRequireReceiver);
	}

	public void SetVehicleJeep()
	{
		caller.SendMessage("OnVehicleResult", LevelData.Lane.Object.Car2, SendMessageOptions.DontRequireReceiver);
	}

	public void SetVehicleBike()
	{
		caller.SendMessage("OnVehicleResult", LevelData.Lane.Object.Motorbike, SendMessageOptions.DontRequireReceiver);
	}

	public void SetVehicleTrain()
	{
		caller.SendMessage("OnVehicleResult", LevelData.Lane.Object.Train, SendMessageOptions.DontRequireReceiver);
	}

	public void SetVehicleTrain2()
	{
		caller.SendMessage("OnVehicleResult", LevelData.Lane.Object.Train2, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// TrainOld sends Train3.
	/// </summary>
	public void SetVehicleTrainOld()
	{
		caller.SendMessage("OnVehicleResult", LevelData.Lane.Object.Train3, SendMessageOptions.DontRequireReceiver);
	}

	public void SetVehicleTruck()
	{
		caller.SendMessage("OnVehicleResult", LevelData.Lane.Object.Truck, SendMessageOptions.DontRequireReceiver);
	}
	public void SetVehicleFerrari()
	{
		caller.SendMessage("OnVehicleResult", LevelData.Lane.Object.Ferrari, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Obstacle buttons send a LevelData.Obstacle.Type in an OnAddObstacle message;
	/// AddObstacleShopNPC and AddObstacleLillypad further down send the same message.
	/// </summary>
	public void AddObstacleBridge1()
	{
		caller.SendMessage("OnAddObstacle", LevelData.Obstacle.Type.Bridge, SendMessageOptions.DontRequireReceiver);
	}

	public void AddObstacleBridge2()
	{
		caller.SendMessage("OnAddObstacle", LevelData.Obstacle.Type.Bridge2, SendMessageOptions.DontRequireReceiver);
	}

	public void AddObstacleCactus()
	{
		caller.SendMessage("OnAddObstacle", LevelData.Obstacle.Type.Cactus, SendMessageOptions.DontRequireReceiver);
	}

	public void AddObstacleManhole()
	{
		caller.SendMessage("OnAddObstacle", LevelData.Obstacle.Type.Manhole, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Powerup buttons send a PowerupType in an OnAddPowerupItem message: 1 to 4 map to BabyMagnet,
	/// SuperJump, SlowTraffic and SpeedBoost, and 5 and 6 further down map to MegaCarrot and
	/// SuperCarrot.
	/// </summary>
	public void AddPowerup1()
	{
		caller.SendMessage("OnAddPowerupItem", PowerupType.BabyMagnet, SendMessageOptions.DontRequireReceiver);
	}

	public void AddPowerup2()
	{
		caller.SendMessage("OnAddPowerupItem", PowerupType.SuperJump, SendMessageOptions.DontRequireReceiver);
	}

	public void AddPowerup3()
	{
		caller.SendMessage("OnAddPowerupItem", PowerupType.SlowTraffic, SendMessageOptions.DontRequireReceiver);
	}

	public void AddPowerup4()
	{
		caller.SendMessage("OnAddPowerupItem", PowerupType.SpeedBoost, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Sends OnAddCollectItem with no argument, so no item kind is chosen in this menu.
	/// </summary>
	public void AddCollectItem()
	{
		caller.SendMessage("OnAddCollectItem", SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Multiplies the slider Value by 15, the inverse of the division in OnTools, so a speed that
	/// is loaded and sent straight back is unchanged.
	/// </summary>
	public void OnSpeed()
	{
		caller.SendMessage("OnSpeedResult", speedSlider.Value * 15, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Swaps the visible button before sending, so after Left is chosen only the button that
	/// selects Right is shown; OnDirRight does the mirror image.
	/// </summary>
	public void OnDirLeft()
	{
		dirLeftButton.gameObject.SetActive(false);
		dirRightButton.gameObject.SetActive(true);
		caller.SendMessage("OnDirResult", LevelData.Lane.Direction.Left, SendMessageOptions.DontRequireReceiver);
	}

	public void OnDirRight()
	{
		dirLeftButton.gameObject.SetActive(true);
		dirRightButton.gameObject.SetActive(false);
		caller.SendMessage("OnDirResult", LevelData.Lane.Direction.Right, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Receives the editor level's object, stores it as the target of all later messages and opens
	/// the tools panel.
	/// </summary>
	void OnTools(GameObject go)
	{
		caller = go;
		materials.gameObject.SetActive(true);

		// The object must carry an EditorLevel whose selectedLane indexes into Data.lanes; the
		// controls are loaded from that lane so they show its current values instead of the
		// previous lane's.
		EditorLevel editorLevel = go.GetComponent<EditorLevel>();
		bool isLeftDir = editorLevel.Data.lanes[editorLevel.selectedLane].direction == LevelData.Lane.Direction.Left;
		// Same rule as OnDirLeft and OnDirRight: a Left lane hides the Left button and shows the
		// Right one.
		dirLeftButton.gameObject.SetActive(!isLeftDir);
		dirRightButton.gameObject.SetActive(isLeftDir);
		// A lane speed of 15 fills the slider, and 7.5 sets it to half.
		speedSlider.Value = editorLevel.Data.lanes[editorLevel.selectedLane].speed / 15.0f;
	}

	/// <summary>
	/// Asks the caller to add a car; nothing in this menu changes, unlike removal.
	/// </summary>
	public void OnAddCar()
	{
		caller.SendMessage("OnAddCar", SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Shows removal as pending in red before sending, and the sprite stays red until OnCarRemoved
	/// is called.
	/// </summary>
	public void OnRemoveCar()
	{
		removeCarSprite.color = Color.red;
		caller.SendMessage("OnRemoveCar", SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Clears the pending-removal colour that OnRemoveCar set.
	/// </summary>
	public void OnCarRemoved()
	{
		removeCarSprite.color = Color.white;
	}

	/// <summary>
	/// Hides the tools panel but keeps caller, so later forwarding still goes to the last object
	/// passed to OnTools.
	/// </summary>
	void OnHideTools()
	{
		materials.gameObject.SetActive(false);
	}

	public void AddObstacleShopNPC()
	{
		caller.SendMessage("OnAddObstacle", LevelData.Obstacle.Type.ShopNPC, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Only logs the text of the dropdown's selected entry and forwards nothing to caller.
	/// </summary>
	void OnSetDifficulty(tk2dUIDropDownMenu menu)
	{
 		Debug.Log(menu.selectedTextMesh.text);
	}

    /// <summary>
    /// Continues the zero-based style numbering: SetStyle4 to SetStyle8 send 3 to 7.
    /// </summary>
    public void SetStyle4()
    {
        caller.SendMessage("OnStyleResult", 3, SendMessageOptions.DontRequireReceiver);
    }

    public void SetStyle5()
    {
        caller.SendMessage("OnStyleResult", 4, SendMessageOptions.DontRequireReceiver);
    }

    public void SetStyle6()
    {
        caller.SendMessage("OnStyleResult", 5, SendMessageOptions.DontRequireReceiver);
    }

    public void SetStyle7()
    {
        caller.SendMessage("OnStyleResult", 6, SendMessageOptions.DontRequireReceiver);
    }

    public void SetStyle8()
    {
        caller.SendMessage("OnStyleResult", 7, SendMessageOptions.DontRequireReceiver);
    }
    
    /// <summary>
    /// SetRoad10 to SetRoad24 send 9 to 23.
    /// </summary>
    public void SetRoad10()
    {
        caller.SendMessage("OnRoadResult", 9, SendMessageOptions.DontRequireReceiver);
    }

    public void SetRoad11()
    {
        caller.SendMessage("OnRoadResult", 10, SendMessageOptions.DontRequireReceiver);
    }

    public void SetRoad12()
    {
        caller.SendMessage("OnRoadResult", 11, SendMessageOptions.DontRequireReceiver);
    }

    public void SetRoad13()
    {
        caller.SendMessage("OnRoadResult", 12, SendMessageOptions.DontRequireReceiver);
    }

    public void SetRoad14()
    {
        caller.SendMessage("OnRoadResult", 13, SendMessageOptions.DontRequireReceiver);
    }

    public void SetRoad15()
    {
        caller.SendMessage("OnRoadResult", 14, SendMessageOptions.DontRequireReceiver);
    }

    public void SetRoad16()
    {
        caller.SendMessage("OnRoadResult", 15, SendMessageOptions.DontRequireReceiver);
    }

    public void SetRoad17()
    {
        caller.SendMessage("OnRoadResult", 16, SendMessageOptions.DontRequireReceiver);
    }

    public void SetRoad18()
    {
        caller.SendMessage("OnRoadResult", 17, SendMessageOptions.DontRequireReceiver);
    }

    public void SetRoad19()
    {
        caller.SendMessage("OnRoadResult", 18, SendMessageOptions.DontRequireReceiver);
    }

    public void SetRoad20()
    {
        caller.SendMessage("OnRoadResult", 19, SendMessageOptions.DontRequireReceiver);
    }

    public void SetRoad21()
    {
        caller.SendMessage("OnRoadResult", 20, SendMessageOptions.DontRequireReceiver);
    }

    public void SetRoad22()
    {
        caller.SendMessage("OnRoadResult", 21, SendMessageOptions.DontRequireReceiver);
    }

    public void SetRoad23()
    {
        caller.SendMessage("OnRoadResult", 22, SendMessageOptions.DontRequireReceiver);
    }

    public void SetRoad24()
    {
        caller.SendMessage("OnRoadResult", 23, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// In this group of vehicle buttons each method name matches its LevelData.Lane.Object member.
    /// </summary>
    public void SetVehicleBuffalo()
    {
        caller.SendMessage("OnVehicleResult", LevelData.Lane.Object.Buffalo, SendMessageOptions.DontRequireReceiver);
    }

    public void SetVehicleCoyote()
    {
        caller.SendMessage("OnVehicleResult", LevelData.Lane.Object.Coyote, SendMessageOptions.DontRequireReceiver);
    }

    public void SetVehicleHorse()
    {
        caller.SendMessage("OnVehicleResult", LevelData.Lane.Object.Horse, SendMessageOptions.DontRequireReceiver);
    }

    public void SetVehicleHorseb()
    {
        caller.SendMessage("OnVehicleResult", LevelData.Lane.Object.Horseb, SendMessageOptions.DontRequireReceiver);
    }

    public void SetVehicleJaguar()
    {
        caller.SendMessage("OnVehicleResult", LevelData.Lane.Object.Jaguar, SendMessageOptions.DontRequireReceiver);
    }

    public void SetVehicleLlama()
    {
        caller.SendMessage("OnVehicleResult", LevelData.Lane.Object.Llama, SendMessageOptions.DontRequireReceiver);
    }

    public void SetVehicleOstrich()
    {
        caller.SendMessage("OnVehicleResult", LevelData.Lane.Object.Ostrich, SendMessageOptions.DontRequireReceiver);
    }

    public void SetVehiclePanther()
    {
        caller.SendMessage("OnVehicleResult", LevelData.Lane.Object.Panther, SendMessageOptions.DontRequireReceiver);
    }

    public void SetVehicleRam()
    {
        caller.SendMessage("OnVehicleResult", LevelData.Lane.Object.Ram, SendMessageOptions.DontRequireReceiver);
    }

    public void SetVehicleVulture()
    {
        caller.SendMessage("OnVehicleResult", LevelData.Lane.Object.Vulture, SendMessageOptions.DontRequireReceiver);
    }

    public void SetVehiclePinkCar()
    {
        caller.SendMessage("OnVehicleResult", LevelData.Lane.Object.PinkCar, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Blocker buttons send a LevelData.Blocker.Type in an OnAddBlocker message, which is separate
    /// from OnAddObstacle; each method name equals its enum member's name.
    /// </summary>
    public void BlockerCountryBush()
    {
        caller.SendMessage("OnAddBlocker", LevelData.Blocker.Type.BlockerCountryBush, SendMessageOptions.DontRequireReceiver);
    }

    public void BlockerCountryFence()
    {
        caller.SendMessage("OnAddBlocker", LevelData.Blocker.Type.BlockerCountryFence, SendMessageOptions.DontRequireReceiver);
    }

    public void BlockerCountryPumkin()
    {
        caller.SendMessage("OnAddBlocker", LevelData.Blocker.Type.BlockerCountryPumkin, SendMessageOptions.DontRequireReceiver);
    }

    public void BlockerCountryRock1()
    {
        caller.SendMessage("OnAddBlocker", LevelData.Blocker.Type.BlockerCountryRock1, SendMessageOptions.DontRequireReceiver);
    }

    public void BlockerCountryRock2()
    {
        caller.SendMessage("OnAddBlocker", LevelData.Blocker.Type.BlockerCountryRock2, SendMessageOptions.DontRequireReceiver);
    }

    public void BlockerCountryScarecrow()
    {
        caller.SendMessage("OnAddBlocker", LevelData.Blocker.Type.BlockerCountryScarecrow, SendMessageOptions.DontRequireReceiver);
    }

    public void BlockerCountryTreeStump()
    {
        caller.SendMessage("OnAddBlocker", LevelData.Blocker.Type.BlockerCountryTreeStump, SendMessageOptions.DontRequireReceiver);
    }

    public void BlockerMountainsBush()
    {
        caller.SendMessage("OnAddBlocker", LevelData.Blocker.Type.BlockerMountainsBush, SendMessageOptions.DontRequireReceiver);
    }

    public void BlockerMountainsHole()
    {
        caller.SendMessage("OnAddBlocker", LevelData.Blocker.Type.BlockerMountainsHole, SendMessageOptions.DontRequireReceiver);
    }

    public void BlockerMountainsRock1()
    {
        caller.SendMessage("OnAddBlocker", LevelData.Blocker.Type.BlockerMountainsRock1, SendMessageOptions.DontRequireReceiver);
    }

    public void BlockerMountainsRock2()
    {
        caller.SendMessage("OnAddBlocker", LevelData.Blocker.Type.BlockerMountainsRock2, SendMessageOptions.DontRequireReceiver);
    }

    public void BlockerTownBin()
    {
        caller.SendMessage("OnAddBlocker", LevelData.Blocker.Type.BlockerTownBin, SendMessageOptions.DontRequireReceiver);
    }

    public void BlockerTownCone()
    {
        caller.SendMessage("OnAddBlocker", LevelData.Blocker.Type.BlockerTownCone, SendMessageOptions.DontRequireReceiver);
    }

    public void BlockerJungleFlytrap()
    {
        caller.SendMessage("OnAddBlocker", LevelData.Blocker.Type.BlockerJungleFlytrap, SendMessageOptions.DontRequireReceiver);
    }

    public void BlockerJungleHead()
    {
        caller.SendMessage("OnAddBlocker", LevelData.Blocker.Type.BlockerJungleHead, SendMessageOptions.DontRequireReceiver);
    }

    public void BlockerJungleTree()
    {
        caller.SendMessage("OnAddBlocker", LevelData.Blocker.Type.BlockerJungleTree, SendMessageOptions.DontRequireReceiver);
    }

    public void AddPowerup5()
    {
        caller.SendMessage("OnAddPowerupItem", PowerupType.MegaCarrot, SendMessageOptions.DontRequireReceiver);
    }

    public void AddPowerup6()
    {
        caller.SendMessage("OnAddPowerupItem", PowerupType.SuperCarrot, SendMessageOptions.DontRequireReceiver);
    }

    public void AddObstacleLillypad()
    {
        caller.SendMessage("OnAddObstacle", LevelData.Obstacle.Type.Lillypad, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Moves forward one page, turning the current page off before turning the next one on so only
    /// one page is visible; on the last page it does nothing and does not wrap, so with 3 pages
    /// index 2 stays at 2.
    /// </summary>
    void OnNextPage()
    {
        if (pageIndex < pages.Length - 1)
        {
            pages[pageIndex].SetActive(false);
            pageIndex++;
            pages[pageIndex].SetActive(true);
        }
    }

    /// <summary>
    /// Moves back one page; at index 0 it does nothing.
    /// </summary>
    void OnPreviousPage()
    {
        if (pageIndex > 0)
        {
            pages[pageIndex].SetActive(false);
            pageIndex--;
            pages[pageIndex].SetActive(true);
        }
    }
}
