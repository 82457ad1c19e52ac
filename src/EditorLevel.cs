/*
 * Builds an editable copy of a level from its LevelData and turns mouse clicks, drags and menu
 * replies into edits of that data. Create lays out a start block, one block per lane with its
 * vehicles, collectibles, powerups, obstacles and blockers, and a finish block. AddBlock gives
 * each lane add, remove and tools buttons. Each editing handler changes data and then calls
 * ReCreate. SelectItem picks an item on press, Update drags it along its lane or scrolls the
 * camera, and UpdateDB writes the dragged x back into data on release.
 */
using UnityEngine;
using System.Collections.Generic;

public class EditorLevel : Level
{
	/// <summary>
	/// Button prefabs that AddBlock instantiates as children of each lane block. They send OnAdd,
	/// OnRemove or OnTools to that block.
	/// </summary>
	public Transform addButtonPrefab;
	public Transform removeButtonPrefab;
	public Transform materialButtonPrefab;
	
	[HideInInspector]
	public int selectedLane;
	
	/// <summary>
	/// Screen position of the mouse. It is updated only while the left button is held, so a dragged
	/// item stops following the mouse once the button is released.
	/// </summary>
	Vector3 lastMousePos;
	Vector3 lastTouchPos;
	/// <summary>
	/// Scroll velocity in screen units. Drags subtract from it, and Update moves the camera by it
	/// and decays it every frame.
	/// </summary>
	Vector3 speed = Vector3.zero;
	
	float mouseMove;
	float touchMove;
	/// <summary>
	/// Finger id of the tracked touch. A negative value means no finger is tracked, and InputTouch
	/// then adopts the first touch in the Began phase.
	/// </summary>
	int touchId;
	
	bool mousePressed;
	bool screenTouched;
	
	Vehicle vehicle;
	
	enum SelectedItemType {
		None,
		Car,
		Collectible,
		Powerup,
		Obstacle,
		Blocker
	}
	
	/// <summary>
	/// Bit masks for Physics.Raycast, built as 1 shifted by the layer index in Start.
	/// </summary>
	int layerCollect;
	int layerPowerup;
	int layerVehicle;
	int layerObstacle;
	int layerLane;
	int layerBlocker;
	
	/// <summary>
	/// Transform hit by the last press. A hit on a lane also lands here, but its type stays None,
	/// so it is never dragged.
	/// </summary>
	Transform selectedItem;
	SelectedItemType selectedItemType;
	Vector3 selectedOffset;
	/// <summary>
	/// Set by OnRemoveCar. The next press that hits any item removes it, whatever its type. A press
	/// on a lane or on empty space leaves the flag set.
	/// </summary>
	bool removeSelectedItem;
	
	void Start ()
	{
		removeSelectedItem = false;
		// NameToLayer returns a layer index, and shifting turns it into the one-bit mask that
		// Raycast expects.
		layerCollect = 1 << LayerMask.NameToLayer ("Collectible");
		layerPowerup = 1 << LayerMask.NameToLayer ("Powerup");
		layerVehicle = 1 << LayerMask.NameToLayer ("Vehicle");
		layerObstacle = 1 << LayerMask.NameToLayer ("Obstacle");
		layerLane = 1 << LayerMask.NameToLayer ("Lane");
		layerBlocker = 1 << LayerMask.NameToLayer ("Blocker");
	}
	
