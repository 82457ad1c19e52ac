/*
 * Builds a level from a LevelData description by stacking one block per lane upward along local Y,
 * between a start block and a finish block chosen by the level's style. Create drives everything:
 * it destroys the previous build through Clear, resets the running length and collectible count,
 * then gives each lane its vehicles, collectibles, powerups, obstacles and blockers as children of
 * that lane's block. AddBlock advances the shared length and sets vehiclePos, and the placement
 * code after it reads vehiclePos, so a lane's contents must be placed before the next AddBlock
 * call. gc is created in Awake, so Create and Clear depend on Awake having run first.
 */
using UnityEngine;
using System.Collections.Generic;

public class Level : MonoBehaviour
{
	// order in inspector
	public Transform[] startPrefabs;
	public Transform[] finishPrefabs;
	public Transform roadPrefab;
	public Transform road2Prefab;
	public Transform railsPrefab;
	public Transform waterPrefab;
	public Transform safePrefab;
	public Transform safeCity1Prefab;
	public Transform safeCity2Prefab;
	public Transform safeDesertPrefab;
	public Transform lawnPrefab;
	public Transform linePrefab;
	public Transform transDirtToRoad;
	public Transform transWaterAbove;
	public Transform transWaterBelow;
	
	public Transform car1Prefab;
	public Transform car2Prefab;
	public Transform motorbikePrefab;
	public Transform ferrariPrefab;
	public Transform truckPrefab;
	public Transform trainPrefab;
	public Transform train2Prefab;
	public Transform train3Prefab;
	public Transform train4Prefab;
	public Transform redCarPrefab;
	public Transform yellowCarPrefab;
	public Transform greenCarPrefab;
	public Transform blueCarPrefab;
	public Transform zebraPrefab;
	public Transform bullPrefab;
	public Transform hippoSPrefab;
	public Transform hippoMPrefab;
	public Transform hippoLPrefab;
	public Transform hippoXLPrefab;
	public Transform logSPrefab;
	public Transform logMPrefab;
	public Transform logLPrefab;
	public Transform logXLPrefab;
	public Transform bridgePrefab;
	public Transform bridge2Prefab;
	public Transform manholePrefab;
	public Transform cactusPrefab;
	public Transform shopNPC_Prefab;

	public Transform collectPrefab;
	public Transform powerupPrefab;

	// new prefabs
	public Transform RoadCountry;
	public Transform SafeCountry;

	public Transform RoadJungle;
	public Transform RoadJungleGrass;
	public Transform RoadJungleStone;

	public Transform RoadMountain1;
	public Transform RoadMountain2;
	public Transform RoadMountain3;

	public Transform RoadSwamp1;
	public Transform RoadSwamp2;
	public Transform RoadSwamp3;

	public Transform RoadTropics1;
	public Transform RoadTropics2;
	public Transform RoadTropics3;
	public Transform RoadTropics4;

	public Transform Buffalo;
	public Transform Coyote;
	public Transform Horse;
	public Transform Horseb;
	public Transform Jaguar;
	public Transform Llama;
	public Transform Ostrich;
	public Transform Panther;
	public Transform Ram;
	public Transform Vulture;

	public Transform PinkCar;

	public Transform MegaCarrot;
	public Transform SuperCarrot;
	public Transform SlowTraffic;
	public Transform BabyMagnet;
	public Transform SpeedBoost;

	public Transform BlockerCountryBush;
	public Transform BlockerCountryFence;
	public Transform BlockerCountryPumkin;
	public Transform BlockerCountryRock1;
	public Transform BlockerCountryRock2;
	public Transform BlockerCountryScarecrow;
	public Transform BlockerCountryTreeStump;

	public Transform BlockerMountainsBush;
	public Transform BlockerMountainsHole;
	public Transform BlockerMountainsRock1;
	public Transform BlockerMountainsRock2;

	public Transform BlockerTownBin;
	public Transform BlockerTownCone;

	public Transform BlockerJungleFlytrap;
	public Transform BlockerJungleHead;
	public Transform BlockerJungleTree;

	public Transform Lillypad;