	/// <summary>
	/// Rebuilds the whole scene from ldata. Lane ids equal their list index i, and item ids equal
	/// their index j in each lane's list. The removal code and UpdateDB rely on this, so any change
	/// to a list must be followed by a rebuild.
	/// </summary>
	public override void Create (LevelData ldata)
	{
		// Clear runs before length is reset, so a rebuild does not stack new blocks on the old
		// ones.
		Clear ();
		
		data = ldata;
		length = 0;
		numCollect = 0;
		
		List<Transform> vehList = new List<Transform> ();
		
		// The start block gets id -1 and an add button but no remove or tools buttons. Pressing
		// add there inserts at index -1 + 1 = 0, the front of the list.
		gc.Add (AddBlock (startPrefabs [(int)data.style], -1, false, true, false).gameObject);
		
		GameObject last = null;
		if (data.lanes != null) {
			for (int i = 0; i < data.lanes.Count; i++) {
				LevelData.Lane l = data.lanes [i];
				Transform lPrefab = null;
				// Lane types with no case here leave lPrefab null.
				switch (l.type) {
				case LevelData.Lane.Type.Street:
					lPrefab = roadPrefab;
					break;
				case LevelData.Lane.Type.Street2:
					lPrefab = road2Prefab;
					break;
				case LevelData.Lane.Type.Rails:
					lPrefab = railsPrefab;
					break;
				case LevelData.Lane.Type.Water:
					lPrefab = waterPrefab;
					break;
				case LevelData.Lane.Type.Lawn:
					lPrefab = lawnPrefab;
					break;
				case LevelData.Lane.Type.SAFE:
					lPrefab = safePrefab;
					break;
				case LevelData.Lane.Type.SafeCity1:
					lPrefab = safeCity1Prefab;
					break;
				case LevelData.Lane.Type.SafeCity2:
					lPrefab = safeCity2Prefab;
					break;
				case LevelData.Lane.Type.SafeDesert:
					lPrefab = safeDesertPrefab;
					break;
				case LevelData.Lane.Type.RoadCountry:
					lPrefab = RoadCountry;
					break;
				case LevelData.Lane.Type.SafeCountry:
					lPrefab = SafeCountry;
					break;
				case LevelData.Lane.Type.RoadJungle:
					lPrefab = RoadJungle;
					break;
				case LevelData.Lane.Type.RoadJungleGrass:
					lPrefab = RoadJungleGrass;
					break;
				case LevelData.Lane.Type.RoadJungleStone:
					lPrefab = RoadJungleStone;
					break;
				case LevelData.Lane.Type.RoadMountain1:
					lPrefab = RoadMountain1;
					break;
				case LevelData.Lane.Type.RoadMountain2:
					lPrefab = RoadMountain2;
					break;
				case LevelData.Lane.Type.RoadMountain3:
					lPrefab = RoadMountain3;
					break;
				case LevelData.Lane.Type.RoadSwamp1:
					lPrefab = RoadSwamp1;
					break;
				case LevelData.Lane.Type.RoadSwamp2:
					lPrefab = RoadSwamp2;
					break;
				case LevelData.Lane.Type.RoadSwamp3:
					lPrefab = RoadSwamp3;
					break;
				case LevelData.Lane.Type.RoadTropics1:
					lPrefab = RoadTropics1;
					break;
				case LevelData.Lane.Type.RoadTropics2:
					lPrefab = RoadTropics2;
					break;
				case LevelData.Lane.Type.RoadTropics3:
					lPrefab = RoadTropics3;
					break;
				case LevelData.Lane.Type.RoadTropics4:
					lPrefab = RoadTropics4;
					break;
				default:
					break;
				}
				
				float startY = Length;
				
				// AddBlock places the block at the current length and then grows length. It also
				// sets vehiclePos, which the vehicle, obstacle and blocker placements below use as
				// their local y.
				Transform lnTrans = AddBlock (lPrefab, i, l.@double);
				GameObject ln = lnTrans.gameObject;
				
				gc.Add (ln);
				Lane lane = ln.GetComponent<Lane> ();
				
				// `last` holds the first water block of an unbroken run of water lanes, and each
				// later water lane is merged into it. When a non-water lane follows, deactivating
				// and reactivating the merged block re-runs its OnDisable and OnEnable. The toggle
				// happens only at that point.
				if (last != null && last.tag == "Water") {
					if (ln.tag == "Water") {
						MergeBBox (last, ln);
					} else {
						last.SetActive (false);
						last.SetActive (true);
						last = ln;
					}
				} else {
					last = ln;
				}
				
				// Holds only this lane's vehicles, in index order, so a collectible's vehicleId
				// refers to a vehicle in the same lane.
				vehList.Clear ();
				if (l.@object != LevelData.Lane.Object.None && l.qty > 0) {
					Transform vehPrefab = null;
					switch (l.@object) {
					case LevelData.Lane.Object.Car1:
						vehPrefab = car1Prefab;
						break;
					case LevelData.Lane.Object.Car2:
						vehPrefab = car2Prefab;
						break;
					case LevelData.Lane.Object.Motorbike:
						vehPrefab = motorbikePrefab;
						break;
					case LevelData.Lane.Object.Ferrari:
						vehPrefab = ferrariPrefab;
						break;
					case LevelData.Lane.Object.Truck:
						vehPrefab = truckPrefab;
						break;
					case LevelData.Lane.Object.Train:
						vehPrefab = trainPrefab;
						break;
					case LevelData.Lane.Object.Train2:
						vehPrefab = train2Prefab;
						break;
					case LevelData.Lane.Object.Train3:
						vehPrefab = train3Prefab;
						break;
					case LevelData.Lane.Object.Train4:
						vehPrefab = train4Prefab;
						break;
					case LevelData.Lane.Object.RedCar:
						vehPrefab = redCarPrefab;
						break;
					case LevelData.Lane.Object.YellowCar:
						vehPrefab = yellowCarPrefab;
						break;
					case LevelData.Lane.Object.GreenCar:
						vehPrefab = greenCarPrefab;
						break;
					case LevelData.Lane.Object.BlueCar:
						vehPrefab = blueCarPrefab;
						break;
					case LevelData.Lane.Object.Zebra:
						vehPrefab = zebraPrefab;
						break;
					case LevelData.Lane.Object.Bull:
						vehPrefab = bullPrefab;
						break;
					case LevelData.Lane.Object.HippoS:
						vehPrefab = hippoSPrefab;
						break;
					case LevelData.Lane.Object.HippoM:
						vehPrefab = hippoMPrefab;
						break;
					case LevelData.Lane.Object.HippoL:
						vehPrefab = hippoLPrefab;
						break;
					case LevelData.Lane.Object.HippoXL:
						vehPrefab = hippoXLPrefab;
						break;
					case LevelData.Lane.Object.LogS:
						vehPrefab = logSPrefab;
						break;
					case LevelData.Lane.Object.LogM:
						vehPrefab = logMPrefab;
						break;
					case LevelData.Lane.Object.LogL:
						vehPrefab = logLPrefab;
						break;
					case LevelData.Lane.Object.LogXL:
						vehPrefab = logXLPrefab;
						break;
					case LevelData.Lane.Object.Buffalo:
						vehPrefab = Buffalo;
						break;
					case LevelData.Lane.Object.Coyote:
						vehPrefab = Coyote;
						break;
					case LevelData.Lane.Object.Horse:
						vehPrefab = Horse;
						break;
					case LevelData.Lane.Object.Horseb:
						vehPrefab = Horseb;
						break;
					case LevelData.Lane.Object.Jaguar:
						vehPrefab = Jaguar;
						break;
					case LevelData.Lane.Object.Llama:
						vehPrefab = Llama;
						break;
					case LevelData.Lane.Object.Ostrich:
						vehPrefab = Ostrich;
						break;
					case LevelData.Lane.Object.Panther:
						vehPrefab = Panther;
						break;
					case LevelData.Lane.Object.Ram:
						vehPrefab = Ram;
						break;
					case LevelData.Lane.Object.Vulture:
						vehPrefab = Vulture;
						break;
					case LevelData.Lane.Object.PinkCar:
						vehPrefab = PinkCar;
						break;
					}
					// Vehicle j takes its x from positions[j]. OnAddCar and the removal path keep
					// positions as long as qty so this read stays in range.
					for (int j = 0; j < l.qty; j++) {
						Transform veh = (Transform)Instantiate (vehPrefab);
						veh.gameObject.AddComponent<BoxCollider> ();							
						veh.parent = lnTrans;
						veh.localPosition = new Vector3 (l.positions [j], vehiclePos, -1.0f);
						gc.Add (veh.gameObject);
						Vehicle vs = veh.GetComponent<Vehicle> ();
						vs.id = j;
						vs.lane = lane;
						// Left gives -1 and every other direction gives +1.
						vs.dir = l.direction == LevelData.Lane.Direction.Left ? -1 : 1;
						// A speed of zero or less keeps the prefab's own speed.
						if (l.speed > 0) {
							vs.speed = l.speed;
						}
						vehList.Add (veh);
					}
				}
				
				if (l.collectibles != null) {
					for (int j = 0; j < l.collectibles.Count; j++) {
						LevelData.CollectItem c = l.collectibles [j];
						numCollect++;
						
						Transform col = (Transform)Instantiate (collectPrefab);
						col.gameObject.AddComponent<BoxCollider> ();	
						// A collectible riding a vehicle keeps its range value as local x on that
						// vehicle, at y 10. A lane collectible maps a value r to local x r * 2 -
						// 512, so a range of (256, 256) lands at x 0 and (100, 100) at x -312.
						// Random.Range picks a point inside a wider range each time the level is
						// built.
						if (c.vehicleId >= 0) {
							col.parent = vehList [c.vehicleId];
							col.localPosition = new Vector3 (Random.Range (c.range.x, c.range.y), 10, -0.2f);
						} else {
							col.parent = lnTrans;
							col.localPosition = new Vector3 (Random.Range (c.range.x, c.range.y) * 2 - 512, 0, -0.2f);
						}
						Collectible cs = col.GetComponent<Collectible> ();
						cs.type = c.type;
						cs.id = j;
					}
				}
				
				if (l.powerups != null) {
					for (int j = 0; j < l.powerups.Count; j++) {
						LevelData.PowerupItem p = l.powerups [j];
						Transform prefab = null;
						switch (p.type) {
						case PowerupType.SuperJump:
							prefab = powerupPrefab;
							break;
						case PowerupType.MegaCarrot:
							prefab = MegaCarrot;
							break;
						case PowerupType.SuperCarrot:
							prefab = SuperCarrot;
							break;
						case PowerupType.SpeedBoost:
							prefab = SpeedBoost;
							break;
						case PowerupType.SlowTraffic:
							prefab = SlowTraffic;
							break;
						case PowerupType.BabyMagnet:
							prefab = BabyMagnet;
							break;
						default:
							prefab = powerupPrefab;
							break;
						}
						Transform pt = (Transform)Instantiate (prefab);
						pt.gameObject.AddComponent<BoxCollider> ();
						pt.parent = lnTrans;
						// Uses the same r * 2 - 512 mapping as lane collectibles. Types with no
						// case fall back to powerupPrefab.
						pt.localPosition = new Vector3 (Random.Range (p.range.x, p.range.y) * 2 - 512, 0, -0.2f);
						PowerupItem ps = pt.GetComponent<PowerupItem> ();
						ps.Type = p.type;
						ps.id = j;
					}
				}
				
				if (l.obstacles != null) {
					for (int j = 0; j < l.obstacles.Count; j++) {
						LevelData.Obstacle o = l.obstacles [j];
						Transform prefab = null;
						switch (o.type) {
						case LevelData.Obstacle.Type.Bridge:
							prefab = bridgePrefab;
							break;
						case LevelData.Obstacle.Type.Bridge2:
							prefab = bridge2Prefab;
							break;
						case LevelData.Obstacle.Type.Cactus:
							prefab = cactusPrefab;
							break;
						case LevelData.Obstacle.Type.Manhole:
							prefab = manholePrefab;
							break;
						case LevelData.Obstacle.Type.ShopNPC:
							prefab = shopNPC_Prefab;
							break;
						case LevelData.Obstacle.Type.Lillypad:
							prefab = Lillypad;
							break;
						default:
							break;
						}
						Transform ot = (Transform)Instantiate (prefab);
						ot.gameObject.AddComponent<BoxCollider> ();	
						ot.parent = lnTrans;
						// An obstacle's position is its local x on the lane, at the lane's vehicle
						// height.
						ot.localPosition = new Vector3 (o.position, vehiclePos, -0.2f);
						Obstacle os = ot.GetComponent<Obstacle> ();
						os.id = j;
					}
				}
				if (l.blockers != null) {
					for (int j = 0; j < l.blockers.Count; j++) {
						LevelData.Blocker b = l.blockers [j];
						Transform prefab = null;
						switch (b.type) {
						case LevelData.Blocker.Type.BlockerCountryBush:
							prefab = BlockerCountryBush;
							break;
						case LevelData.Blocker.Type.BlockerCountryFence:
							prefab = BlockerCountryFence;
							break;
						case LevelData.Blocker.Type.BlockerCountryPumkin:
							prefab = BlockerCountryPumkin;
							break;
						case LevelData.Blocker.Type.BlockerCountryRock1:
							prefab = BlockerCountryRock1;
							break;
						case LevelData.Blocker.Type.BlockerCountryRock2:
							prefab = BlockerCountryRock2;
							break;
						case LevelData.Blocker.Type.BlockerCountryScarecrow:
							prefab = BlockerCountryScarecrow;
							break;
						case LevelData.Blocker.Type.BlockerCountryTreeStump:
							prefab = BlockerCountryTreeStump;
							break;
						case LevelData.Blocker.Type.BlockerMountainsBush:
							prefab = BlockerMountainsBush;
							break;
						case LevelData.Blocker.Type.BlockerMountainsHole:
							prefab = BlockerMountainsHole;
							break;
						case LevelData.Blocker.Type.BlockerMountainsRock1:
							prefab = BlockerMountainsRock1;
							break;
						case LevelData.Blocker.Type.BlockerMountainsRock2:
							prefab = BlockerMountainsRock2;
							break;
						case LevelData.Blocker.Type.BlockerTownBin:
							prefab = BlockerTownBin;
							break;
						case LevelData.Blocker.Type.BlockerTownCone:
							prefab = BlockerTownCone;
							break;
						case LevelData.Blocker.Type.BlockerJungleFlytrap:
							prefab = BlockerJungleFlytrap;
							break;
						case LevelData.Blocker.Type.BlockerJungleHead:
							prefab = BlockerJungleHead;
							break;
						case LevelData.Blocker.Type.BlockerJungleTree:
							prefab = BlockerJungleTree;
							break;
						default:
							break;
						}
						Transform bt = (Transform)Instantiate (prefab);
						bt.gameObject.AddComponent<BoxCollider> ();	
						bt.parent = lnTrans;
						bt.localPosition = new Vector3 (b.position, vehiclePos, -0.2f);
						Blocker bs = bt.GetComponent<Blocker> ();
						bs.id = j;
						// Blockers placed in the editor are created with canHideBunny switched
						// off.
						bs.canHideBunny = false;		
					}
				}
			}
		}
		
		// The finish block has no buttons, so it can be neither added after nor removed.
		gc.Add (AddBlock (finishPrefabs [(int)data.style], -1, false, false, false).gameObject);
	}
	