	/// <summary>
	/// The LevelData last passed to Create; ReCreate rebuilds the level from it.
	/// </summary>
	protected LevelData data;
	/// <summary>
	/// Lane blocks and vehicles that Clear destroys. Collectibles, powerups, obstacles, blockers
	/// and transitions are not listed here; they are children of lanes or vehicles and are
	/// destroyed with their parents.
	/// </summary>
	protected List<GameObject> gc;
	/// <summary>
	/// Half the unscaled sprite height of the block most recently added by AddBlock, or 0 if that
	/// block has no tk2dSlicedSprite. Vehicles, obstacles and blockers use it as their local Y.
	/// </summary>
	protected float vehiclePos;
	/// <summary>
	/// Running sum of block heights. Each new block sits at the length reached before it is added.
	/// Example: a 64-high start block sits at 0, and a double lane of 64 then sits at 64, leaving
	/// length at 64 + 128 = 192.
	/// </summary>
	protected float length;
	/// <summary>
	/// Total collectibles across all lanes; Create resets it to zero.
	/// </summary>
	protected int numCollect;

	//----------------------------------------------------------------
	// PLAIN
	//----------------------------------------------------------------
	public LevelData Data
	{
		get { return data; }
	}

	public float Length
	{
		get { return length; }
	}

	public int NumCollect
	{
		get { return numCollect; }
	}

	//----------------------------------------------------------------
	// CLEAR
	//----------------------------------------------------------------
	public void Clear()
	{
		// Destroys every tracked object, then empties the list, so calling Clear a second time
		// does nothing.
		foreach (GameObject go in gc)
			DestroyObject(go);
		gc.Clear();
	}

	//----------------------------------------------------------------
	// RECREATE
	//----------------------------------------------------------------
	public void ReCreate()
	{
		// Needs Create to have run once. Before that data is null, and Create throws when it reads
		// data.style.
		Create(data);
	}

	//----------------------------------------------------------------
	// CREATE
	//----------------------------------------------------------------
	public virtual void Create(LevelData ldata)
	{
		// Blocker colliders from the previous build are dropped here; the blocker loop below adds
		// the new ones back.
		GameCtrl.Instance.bunny.blockers.Clear();
		Clear();
		data = ldata;

		// Both are reset before the start block is added, so the start block lands at local Y 0.
		length = 0;
		numCollect = 0;

		// Holds only the current lane's vehicles, because AddVehicles clears and refills it for
		// each lane. A collectible's vehicleId indexes into this list.
		List<Transform> vehlist = new List<Transform>();

		// The style cast to int indexes startPrefabs, so the array order must follow the style
		// enum order. The id -1 marks a block that is not a lane.
		gc.Add(AddBlock(startPrefabs[(int)data.style], -1).gameObject);

		// prevGo is the first lane of the current run of water lanes, or the last non-water lane.
		// prevLaneType starts at Street, so a leading Street lane gets no transition and a leading
		// Water lane gets transWaterAbove.
		GameObject prevGo = null;
		LevelData.Lane.Type prevLaneType = LevelData.Lane.Type.Street;
		LevelData.Lane.Type laneType = LevelData.Lane.Type.Street;
		Transform laneT = null;
		if (data.lanes != null)
		{
			for (int i = 0; i < data.lanes.Count; i++)
			{
				LevelData.Lane lane = data.lanes[i];
				laneType = lane.type;
				Transform prefab = null;
				switch (laneType)
				{
					case LevelData.Lane.Type.Street:
						prefab = roadPrefab;
						break;
					case LevelData.Lane.Type.Street2:
						prefab = road2Prefab;
						break;
					case LevelData.Lane.Type.Rails:
						prefab = railsPrefab;
						break;
					case LevelData.Lane.Type.Water:
						prefab = waterPrefab;
						break;
					case LevelData.Lane.Type.Lawn:
						prefab = lawnPrefab;
						break;
					case LevelData.Lane.Type.SAFE:
						prefab = safePrefab;
						break;
					case LevelData.Lane.Type.SafeCity1:
						prefab = safeCity1Prefab;
						break;
					case LevelData.Lane.Type.SafeCity2:
						prefab = safeCity2Prefab;
						break;
					case LevelData.Lane.Type.SafeDesert:
						prefab = safeDesertPrefab;
						break;
					case LevelData.Lane.Type.RoadCountry:
						prefab = RoadCountry;
						break;
					case LevelData.Lane.Type.SafeCountry:
						prefab = SafeCountry;
						break;
					case LevelData.Lane.Type.RoadJungle:
						prefab = RoadJungle;
						break;
					case LevelData.Lane.Type.RoadJungleGrass:
						prefab = RoadJungleGrass;
						break;
					case LevelData.Lane.Type.RoadJungleStone:
						prefab = RoadJungleStone;
						break;
					case LevelData.Lane.Type.RoadMountain1:
						prefab = RoadMountain1;
						break;
					case LevelData.Lane.Type.RoadMountain2:
						prefab = RoadMountain2;
						break;
					case LevelData.Lane.Type.RoadMountain3:
						prefab = RoadMountain3;
						break;
					case LevelData.Lane.Type.RoadSwamp1:
						prefab = RoadSwamp1;
						break;
					case LevelData.Lane.Type.RoadSwamp2:
						prefab = RoadSwamp2;
						break;
					case LevelData.Lane.Type.RoadSwamp3:
						prefab = RoadSwamp3;
						break;
					case LevelData.Lane.Type.RoadTropics1:
						prefab = RoadTropics1;
						break;
					case LevelData.Lane.Type.RoadTropics2:
						prefab = RoadTropics2;
						break;
					case LevelData.Lane.Type.RoadTropics3:
						prefab = RoadTropics3;
						break;
					case LevelData.Lane.Type.RoadTropics4:
						prefab = RoadTropics4;
						break;
				}

				// A double lane gets Y scale 2 and adds twice its sprite height to length.
				laneT = AddBlock(prefab, i, lane.@double);
				GameObject go = laneT.gameObject;
				gc.Add(go);

				// AddTransition returns laneType, so after this call prevLaneType always equals
				// the type of the lane just added.
				prevLaneType = AddTransition(prevLaneType, laneType, laneT);

				Lane l = go.GetComponent<Lane>();
				// fix bboxes
				if (prevGo != null && prevGo.tag == "Water")
				{
					// Across consecutive water lanes, prevGo stays on the first lane of the run.
					// Each following water lane's box is folded into that first lane's collider
					// and then disabled, so a run of water lanes ends up with one collider
					// spanning all of them.
					if (go.tag == "Water")
					{
						MergeBBox(prevGo, go);
					}
					else
					{
						// Once a water run ends, the first water lane's GameObject is deactivated
						// and reactivated with its merged collider already resized. prevGo then
						// moves to the current non-water lane.
						prevGo.SetActive(false);
						prevGo.SetActive(true);		
						prevGo = go;
					}
				}
				else
				{
					prevGo = go;
				}

				// vehicles added here
				AddVehicles(lane, laneT, l, vehlist);				

				// collectibles added here
				if (lane.collectibles != null)
				{
					for (int j = 0; j < lane.collectibles.Count; j++)
					{
						LevelData.CollectItem cItem = lane.collectibles[j];
						// Counted before the object is created, so numCollect equals the total
						// length of every lane's collectibles list.
						numCollect++;
						Transform ocollect = (Transform)Instantiate(collectPrefab);
						// A vehicleId of 0 or more parents the collectible to that vehicle of this
						// lane, so it must be less than the lane's qty. Its local X is then taken
						// straight from the range, 10 above the vehicle's origin.
						if (cItem.vehicleId >= 0)
						{
							ocollect.parent = vehlist[cItem.vehicleId];
							ocollect.localPosition = new Vector3(Random.Range(cItem.range.x, cItem.range.y), 10, -0.2f);
						}
						else
						{
							ocollect.parent = laneT;
							// Lane-relative placement maps range values onto lane-local X as
							// value*2-512. Example: 0 gives -512, 256 gives 0 and 512 gives 512.
							ocollect.localPosition = new Vector3(Random.Range(cItem.range.x, cItem.range.y) * 2 - 512, 0, -0.2f);
						}
						Collectible oc = ocollect.GetComponent<Collectible>();
						// The id is the index within this lane's list, not across the whole level.
						oc.id = j;
						oc.type = cItem.type;
					}
				}

				// powerup added here
				if (lane.powerups != null)
				{
					for (int j = 0; j < lane.powerups.Count; j++)
					{
						LevelData.PowerupItem pItem = lane.powerups[j];
						Transform pp = null;
						// Types without their own case, and SuperJump, fall back to powerupPrefab.
						switch(pItem.type)
						{
							case PowerupType.SuperJump:
								pp = powerupPrefab;
								break;
							case PowerupType.MegaCarrot:
								pp = MegaCarrot;
								break;
							case PowerupType.SuperCarrot:
								pp = SuperCarrot;
								break;
							case PowerupType.SpeedBoost:
								pp = SpeedBoost;
								break;
							case PowerupType.SlowTraffic:
								pp = SlowTraffic;
								break;
							case PowerupType.BabyMagnet:
								pp = BabyMagnet;
								break;
							default:
								pp = powerupPrefab;
								break;
						}
						Transform op = (Transform)Instantiate(pp);
						op.parent = laneT;
						// Same value*2-512 mapping as lane collectibles, at lane height 0.
						op.localPosition = new Vector3(Random.Range(pItem.range.x, pItem.range.y) * 2 - 512, 0, -0.2f);
						PowerupItem opow = op.GetComponent<PowerupItem>();
						opow.id = j;
						opow.Type = pItem.type;
					}
				}

				// obstacle added here
				if (lane.obstacles != null)
				{
					// Unlike collectibles and powerups, obstacles and blockers take position
					// directly as local X and sit at vehiclePos in Y.
					for (int j = 0; j < lane.obstacles.Count; j++)
					{
						LevelData.Obstacle obs = lane.obstacles[j];
						Transform op = null;
						switch(obs.type)
						{
							case LevelData.Obstacle.Type.Bridge:
								op = bridgePrefab;
								break;
							case LevelData.Obstacle.Type.Bridge2:
								op = bridge2Prefab;
								break;
							case LevelData.Obstacle.Type.Cactus:
								op = cactusPrefab;
								break;
							case LevelData.Obstacle.Type.Manhole:
								op = manholePrefab;
								break;
							case LevelData.Obstacle.Type.ShopNPC:
								op = shopNPC_Prefab;
								break;
							case LevelData.Obstacle.Type.Lillypad:
								op = Lillypad;
								break;
						}
						Transform ot = (Transform)Instantiate(op);
						ot.parent = laneT;
						ot.localPosition = new Vector3(obs.position, vehiclePos, -0.2f);
						Obstacle oo = ot.GetComponent<Obstacle>();
						oo.id = j;	
					}
				}

				// blockers added here
				if (lane.blockers != null)
				{
					for (int j = 0; j < lane.blockers.Count; j++)
					{
						LevelData.Blocker obs = lane.blockers[j];
						Transform op = null;
						switch(obs.type)
						{
							case LevelData.Blocker.Type.BlockerCountryBush:
								op = BlockerCountryBush;
								break;
							case LevelData.Blocker.Type.BlockerCountryFence:
								op = BlockerCountryFence;
								break;
							case LevelData.Blocker.Type.BlockerCountryPumkin:
								op = BlockerCountryPumkin;
								break;
							case LevelData.Blocker.Type.BlockerCountryRock1:
								op = BlockerCountryRock1;
								break;
							case LevelData.Blocker.Type.BlockerCountryRock2:
								op = BlockerCountryRock2;
								break;
							case LevelData.Blocker.Type.BlockerCountryScarecrow:
								op = BlockerCountryScarecrow;
								break;
							case LevelData.Blocker.Type.BlockerCountryTreeStump:
								op = BlockerCountryTreeStump;
								break;
							case LevelData.Blocker.Type.BlockerMountainsBush:
								op = BlockerMountainsBush;
								break;
							case LevelData.Blocker.Type.BlockerMountainsHole:
								op = BlockerMountainsHole;
								break;
							case LevelData.Blocker.Type.BlockerMountainsRock1:
								op = BlockerMountainsRock1;
								break;
							case LevelData.Blocker.Type.BlockerMountainsRock2:
								op = BlockerMountainsRock2;
								break;
							case LevelData.Blocker.Type.BlockerTownBin:
								op = BlockerTownBin;
								break;
							case LevelData.Blocker.Type.BlockerTownCone:
								op = BlockerTownCone;
								break;
							case LevelData.Blocker.Type.BlockerJungleFlytrap:
								op = BlockerJungleFlytrap;
								break;
							case LevelData.Blocker.Type.BlockerJungleHead:
								op = BlockerJungleHead;
								break;
							case LevelData.Blocker.Type.BlockerJungleTree:
								op = BlockerJungleTree;
								break;
						}
						Transform ot = (Transform)Instantiate(op);
						ot.parent = laneT;
						ot.localPosition = new Vector3(obs.position, vehiclePos, -0.2f);

						Blocker ob = ot.GetComponent<Blocker>();
						ob.id = j;	
						// Every blocker except BlockerMountainsHole registers its collider in the
						// bunny's blockers list.
						if(obs.type != LevelData.Blocker.Type.BlockerMountainsHole)
						{
							GameCtrl.Instance.bunny.blockers.Add(ob.GetComponent<Collider>());
						}
					}
				}
			}
		}

		// The finish block is indexed by style like the start block. Its transition is computed as
		// if it were a Street lane: if the last lane was Water, the finish block gets
		// transWaterBelow.
		laneT = AddBlock(finishPrefabs[(int)data.style], -1);
		gc.Add(laneT.gameObject);
		prevLaneType = AddTransition(prevLaneType, LevelData.Lane.Type.Street, laneT);
	}