	/// <summary>
	/// Instantiates pf under this object at local y = length, stretched to twice its height when
	/// isDouble is set. Only blocks with a tk2dSlicedSprite add to length. Blocks without a Lane
	/// component get no buttons and no id.
	/// </summary>
	Transform AddBlock (Transform pf, int id, bool isDouble = false, bool addBtn = true, bool removeBtn = true)
	{
		Transform t = (Transform)Instantiate (pf);
		t.parent = transform;
		t.localPosition = new Vector3 (0, length, 1.0f);
		t.localScale = new Vector3 (1, isDouble ? 2.0f : 1.0f, 1);
		
		// vehiclePos is half the unscaled sprite height. Children use local coordinates, which the
		// block's y scale stretches, so it lands mid-block in single and double lanes alike. For a
		// height of 128 and double, vehiclePos is 64 and length grows by 256.
		vehiclePos = 0;
		tk2dSlicedSprite sprite = t.GetComponent<tk2dSlicedSprite> ();
		if (sprite != null) {
			vehiclePos = sprite.dimensions.y * 0.5f;
			length += sprite.dimensions.y * (isDouble ? 2.0f : 1.0f);
		}
		
		Lane lane = t.GetComponent<Lane> ();
		if (lane != null) {
			lane.id = id;
			// lane.target points at this object. It holds the OnAdd, OnRemove and OnTools
			// handlers, which take a Lane argument.
			if (addBtn) {
				Transform bt = (Transform)Instantiate (addButtonPrefab); 
				bt.parent = t;
				bt.localPosition = new Vector3 (-300, vehiclePos, -10);
				tk2dUIItem btSprite = bt.GetComponent<tk2dUIItem> ();
				if (btSprite != null) {
					btSprite.sendMessageTarget = t.gameObject;
					btSprite.SendMessageOnClickMethodName = "OnAdd";
				}
				lane.target = this.gameObject;
			}
			if (removeBtn) {
				Transform bt = (Transform)Instantiate (removeButtonPrefab); 
				bt.parent = t;
				// The remove button sits at x 0 and the tools button at x 400, both at a quarter
				// of the sprite height. The add button sits at x -300, at half the sprite height.
				bt.localPosition = new Vector3 (0, vehiclePos * 0.5f, -10);
				tk2dUIItem btSprite = bt.GetComponent<tk2dUIItem> ();
				if (btSprite != null) {
					btSprite.sendMessageTarget = t.gameObject;
					btSprite.SendMessageOnClickMethodName = "OnRemove";
				}
				lane.target = this.gameObject;
				
				bt = (Transform)Instantiate (materialButtonPrefab); 
				bt.parent = t;
				bt.localPosition = new Vector3 (400, vehiclePos * 0.5f, -10);
				btSprite = bt.GetComponent<tk2dUIItem> ();
				if (btSprite != null) {
					btSprite.sendMessageTarget = t.gameObject;
					btSprite.SendMessageOnClickMethodName = "OnTools";
				}
				lane.target = this.gameObject;
			}
		}
		return t;
	}
	
	void OnAdd (Lane lane)
	{
		// Inserts an empty lane right after the pressed one. From the start block's id -1 it
		// inserts at index 0.
		data.lanes.Insert (lane.id + 1, new LevelData.Lane ());
		ReCreate ();
	}
	
	void OnRemove (Lane lane)
	{
		// Removal shifts the ids of every later lane, and ReCreate renumbers the blocks to match.
		data.lanes.RemoveAt (lane.id);
		ReCreate ();
	}
	
	void OnTools (Lane lane)
	{
		selectedLane = lane.id;
		// The menu receives this object, and its later replies arrive at the handlers below for
		// selectedLane.
		MenuManager.Instance.editor.SendMessage ("OnTools", gameObject, SendMessageOptions.DontRequireReceiver);
	}
	
	void OnDoubleSize ()
	{
		LevelData.Lane l = data.lanes [selectedLane];
		l.@double = !l.@double;
		ReCreate ();
	}
	
	void OnStyleResult (int style)
	{
		data.style = (LevelData.Style)style;
		ReCreate ();
	}
	
	void OnRoadResult (int type)
	{
		data.lanes [selectedLane].type = (LevelData.Lane.Type)type;
		ReCreate ();
	}
	
	void OnVehicleResult (LevelData.Lane.Object type)
	{
		LevelData.Lane.Object o = data.lanes [selectedLane].@object;
		// Picking the lane's current object type again clears it to None, so the same menu entry
		// toggles vehicles on and off.
		data.lanes [selectedLane].@object = o == type ? LevelData.Lane.Object.None : type;
		ReCreate ();
	}
	