	void AddVehicles(LevelData.Lane l, Transform lanet, Lane lane, List<Transform> vlist)
	{
		// The list is cleared even when the lane has no vehicles, so collectibles on such a lane
		// see an empty list.
		vlist.Clear();
		// No vehicles are made when the object is None or qty is 0 or less.
		if (l.@object != LevelData.Lane.Object.None && l.qty > 0)
		{
			Transform vp = null;
			switch (l.@object)
			{
				case LevelData.Lane.Object.Car1:
					vp = car1Prefab;
					break;
				case LevelData.Lane.Object.Car2:
					vp = car2Prefab;
					break;
				case LevelData.Lane.Object.Motorbike:
					vp = motorbikePrefab;
					break;
				case LevelData.Lane.Object.Ferrari:
					vp = ferrariPrefab;
					break;
				case LevelData.Lane.Object.Truck:
					vp = truckPrefab;
					break;
				case LevelData.Lane.Object.Train:
					vp = trainPrefab;
					break;
				case LevelData.Lane.Object.Train2:
					vp = train2Prefab;
					break;
				case LevelData.Lane.Object.Train3:
					vp = train3Prefab;
					break;
				case LevelData.Lane.Object.Train4:
					vp = train4Prefab;
					break;
				case LevelData.Lane.Object.RedCar:
					vp = redCarPrefab;
					break;
				case LevelData.Lane.Object.YellowCar:
					vp = yellowCarPrefab;
					break;
				case LevelData.Lane.Object.GreenCar:
					vp = greenCarPrefab;
					break;
				case LevelData.Lane.Object.BlueCar:
					vp = blueCarPrefab;
					break;
				case LevelData.Lane.Object.Zebra:
					vp = zebraPrefab;
					break;
				case LevelData.Lane.Object.Bull:
					vp = bullPrefab;
					break;
				case LevelData.Lane.Object.HippoS:
					vp = hippoSPrefab;
					break;
				case LevelData.Lane.Object.HippoM:
					vp = hippoMPrefab;
					break;
				case LevelData.Lane.Object.HippoL:
					vp = hippoLPrefab;
					break;
				case LevelData.Lane.Object.HippoXL:
					vp = hippoXLPrefab;
					break;
				case LevelData.Lane.Object.LogS:
					vp = logSPrefab;
					break;
				case LevelData.Lane.Object.LogM:
					vp = logMPrefab;
					break;
				case LevelData.Lane.Object.LogL:
					vp = logLPrefab;
					break;
				case LevelData.Lane.Object.LogXL:
					vp = logXLPrefab;
					break;
				case LevelData.Lane.Object.Buffalo:
					vp = Buffalo;
					break;
				case LevelData.Lane.Object.Coyote:
					vp = Coyote;
					break;
				case LevelData.Lane.Object.Horse:
					vp = Horse;
					break;
				case LevelData.Lane.Object.Horseb:
					vp = Horseb;
					break;
				case LevelData.Lane.Object.Jaguar:
					vp = Jaguar;
					break;
				case LevelData.Lane.Object.Llama:
					vp = Llama;
					break;
				case LevelData.Lane.Object.Ostrich:
					vp = Ostrich;
					break;
				case LevelData.Lane.Object.Panther:
					vp = Panther;
					break;
				case LevelData.Lane.Object.Ram:
					vp = Ram;
					break;
				case LevelData.Lane.Object.Vulture:
					vp = Vulture;
					break;
				case LevelData.Lane.Object.PinkCar:
					vp = PinkCar;
					break;
			}
			
			// positions must hold at least qty entries. Vehicles sit at z -1 and are tracked in gc
			// for Clear.
			for (int k = 0; k < l.qty; k++)
			{
				Transform vt = (Transform)Instantiate(vp);
				vt.parent = lanet;
				vt.localPosition = new Vector3(l.positions[k], vehiclePos, -1);
				gc.Add(vt.gameObject);
				
				Vehicle v = vt.gameObject.GetComponent<Vehicle>();
				v.id = k;
				v.lane = lane;
				// Left gives -1; every other direction gives 1.
				v.dir = l.direction == LevelData.Lane.Direction.Left ? -1 : 1;
				// Only a positive lane speed overrides the speed the vehicle prefab already has.
				if (l.speed > 0)
				{
					v.speed = l.speed;
				}

				vlist.Add(vt);
			}
		}	
	}