	void OnAddObstacle (LevelData.Obstacle.Type type)
	{
		LevelData.Lane l = data.lanes [selectedLane];
		if (l.obstacles == null) {
			l.obstacles = new List<LevelData.Obstacle> ();
		}
		l.obstacles.Add (new LevelData.Obstacle (){ type = type });
		ReCreate ();
	}
	
	void OnAddBlocker (LevelData.Blocker.Type type)
	{
		LevelData.Lane l = data.lanes [selectedLane];
		if (l.blockers == null) {
			l.blockers = new List<LevelData.Blocker> ();
		}
		l.blockers.Add (new LevelData.Blocker (){ type = type });
		ReCreate ();
	}
	
	void OnSpeedResult (float speed)
	{
		// There is no rebuild here, so the new speed reaches the vehicles only at the next
		// ReCreate.
		data.lanes [selectedLane].speed = speed;
	}
	
	void OnDirResult (LevelData.Lane.Direction dir)
	{
		data.lanes [selectedLane].direction = dir;
		ReCreate ();
	}
	
	void OnAddCar ()
	{
		LevelData.Lane l = data.lanes [selectedLane];
		// qty and positions grow together. The new car starts at local x 0, and Create reads
		// positions[j] for every j below qty.
		l.qty++;
		if (l.positions == null) {
			l.positions = new List<float> ();
		}
		l.positions.Add (0);
		ReCreate ();
	}
	
	void OnAddPowerupItem (PowerupType ptype)
	{
		Debug.Log ("OnAddPowerupItem");
		LevelData.Lane l = data.lanes [selectedLane];
		if (l.Powerups == null) {
			l.Powerups = new List<LevelData.PowerupItem> ();
		}
		// A range of (256, 256) maps to local x 256 * 2 - 512 = 0.
		l.powerups.Add (new LevelData.PowerupItem (){ type = ptype, range = new Vector2 (256, 256) });
		ReCreate ();
	}
	
	void OnAddCollectItem ()
	{
		Debug.Log ("OnAddCollectItem");
		LevelData.Lane l = data.lanes [selectedLane];
		if (l.Collectibles == null) {
			l.Collectibles = new List<LevelData.CollectItem> ();
		}
		// vehicleId -1 places the collectible on the lane rather than on a vehicle, at local x 0
		// by the same mapping.
		l.collectibles.Add (new LevelData.CollectItem (){ type = Collectible.Type.Once, vehicleId = -1, range = new Vector2 (256, 256) });
		ReCreate ();
	}
	
	void OnRemoveCar ()
	{
		// This only arms removal. The actual removal happens in SelectItem on the next press that
		// hits an item.
		removeSelectedItem = true;
	}
	
	/// <summary>
	/// Returns true while the left button is held. Press selects an item; release writes the
	/// dragged position back through UpdateDB. Drag motion that holds no item is fed into the
	/// scroll speed.
	/// </summary>
	bool InputMouse ()
	{
		// Acts on the press and release edges only once each, tracked through mousePressed.
		if (Input.GetMouseButton (0)) {
			if (!mousePressed) {
				mousePressed = true;
				lastMousePos = Input.mousePosition;
				mouseMove = 0;
				
				DeselectItem ();
				SelectItem ();
			}
		} else {
			if (mousePressed) {
				mousePressed = false;
				
				// Writes the dragged position back. The scene is not rebuilt here, so the item
				// stays where it was dropped.
				UpdateDB ();
			}
		}
		if (mousePressed) {
			Vector3 p = Input.mousePosition;
			Vector3 delta = p - lastMousePos;
			lastMousePos = p;
			mouseMove += delta.magnitude;
			
			Vector3 scrollDelta = delta;
			// With the speedBoost item active, each pixel dragged adds twice as much scroll speed.
			if (GameCtrl.Instance.items.speedBoost) {
				scrollDelta *= 2;
			}
			// Subtracting the delta scrolls against the drag, so the content follows the pointer.
			// A press on a lane counts as no selection and scrolls too.
			if (selectedItem == null || selectedItemType == SelectedItemType.None) {
				speed -= scrollDelta;
			}
			
			return true;
		}
		return false;
	}
	