	/// <summary>
	/// Nothing is added when the type does not change. Leaving Water takes priority over entering
	/// it, and Street to Street2 in either direction gets the dirt-to-road piece; other changes add
	/// nothing. The piece is a child of the new block at local (0, 0, -2.3). The new type is always
	/// returned.
	/// </summary>
	LevelData.Lane.Type AddTransition(LevelData.Lane.Type prevLType, LevelData.Lane.Type lType, Transform parent)
	{
		if (prevLType != lType)
		{
			Transform prefab = null;
			if (prevLType == LevelData.Lane.Type.Water)
				prefab = transWaterBelow;
			else if (lType == LevelData.Lane.Type.Water)
				prefab = transWaterAbove;
			else if ( (prevLType == LevelData.Lane.Type.Street && lType == LevelData.Lane.Type.Street2) ||
					(prevLType == LevelData.Lane.Type.Street2 && lType == LevelData.Lane.Type.Street) )
				prefab = transDirtToRoad;

			if (prefab != null)
			{
				Transform tt = (Transform)Instantiate(prefab);
				tt.parent = parent;
				tt.localPosition = new Vector3(0, 0, -2.3f);
			}
		}
		return lType;
	}

	/// <summary>
	/// Places a prefab at the current length under this transform and advances length by its sprite
	/// height times the Y scale. Example: a double block with dimensions.y 64 adds 128 to length,
	/// but vehiclePos becomes 32, half the unscaled height.
	/// </summary>
	Transform AddBlock(Transform pf, int id, bool isDouble = false)
	{
		// lane
		Transform lanet = (Transform)Instantiate(pf);
		lanet.parent = transform;
		lanet.localPosition = new Vector3(0, length, 1);
		lanet.localScale = new Vector3(1, isDouble ? 2 : 1, 1);
		// Reset here so a block without a sliced sprite leaves vehiclePos at 0 instead of the
		// previous block's value.
		vehiclePos = 0;

		var s = lanet.GetComponent<tk2dSlicedSprite>();
		if (s != null)
		{
			vehiclePos = s.dimensions.y * 0.5f;
			length += s.dimensions.y * (isDouble?2:1);
		}
			
		Lane l = lanet.GetComponent<Lane>();
		if (l != null)
		{
			// Lane blocks get their index in data.lanes; start and finish blocks get -1 if they
			// carry a Lane.
			l.id = id;
		}
		
		return lanet;
	}

	void Awake()
	{
	    // Created here, so Clear and Create are only usable after Awake.
	    gc = new List<GameObject>();
	}

	/// <summary>
	/// Extends the earlier collider upward by the later collider's height while keeping its bottom
	/// edge fixed, and disables the later collider. Nothing changes if either object lacks a
	/// BoxCollider.
	/// </summary>
	protected void MergeBBox(GameObject prevGO, GameObject go)
	{
		var prevBBox = prevGO.GetComponent<Collider>() as BoxCollider;
		if (prevBBox == null)
			return;

		var bbox = go.GetComponent<Collider>() as BoxCollider;
		if (bbox == null)
			return;

		bbox.enabled = false;

		// merge bbox
		Vector3 pc = prevBBox.center;
		Vector3 pb = prevBBox.size;
		// Example: center y 32 and height 64 give a bottom of 0. Adding a 64-high box gives height
		// 128, and the new center is 0 + 64 = 64.
		float pbottom = pc.y - pb.y * 0.5f;
		pb.y += bbox.size.y;
		pc.y = pbottom + pb.y * 0.5f;
				
		prevBBox.center = pc;
		prevBBox.size = pb;
	}

	/// <summary>
	/// Shrinks the water collider's height by the bunny collider's height. The center is unchanged,
	/// so each edge moves in by half. Example: 128 - 16 leaves 112, with each edge moved 8 inward.
	/// </summary>
	protected void FixWaterBox(GameObject go)
	{
		var bbox = go.GetComponent<Collider>() as BoxCollider;
		if (bbox == null)
			return;
		BoxCollider bunnyCollider = GameCtrl.Instance.bunny.GetComponent<Collider> () as BoxCollider;

		Vector3 s = bbox.size;
		s.y -= bunnyCollider.size.y;
		bbox.size = s;
	}
}