	bool InputTouch ()
	{
		if (Input.touchCount > 0) {
			// Only one finger is followed at a time. A new one is adopted only after the previous
			// one ends or is cancelled.
			if (touchId < 0) {
				foreach (Touch touch in Input.touches) {
					if (touch.phase == TouchPhase.Began) {
						touchId = touch.fingerId;
						touchMove = 0;
						break;
					}
				}
			}
			foreach (Touch touch in Input.touches) {
				if (touch.fingerId == touchId) {
					// On end or cancel, tracking is dropped and the method returns false. Unlike
					// the mouse path, touch scrolling does not check for a selected item.
					if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
						touchId = -1;
					} else {
						Vector3 delta = touch.deltaPosition;
						touchMove += delta.magnitude;

						Vector3 scrollDelta = delta;
						if (GameCtrl.Instance.items.speedBoost) {
							scrollDelta *= 2;
						}
						speed -= scrollDelta;

						return true;
					}
					break;
				}
			}
		}
		return false;
	}
	
	void Update ()
	{
		bool isMouse = InputMouse ();
		// A selected item follows the pointer only in x. Its y and z are kept, so it slides along
		// its lane.
		if (selectedItem != null && selectedItemType != SelectedItemType.None) {
			Vector3 p = selectedItem.position;
			// Subtracting selectedOffset keeps the grab point under the pointer instead of
			// snapping the item's pivot to it.
			Vector3 mp = Camera.main.ScreenToWorldPoint (lastMousePos) - selectedOffset;
			p.x = mp.x;
			selectedItem.position = p;
		} else {
			Level level = GameCtrl.Instance.editorLevel;
			
			Vector3 pos = Camera.main.transform.position;
			// The camera keeps x at 0, z at -10, and y between 200 and the level length minus 456.
			pos += speed * 5.0f * Time.deltaTime;
			
			pos.x = 0;
			pos.y = Mathf.Clamp (pos.y, 200, level.Length - 456);
			pos.z = -10;
			Camera.main.transform.position = pos;
			// Decays speed by a fraction 3 * deltaTime per frame. At 0.02 s per frame, it loses 6%
			// each frame.
			speed -= speed * (3.0f * Time.deltaTime);
		}
	}
	
	void SelectItem ()
	{
		// Casts up to 20 units from the camera through the last pointer position. The first layer
		// that hits wins, in this order: collectible, powerup, obstacle, vehicle, blocker, lane.
		Ray ray = Camera.main.ScreenPointToRay (lastMousePos);
		RaycastHit hit;
		if (Physics.Raycast (ray, out hit, 20, layerCollect)) {
			selectedItem = hit.collider.transform;
			selectedItemType = SelectedItemType.Collectible;
			// The offset is taken in world space with z zeroed, so Update only moves the item in
			// the plane.
			selectedOffset = ray.origin - selectedItem.position;
			selectedOffset.z = 0;
			if (removeSelectedItem) {
				removeSelectedItem = false;
				// GetComponentInParent also finds the lane when the collectible is parented to a
				// vehicle. The other item types look at their direct parent.
				Lane lane = selectedItem.GetComponentInParent<Lane> ();
				Collectible collect = selectedItem.GetComponent<Collectible> ();
				LevelData.Lane l = data.lanes [lane.id];
				l.collectibles.RemoveAt (collect.id);
				ReCreate ();
				
				MenuManager.Instance.editor.SendMessage ("OnCollectRemoved", SendMessageOptions.DontRequireReceiver);
			}
		} else if (Physics.Raycast (ray, out hit, 20, layerPowerup)) {
			selectedItem = hit.collider.transform;
			selectedItemType = SelectedItemType.Powerup;
			selectedOffset = ray.origin - selectedItem.position;
			selectedOffset.z = 0;
			if (removeSelectedItem) {
				removeSelectedItem = false;
				Lane lane = selectedItem.parent.GetComponent<Lane> ();
				PowerupItem powerup = selectedItem.GetComponent<PowerupItem> ();
				LevelData.Lane l = data.lanes [lane.id];
				l.powerups.RemoveAt (powerup.id);
				ReCreate ();
				
				MenuManager.Instance.editor.SendMessage ("OnPowerupRemoved", SendMessageOptions.DontRequireReceiver);
			}
		} else if (Physics.Raycast (ray, out hit, 20, layerObstacle)) {
			selectedItem = hit.collider.transform;
			selectedItemType = SelectedItemType.Obstacle;
			selectedOffset = ray.origin - selectedItem.position;
			selectedOffset.z = 0;
			if (removeSelectedItem) {
				removeSelectedItem = false;
				Lane lane = selectedItem.parent.GetComponent<Lane> ();
				Obstacle obstacle = selectedItem.GetComponent<Obstacle> ();
				LevelData.Lane l = data.lanes [lane.id];
				l.obstacles.RemoveAt (obstacle.id);
				ReCreate ();
				
				MenuManager.Instance.editor.SendMessage ("OnObstacleRemoved", SendMessageOptions.DontRequireReceiver);
			}
		} else if (Physics.Raycast (ray, out hit, 20, layerVehicle)) {
			selectedItem = hit.collider.transform;
			selectedItemType = SelectedItemType.Car;
			selectedOffset = ray.origin - selectedItem.position;
			selectedOffset.z = 0;
			if (removeSelectedItem) {
				removeSelectedItem = false;
				Lane lane = selectedItem.parent.GetComponent<Lane> ();
				Vehicle vehicle = selectedItem.GetComponent<Vehicle> ();
				LevelData.Lane l = data.lanes [lane.id];
				// The car's entry is removed and qty is lowered, keeping positions and qty the
				// same length before the rebuild renumbers vehicle ids.
				l.positions [vehicle.id] = selectedItem.localPosition.x;
				l.positions.RemoveAt (vehicle.id);
				l.qty--;
				ReCreate ();
				
				MenuManager.Instance.editor.SendMessage ("OnCarRemoved", SendMessageOptions.DontRequireReceiver);
			}
		} else if (Physics.Raycast (ray, out hit, 20, layerBlocker)) {
			selectedItem = hit.collider.transform;
			selectedItemType = SelectedItemType.Blocker;
			selectedOffset = ray.origin - selectedItem.position;
			selectedOffset.z = 0;
			if (removeSelectedItem) {
				removeSelectedItem = false;
				Lane lane = selectedItem.parent.GetComponent<Lane> ();
				Blocker blocker = selectedItem.GetComponent<Blocker> ();
				LevelData.Lane l = data.lanes [lane.id];
				l.blockers.RemoveAt (blocker.id);
				ReCreate ();
				
				MenuManager.Instance.editor.SendMessage ("OnBlockerRemoved", SendMessageOptions.DontRequireReceiver);
			}
		} else if (Physics.Raycast (ray, out hit, 20, layerLane)) {
			selectedItem = hit.collider.transform;
			selectedItemType = SelectedItemType.None;			
		} else {
			selectedItem = null;
			selectedItemType = SelectedItemType.None;
		}
	}
	
	void DeselectItem ()
	{
		// This clears only the reference. The removal flag is left as it is.
		if (selectedItem != null) {
			selectedItem = null;
			selectedItemType = SelectedItemType.None;
		}
	}
	
	void UpdateDB ()
	{
		// Runs on mouse release. Each branch finds the item's lane and list index through the ids
		// that Create assigned and writes the item's local x into the matching data entry.
		if (selectedItem != null) {
			if (selectedItemType == SelectedItemType.Collectible) {
				Lane lane = selectedItem.GetComponentInParent<Lane> ();
				Collectible collect = selectedItem.GetComponent<Collectible> ();
				EditorLevel el = GetComponent<EditorLevel> ();
				LevelData.Lane l = el.Data.lanes [lane.id];
				// Inverse of the build mapping: local x 0 gives (0 + 512) * 0.5 = 256. Both range
				// ends get the same value, so a dragged item loses any random span. An item riding
				// a vehicle keeps its local x as is, as the build reads it.
				if (l.collectibles [collect.id].vehicleId >= 0)
					l.collectibles [collect.id].range = new Vector2 (selectedItem.localPosition.x, selectedItem.localPosition.x);
				else
					l.collectibles [collect.id].range = new Vector2 (selectedItem.localPosition.x + 512, selectedItem.localPosition.x + 512) * 0.5f;
			} else if (selectedItemType == SelectedItemType.Powerup) {
				Lane lane = selectedItem.parent.GetComponent<Lane> ();
				PowerupItem powerup = selectedItem.GetComponent<PowerupItem> ();
				EditorLevel el = GetComponent<EditorLevel> ();
				LevelData.Lane l = el.Data.lanes [lane.id];
				// This is the inverse of the build mapping. A local x of -312 gives (-312 + 512) *
				// 0.5 = 100, stored as both ends of the range.
				l.powerups [powerup.id].range = new Vector2 (selectedItem.localPosition.x + 512, selectedItem.localPosition.x + 512) * 0.5f;
			} else if (selectedItemType == SelectedItemType.Car) {
				Lane lane = selectedItem.parent.GetComponent<Lane> ();
				Vehicle vehicle = selectedItem.GetComponent<Vehicle> ();
				EditorLevel el = GetComponent<EditorLevel> ();
				LevelData.Lane l = el.Data.lanes [lane.id];
				// Cars store their local x directly, the same value Create reads back from
				// positions.
				l.positions [vehicle.id] = selectedItem.localPosition.x;
			} else if (selectedItemType == SelectedItemType.Obstacle) {
				Lane lane = selectedItem.parent.GetComponent<Lane> ();
				// An object typed Obstacle that also carries a Blocker component is written to the
				// blockers list instead.
				if (selectedItem.GetComponent<Blocker> ()) {
					Blocker blocker = selectedItem.GetComponent<Blocker> ();
					EditorLevel el = GetComponent<EditorLevel> ();
					LevelData.Lane l = el.Data.lanes [lane.id];
					l.blockers [blocker.id].position = selectedItem.localPosition.x;
				} else {
					Obstacle obstacle = selectedItem.GetComponent<Obstacle> ();
					EditorLevel el = GetComponent<EditorLevel> ();
					LevelData.Lane l = el.Data.lanes [lane.id];
					l.obstacles [obstacle.id].position = selectedItem.localPosition.x;
				}
			} else if (selectedItemType == SelectedItemType.Blocker) {
				Lane lane = selectedItem.parent.GetComponent<Lane> ();
				Blocker blocker = selectedItem.GetComponent<Blocker> ();
				EditorLevel el = GetComponent<EditorLevel> ();
				LevelData.Lane l = el.Data.lanes [lane.id];
				l.blockers [blocker.id].position = selectedItem.localPosition.x;
			}
		}
	}
}
