/*
 * Controls the player bunny in the main level. Each unpaused frame, Update reads the active input
 * mode into the planar `speed` vector. UpdateStates and UpdatePos then advance the jump state
 * machine and the vertical `height`. After that the bunny is moved, clamped and tested against
 * `blockers`, drag is applied, an animation is chosen and the camera follows. Trigger callbacks
 * keep `lane`, `water` and `raft` pointing at what lies under the bunny, and they handle deaths,
 * pickups and the finish line. Immortality and flashing are nested counters: each Add call needs a
 * matching Remove call. Start must run before Reset, because Reset uses the animator that Start
 * fetches.
 */
using UnityEngine;
using System.Collections.Generic;

public class Bunny : MonoBehaviour
{
	public enum Dir { Forward, Right, Backward, Left }
	public enum State { Run, Jump, Fall, Sink, Dead }
	public enum InputType { Swipe, Joystick, Keyboard, SwipeKeyboard, JoystickKeyboard }
	public enum JumpType { Carrot, MegaCarrot, SuperCarrot, LilyPad }
	/// <summary>
	/// Indexed by (int)Dir to build animation names. Left also maps to 'r', and UpdatePos mirrors
	/// the model with a negative x scale when dir is Left.
	/// </summary>
	private static readonly char[] dirChars = new char[] {'f', 'r', 'b', 'r'};

	private const float minSpeed = 70f;
	/// <summary>
	/// Also used in Update as the lead that keeps the camera above the bunny's y.
	/// </summary>
	private const float maxSpeed = 200f;
	private const float smoothTime = 0.3f;
	/// <summary>
	/// Added to vspeed each second in UpdatePos; height and vspeed use this unit, not world units.
	/// </summary>
	private const float gravity = -9.81f;

	/// <summary>
	/// Per-axis multiplier on input deltas: y moves 1.5 times faster than x, and z is 0, so input
	/// never changes depth.
	/// </summary>
	public Vector3 speedScaleV = new Vector3(1f, 1.5f, 0f);
	public float speedScale = 5.5f;
	public float drag = 5f;
	public InputType inputType;
	public Transform model;
	public Transform shadow;

	tk2dSpriteAnimator animator;
	tk2dSlicedSprite shadowSprite;
	public Transform babyMagnetParticles;

	[HideInInspector]
	public float speedBoost = 1f;
	public State state = State.Run;
	[HideInInspector]
	public Lane lane;
	BoxCollider water;
	public GameObject raft;
	public Vehicle raftVehicle;

	float timeOnWater;
	/// <summary>
	/// Nesting counter: the bunny stays immortal until every AddImmortality has a matching
	/// RemoveImmortality.
	/// </summary>
	int _immortal;
	float flashingTime;
	/// <summary>
	/// Nesting counter like _immortal. flashingTime resets only when the first flash starts, so
	/// overlapping flashes share one blink phase.
	/// </summary>
	int _flashing;
	public HUDMenu hud;
	
	public AudioClip jumpSound;
	public AudioClip landSound;
	public AudioClip collectSound;
	public AudioClip sinkSound;
	public AudioClip[] deathSounds;
	
	bool isDead;
	bool isSuperRabbit;
	public bool IsImmortal { get { return _immortal > 0; } }
	public void AddImmortality() { _immortal++; }
	public void RemoveImmortality() { _immortal--; }
	public bool IsFlashing { get { return _flashing > 0; } }
	public void AddFlashing()
	{
		if (_flashing == 0) { flashingTime = 0f; }
		_flashing++;
	}
	public void RemoveFlashing()
	{
		if (_flashing > 0) { _flashing--; }
		// Blinking in Update may have left the model inactive, so it is shown again once the last
		// flash ends.
		if (_flashing == 0) { model.gameObject.SetActive(true); }
	}
	public bool IsFinished { get; private set; }
	public bool IsDead { get { return isDead; } private set { if (isDead != value)
		{
			isDead = value;
			shadow.gameObject.SetActive(!isDead);
		}
	} }
	public bool IsOnRaft { get { return raft != null; } }
	/// <summary>
	/// Water does not count while a raft is set, so standing on a raft over water never sinks the
	/// bunny.
	/// </summary>
	public bool IsOnWater { get { return water != null && !IsOnRaft; } }
	public bool IsSuperRabbit { get { return isSuperRabbit; } set { if (isSuperRabbit != value) {
		isSuperRabbit = value;
	} } }
	
		
	Rect screenRect;
	Vector3 screenScale;
	/// <summary>
	/// Colliders that stop the bunny. They are tested in Update on every move outside the Jump
	/// state, and again on landing in UpdateStates.
	/// </summary>
	public System.Collections.Generic.List<Collider>blockers;
	
	string lastAnim = string.Empty;
	
	Bounds bunnyBounds;
	
	/// <summary>
	/// Planar velocity in world units per second. Input writes or adds to it, drag decays it, and
	/// at death it becomes the sideways knockback.
	/// </summary>
	public Vector3 speed = Vector3.zero;
	JumpType jumpType;
	Dir dir;
	/// <summary>
	/// Offset from the bunny's position to the centre of bunnyBounds for the blocker tests in
	/// Update.
	/// </summary>
	public Vector3 colliderPosition;

	// Use this for initialization
	void Start()
	{
		animator = model.GetComponent<tk2dSpriteAnimator>();
		shadowSprite = shadow.GetComponent<tk2dSlicedSprite>();
		screenRect = new Rect(0f, 0f, Screen.width, Screen.height);
		Reset();
		// screenScale maps device pixels to a 1024x768 reference. On a 2048x1536 screen it is
		// (0.5, 0.5), so swipe speed does not depend on resolution. A zero screen size falls back
		// to the reference size.
		float scw = (Screen.width > 0) ? Screen.width : 1024;
		float sch = (Screen.height > 0) ? Screen.height : 768;
		screenScale = new Vector3(1024f / scw, 768f / sch, 1f);
		// Only the size is stored here; the centre is set before each intersection test.
		bunnyBounds.size = GetComponent<Collider>().bounds.size;
		blockers = new List<Collider>();
	}
	
	float height;
	float vspeed;
						
	/// <summary>
	/// Setting this writes the value straight to the model's local y, but UpdatePos rewrites the
	/// model position from `height` every frame.
	/// </summary>
	public float Height {
		get { return height; }
		set {
			if (height != value) {
				height = value;
				
				Vector3 pos = model.localPosition;
				pos.y = height;
				model.localPosition = pos;
			}
		}
	}
	public float VSpeed { get { return vspeed; } }
	
	/// <summary>
	/// Acts only in the Run state. The starting vspeed depends on jumpType. For Carrot, 6.5 against
	/// gravity 9.81 rises for about 0.66 s to a height of about 2.15. UpdateStates switches to Fall
	/// once vspeed turns negative, and back to Run on landing.
	/// </summary>
	public void Jump()
	{
		if (state == State.Run)
		{
			state = State.Jump;
			switch (jumpType)
			{
			case JumpType.Carrot:
				vspeed = 6.5f;
				break;
			case JumpType.MegaCarrot:
				vspeed = 13f;
				break;
			case JumpType.SuperCarrot:
				vspeed = 26f;
				break;
			case JumpType.LilyPad:
				Debug.Log("LilypadJump");
				vspeed = 3.25f;
				break;
			}
			SoundPlayer.Instance.GetComponent<AudioSource>().PlayOneShot(jumpSound);
		}
	}
	
	
	#region Input Functions
	public float KeyboardSpeed;
	float keyboardX;
	float keyboadY;

	/// <summary>
	/// Replaces speed rather than adding to it. The delta length is capped at 30, then multiplied
	/// by 3. For example, a full vertical axis with KeyboardSpeed 50 gives 50, capped to 30, times
	/// 3 = 90; then (0, 90) scaled by speedScaleV and 5.5 gives a y speed of 742.5. The local
	/// `speed` hides the field, hence `this.speed`.
	/// </summary>
	void InputKeyboard()
	{
		keyboadY = Input.GetAxis("Vertical") * KeyboardSpeed;
		keyboardX = Input.GetAxis("Horizontal") * KeyboardSpeed;

		if (keyboadY != 0 || keyboardX != 0)
		{
			Vector3 touchDelta = new Vector3(keyboardX, keyboadY, 0f);
			float speed = Mathf.Min(touchDelta.magnitude, 30f) * 3f;
			touchDelta.Normalize();
			this.speed = Vector3.Scale(touchDelta * speed, speedScaleV) * (speedScale * speedBoost);
			if (GameCtrl.Instance.items.speedBoost) { this.speed *= 1.25f; };
		}
	}
	
	
	Vector3 lastMousePos;
	bool mousePressed;
	/// <summary>
	/// Mouse input controlled by a variable speed joystick displayed on the screen.<br />
	/// One end of the joystick is placed where the mouse button was pressed.<br />
	/// Each frame the other end of the joystick is set under the current mouse position.
	/// </summary>
	void InputMouse()
	{
		if (!screenRect.Contains(Input.mousePosition))
		{
			hud.EndMove();
			return;
		}
		
		if (Input.GetMouseButton(0))
		{
			if (!mousePressed)
			{
				mousePressed = true;
				lastMousePos = Input.mousePosition;
				hud.StartMove(lastMousePos);
			}
		}
		else if (mousePressed)
		{
			hud.EndMove();
			mousePressed = false;
		}
		
		if (mousePressed)
		{
			Vector3 tpos = Input.mousePosition;
			hud.MoveTo(tpos);
			
			// The delta is measured from the press point, not from the last frame. Holding the
			// pointer still away from that point therefore keeps a steady speed, like a joystick.
			Vector3 touchDelta = tpos - lastMousePos;
			float speed = Mathf.Min(touchDelta.magnitude, 30f) * 3f;
			touchDelta.Normalize();
			
			this.speed = Vector3.Scale(touchDelta * speed, speedScaleV) * (speedScale * speedBoost);
			if (GameCtrl.Instance.items.speedBoost) { this.speed *= 1.25f; };
		}
	}
	
	/// <summary>
	/// Touch input controlled as a mouse swipe on the screen.<br />
	/// The speed is computed from swipe <b>speed</b>, rather than range. This means the faster you swipe, the farther the bunny jumps.
	/// </summary>
	void InputMouseSwipe()
	{
		// Hides the joystick HUD every frame, because this mode draws none.
		hud.EndMove();
		if (!screenRect.Contains(Input.mousePosition))
		{
			return;
		}
		
		if (Input.GetMouseButton(0))
		{
			if (!mousePressed)
			{
				mousePressed = true;
				lastMousePos = Input.mousePosition;
			}
		}
		else
		{
			mousePressed = false;
		}
		
		if (mousePressed)
		{
			Vector3 tpos = Input.mousePosition;
			
			Vector3 touchDelta = tpos - lastMousePos;
			// The origin moves every frame, so each delta is that frame's movement. It is added to
			// speed, and the faster the swipe, the larger the speed that drag in Update must wear
			// down.
			lastMousePos = tpos;
			
			var add = Vector3.Scale(touchDelta, speedScaleV) * (speedScale * speedBoost) * 1.2f;
			if (GameCtrl.Instance.items.speedBoost) { add *= 1.25f; };
			speed += add;
		}
	}
	
	/// <summary>
	/// Another method of movement through touch input. This time you can have multiple fingers on the
	/// screen, and while one finger is active the others will be ignored. If the active finger is lifted,
	/// another finger may take its place.
	/// <br />
	/// This and the next movement type (single finger swipe) are best suiting any touch phone device.
	/// </summary>
	Vector3 lastTouchPos;
	int touchId;
	void InputTouch()
	{
		if (Input.touchCount > 0)
		{
			// A touchId below 0 means no finger is tracked. The first finger in its Began phase is
			// adopted, and its start point becomes the joystick origin.
			if (touchId < 0)
			{
				foreach (Touch touch in Input.touches)
				{
					if (touch.phase == TouchPhase.Began)
					{
						touchId = touch.fingerId;
						lastTouchPos = touch.position;
						hud.StartMove(lastTouchPos);
						break;
					}
				}
			}
			
			foreach (Touch touch in Input.touches)
			{
				if (touch.fingerId == touchId)
				{
					// When the tracked finger lifts, tracking is released, so another finger can
					// take over next frame.
					if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
					{
						touchId = -1;
						hud.EndMove();
					}
					else
					{
						Vector3 tpos = touch.position;
						hud.MoveTo(tpos);
						
						Vector3 touchDelta = tpos - lastTouchPos;
						float speed = Mathf.Min(touchDelta.magnitude, 30f) * 3f;
						touchDelta.Normalize();
						
						this.speed = Vector3.Scale(touchDelta * speed, speedScaleV) * (speedScale * speedBoost);
						if (GameCtrl.Instance.items.speedBoost) { this.speed *= 1.25f; };
					}
					// Stops after the tracked finger, so other fingers never change speed.
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// This is the best tuned up and final touch input method.
	/// </summary>
	void InputTouchSwipe()
	{
		// Only the first touch is read, and only in its Moved phase.
		hud.EndMove();
		if (Input.touchCount > 0)
		{
			var touch = Input.touches[0];
			switch(touch.phase)
			{
			case TouchPhase.Moved:
				if (touch.deltaTime > 0f)
				{
					// deltaPosition is scaled to the reference resolution. It is then multiplied
					// by Time.deltaTime / touch.deltaTime to turn touch movement into this frame's
					// share. For example, a touch step over 0.033 s during a 0.016 s frame adds
					// about half its delta. The deltaTime > 0 check avoids dividing by zero.
					var add = Vector3.Scale(Vector3.Scale((Vector3)touch.deltaPosition, screenScale) * Time.deltaTime / touch.deltaTime, speedScaleV) * (speedScale * speedBoost);
					if (GameCtrl.Instance.items.speedBoost) { add *= 1.25f; };
					speed += add;
				}
				break;
			}
		}
	}
	#endregion Input Functions
	
	
	
	
	void Update()
	{
		// Runs before the pause check, so the magnet particles match the item even while paused.
		babyMagnetParticles.gameObject.SetActive(GameCtrl.Instance.items.babyMagnet);
		
		if (!GameCtrl.IsRunning || GameCtrl.IsPaused) { return; }
		
		UpdateStates();
		UpdatePos();
		
		if (!IsDead)
		{
			if (IsOnWater && !IsImmortal)
			{
				// The bunny drowns once it has been on open water for over 0.1 s. State becomes
				// Sink, the bunny is marked dead and speed is stopped. timeOnWater grows after the
				// test, so the first frame on water always counts as 0.
				if (timeOnWater > 0.1f) //wait only 100ms to sink
				{
					state = State.Sink;
					
					SoundPlayer.Instance.GetComponent<AudioSource>().PlayOneShot(sinkSound);
					IsDead = true;
					int rnd = Random.Range(0, deathSounds.Length);
					SoundPlayer.Instance.GetComponent<AudioSource>().PlayOneShot(deathSounds[rnd]);
					
					speed = Vector3.zero;
					animator.Play("splash");
				}
				
				timeOnWater += Time.deltaTime;
			}
			else
			{
				timeOnWater = 0;
			}
			
			if (IsFlashing)
			{
				flashingTime += Time.deltaTime;
				// Blinks five times a second. The model is visible in the second half of each 0.2
				// s cycle. For example, flashingTime 0.13 gives 0.65, which is visible.
				float fVal = ((flashingTime * 5f) % 1f);
				model.gameObject.SetActive(fVal > 0.5f);
			}
			
			// Joystick and JoystickKeyboard both fall to the default and use InputTouch.
			switch (inputType)
			{
				case InputType.Swipe:
				case InputType.SwipeKeyboard:
					InputTouchSwipe();
					break;
				case InputType.Keyboard:
					break;
				default:
					InputTouch();
					break;
			}
			// Keyboard, SwipeKeyboard and JoystickKeyboard also take the arrow keys.
			if (inputType >= InputType.Keyboard)
				InputKeyboard();
		}

		Level level = GameCtrl.Instance.level;

		Vector3 pos = transform.position;
		// Movement is applied even when dead, so the knockback set by BunnyDied still carries the
		// body.
		pos += speed * Time.deltaTime;
		
		// On a raft, while running and not a super rabbit, the raft's Step is added and x is
		// clamped to the raft's bounds so the bunny rides along.
		if (IsOnRaft && state == State.Run && !IsSuperRabbit && raftVehicle != null)
		{
			Bounds rb = raft.GetComponent<Collider>().bounds;
			pos.x = Mathf.Clamp(pos.x + raftVehicle.Step, rb.min.x, rb.max.x);
		}
		
		if (!IsDead)
		{
			// The side limit applies only while alive, which lets the death knockback carry the
			// bunny past it.
			pos.x = Mathf.Clamp(pos.x, -450f, 450f);
		}
		
		pos.y = Mathf.Clamp(pos.y, 0f, level.Length - 256f);
		// Depth comes from y so that objects higher up are drawn behind. With level.Length 5000
		// and y 1000, z is -4. Collectible uses the same formula.
		pos.z = (GameCtrl.Instance.level.Length - pos.y) * -0.001f;
		
		bool canMove = true;
		// Only the Jump state skips blockers. A Fall is tested again here, and on landing in
		// UpdateStates.
		if (state != State.Jump)
		{
			for (int i = 0; i < blockers.Count; i++)
			{
				bunnyBounds.center = pos + colliderPosition;
				// Any overlapping blocker cancels the whole move for this frame and stops the
				// bunny.
				if (bunnyBounds.Intersects(blockers[i].bounds))
				{
					canMove = false;
					speed = Vector3.zero;
				}
			}
		}
		
		if (canMove)
		{
			transform.position = pos;
		}
		
		if (IsDead) { return; }
		
		// Speed decays in proportion to itself. With drag 5 at 60 fps, about 8.3% is lost each
		// frame.
		speed -= speed * (drag * Time.deltaTime);
		
		float speedXoZMagnitude = speed.magnitude;
		// Speeds below 5 snap to zero so the bunny does not keep drifting. The magnitude includes
		// every component, despite the variable's name.
		if (speedXoZMagnitude < 5f)
		{
			speed = Vector3.zero;
			speedXoZMagnitude = 0f;
		}
		
		TestRaft();
		if (IsFinished) { return; }
		
		string anim = string.Empty;
		if (IsSuperRabbit)
		{
			Vector2 dir2 = (Vector2)speed.normalized;
			// The heading is measured clockwise from +y. For example, speed (1, 1) gives 45
			// degrees, sector 1 and "s1_jump"; speed (0, -1) gives 180 degrees and sector 4.
			float angle = 90f - (Mathf.Atan2(dir2.y, dir2.x) * Mathf.Rad2Deg);
			if (angle < 0f) { angle = 360f +angle; }
			angle = (angle / 360f) * 8f;
			// Maps the heading to one of eight 45-degree sectors clockwise from up; taking % 8
			// after rounding folds angles near 360 back to 0, so the index stays within 0..7.
			int ang = Mathf.RoundToInt(angle) % 8;
			anim = "s" + ang + "_jump";
		}
		else
		if (speedXoZMagnitude > 20f)
		{
			// The dominant axis sets the facing: positive y means Backward, negative y Forward,
			// and x picks Right or Left.
			if (Mathf.Abs(speed.x) < Mathf.Abs(speed.y))
			{
				dir = speed.y > 0 ? Dir.Backward : Dir.Forward;
			}
			else
			{
				dir = speed.x > 0 ? Dir.Right : Dir.Left;
			}
			anim = dirChars[(int)dir] + "_jump";
		}
		else
		{
			// Below the run threshold the bunny idles in the last facing it had.
			anim = dirChars[(int)dir] + "_idle";
		}
		
		// The clip is started only when it is not already playing, so a running clip is not
		// restarted every frame.
		if (!animator.IsPlaying(anim))
		{
			lastAnim = anim;
			animator.Play(lastAnim);
		}
		
		//adjust the camera
		float TOP = level.Length + level.transform.position.y - 384f;
		// The camera follows the bunny's y plus maxSpeed. It is clamped 384 units (half the 768
		// reference height) inside each end of the level, so the view never passes the level's
		// ends.
		float BOTTOM = level.transform.position.y + 384f;
		Transform gameCamera = Camera.main.transform;
		Vector3 cPos = gameCamera.position;
		cPos.y = Mathf.Clamp(pos.y + maxSpeed, BOTTOM, TOP);
		gameCamera.position = cPos;
	}
	
	void UpdateStates()
	{
		switch (state)
		{
		case State.Run:
			break;
		case State.Jump:
			if (vspeed < 0f) { state = State.Fall; }
			break;
		case State.Fall:
			// Landing: if the bunny comes down overlapping a blocker it dies there. Otherwise it
			// returns to Run, and the next jump is allowed again.
			if (height <= 0f)
			{
				//LANDED!
				Collider blocker = null;
				
				for (int i = 0; i < blockers.Count; i++)
				{
					bunnyBounds.center = transform.position;
					if (bunnyBounds.Intersects(blockers[i].bounds))
					{
						blocker = blockers[i];
					}
				}
				
				if (blocker)
				{
					BunnyDied(blocker.transform.position);
				}
				else
				{
					height = 0f;
					state = State.Run;
					SoundPlayer.Instance.GetComponent<AudioSource>().PlayOneShot(landSound);
				}
			}
			break;
		case State.Sink:
			break;
		case State.Dead:
			//do nothing, bunny is dead
			break;
		default:
			break;
		}
	}
	
	void UpdatePos()
	{
		height += vspeed * Time.deltaTime;
		vspeed += gravity * Time.deltaTime;
		// Hitting the ground reverses and halves vspeed, giving a small bounce. For example, -6.5
		// becomes 3.25. Any rebound below 0.5 is stopped.
		if (height < 0f) //enforce ground-level collision
		{
			height = 0f;
			vspeed *= -0.5f;
			if (vspeed < 0.5f) { vspeed = 0f; }
		}
		
		// scale runs from 0 on the ground to 1 at height 2.2. The model grows up to three times
		// its size, and the shadow grows and fades from 0.75 to 0.25 alpha. At height 1.1 this
		// gives scale 0.5, mScale 2 and alpha 0.5.
		float scale = Mathf.Clamp01(height / 2.2f);
		float dirSc = dir == Dir.Left ? -1f : 1f;
		float mScale = (1f + scale * 2f);
		model.localScale = new Vector3(mScale * dirSc, mScale, 1f);
		// Height is drawn as a local offset of 100 world units per unit of height.
		model.localPosition = new Vector3(0, height * 100f, 0);
		
		shadow.localScale = new Vector3(mScale, mScale, 1f);
		Color c = shadowSprite.color;
		c.a = Mathf.Lerp(0.75f, 0.25f, scale);
		shadowSprite.color = c;
	}
	
	void OnTriggerEnter(Collider other)
	{
		Debug.Log("OnTriggerEnter "+other);
		switch (other.tag)
		{
		case "Obstacle":
			// A height of 0.5 or more counts as airborne. An airborne bunny passes over obstacles
			// and cannot take collectibles or powerups.
			if (!IsDead && !IsImmortal && height < 0.5f)
			{
				BunnyDied(other.transform.position);
			}
			break;
		case "Road":
			ChooseLane(other as BoxCollider);
			break;
		case "Water":
			ChooseWater(other as BoxCollider);
			break;
		case "Raft":
			ChooseRaft(other as BoxCollider);
			break;
		case "Collectible":
			if (height < 0.5f)
			{
				GetCollectible(other);
			}
			break;
		case "Powerup":
			if (height < 0.5f)
			{
				GetPowerup(other);
			}
			break;
		case "Finish":
			// The finish counts only when every collectible has been gathered.
			if (GameCtrl.Instance.GetCollect == GameCtrl.Instance.NumCollect)
			{
				IsFinished = true;
				animator.Play("Victory");
			}
			break;
		case "ShopNPC":
			hud.EndMove();
			break;
		}
	}
	
	void GetPowerup(Collider other)
	{
		// Powerup behaviours are components on the bunny itself, and enabling one activates it.
		// jumpType is set before the enabled check.
		PowerupItem powerupItem = other.GetComponent<PowerupItem>();
		
		if (powerupItem != null)
		{
			MonoBehaviour powerup = null;
			switch (powerupItem.Type)
			{
			case PowerupType.SpeedBoost:
				powerup = GetComponent<SpeedBoostPowerup>();
				break;
			case PowerupType.SuperJump:
				powerup = GetComponent<SuperJumpPowerup>();
				jumpType = JumpType.Carrot;
				break;
			case PowerupType.MegaCarrot:
				powerup = GetComponent<SuperJumpPowerup>();
				jumpType = JumpType.MegaCarrot;
				break;
			case PowerupType.SuperCarrot:
				powerup = GetComponent<SuperJumpPowerup>();
				jumpType = JumpType.SuperCarrot;
				break;
			case PowerupType.SuperFlight:
				powerup = GetComponent<SuperFlightPowerup>();
				break;
			case PowerupType.BabyMagnet:
				powerup = GetComponent<BabyMagnetPowerup>();
				break;
			case PowerupType.SlowTraffic:
				powerup = GetComponent<SlowTrafficPowerup>();
				break;
			default:
				break;
			}
			
			// The pickup is destroyed only if its behaviour exists and was idle. While that kind
			// is already active, the pickup stays, and OnTriggerStay retries each step.
			if (powerup != null && powerup.enabled == false)
			{
				powerup.enabled = true;
				Destroy(other.gameObject);
			}
		}
	}
	
	void GetCollectible(Collider other)
	{
		Collectible collectible = other.GetComponent<Collectible>();

		if (collectible != null)
		{
			// Counted before the pickup is destroyed, so GameCtrl's totals include it for the
			// finish check.
			GameCtrl.Instance.CollectItem();
			
			switch (collectible.type)
			{
			case Collectible.Type.Mandatory:
				break;
			case Collectible.Type.Once:
				break;
			case Collectible.Type.Complex:
				break;
			}
			
			Destroy(other.gameObject);
			SoundPlayer.Instance.GetComponent<AudioSource>().PlayOneShot(collectSound);
		}
	}
	
	
	/// <summary>
	/// Repeats the enter checks for each physics step of overlap, so lane, water and raft stay
	/// current while the bunny moves inside a collider. Collectibles are not taken here.
	/// </summary>
	void OnTriggerStay(Collider other)
	{
		if (other.tag == "Obstacle")
		{
			if (!IsDead && !IsImmortal && height < 0.5f)
			{
				BunnyDied(other.transform.position);
			}
		}
		else if (other.tag == "Road")
		{
			ChooseLane(other as BoxCollider);
		}
		else if (other.tag == "Water")
		{
			ChooseWater(other as BoxCollider);
		}
		else if (other.tag == "Raft")
		{
			ChooseRaft(other as BoxCollider);
		}
		else if (other.tag == "Collectible")
		{
		}
		else if (other.tag == "Powerup" && height < 0.5f)
		{
			GetPowerup(other);
		}
	}
	
	void OnTriggerExit(Collider other)
	{
		if (other.tag == "Road")
		{
			lane = null;
		}
		else if (other.tag == "Water")
		{
			water = null;
		}
		else if (other.tag == "Raft")
		{
			// Cleared only when it is the raft currently ridden, so leaving a neighbouring raft
			// keeps the current one.
			if (raft != null && raft == other.gameObject)
			{
				raft = null;
				raftVehicle = null;
			}
		}
		else if (other.tag == "LilypadBorder")
		{
			// Crossing a lily pad border forces the low lily-pad jump. Jump ignores this unless
			// the bunny is running.
			jumpType = JumpType.LilyPad;
			Jump();
		}
	}
	
	#region Runner Actions
	public void Reset ()
	{
		state = State.Run;
		speed = Vector3.zero;
		// UpdatePos at the end rebuilds the model's scale, position and shadow from the zeroed
		// height.
		height = 0f;
		vspeed = 0f;
		timeOnWater = 0f;
		water = null;
		raft = null;
		raftVehicle = null;
		IsFinished = false;
		IsDead = false;
		transform.position = new Vector3(0f, 0f, 0.5f);
		model.transform.localScale = Vector3.zero;
		animator.Play("b_idle");
		// With no finger tracked, InputTouch adopts the next new touch.
		touchId = -1;
		hud.EndMove();
		UpdatePos();
	}
	
	public void StartRun ()
	{
		// Adopts a finger already touching when the run starts, so that touch can steer straight
		// away. The joystick HUD appears only in Joystick mode.
		foreach (Touch touch in Input.touches)
		{
			if (touch.phase == TouchPhase.Began)
			{
				touchId = touch.fingerId;
				lastTouchPos = touch.position;
				if (inputType == InputType.Joystick)
				{
					hud.StartMove(lastTouchPos);
				}
				break;
			}
		}
	}
	#endregion Runner Actions
	
	/// <summary>
	/// Sets the lane just under the bunny.
	/// </summary>
	void ChooseLane(BoxCollider box)
	{
		// The ray starts 20 units toward -z and runs 100 units along +z. It therefore tests
		// whether the collider lies under the bunny's x,y at any depth, rather than just
		// overlapping its edge. ChooseWater, ChooseRaft and TestRaft use the same ray.
		Ray ray = new Ray(transform.position + new Vector3(0f, 0f, -20f), Vector3.forward);
		RaycastHit hit;
		if (box.Raycast(ray, out hit, 100f))
		{
			lane = box.GetComponent<Lane>();
		}
	}
	void ChooseWater(BoxCollider box)
	{
		Ray ray = new Ray(transform.position + new Vector3(0f, 0f, -20f), Vector3.forward);
		RaycastHit hit;
		if (box.Raycast(ray, out hit, 100f))
		{
			water = box;
			lane = box.GetComponent<Lane>();
		}
	}
	void ChooseRaft(BoxCollider box)
	{
		Ray ray = new Ray(transform.position + new Vector3(0f, 0f, -20f), Vector3.forward);
		RaycastHit hit;
		if (box.Raycast(ray, out hit, 100f))
		{
			raft = box.gameObject;
			raftVehicle = box.GetComponent<Vehicle>();
		}
	}
	void TestRaft()
	{
		// Clears water or raft once the point under the bunny has left them, even while the
		// trigger still overlaps.
		if (water != null)
		{
			Ray ray = new Ray(transform.position + new Vector3(0f, 0f, -20f), Vector3.forward);
			RaycastHit hit;
			if (!water.Raycast(ray, out hit, 100f))
			{
				water = null;
			}
		}
		
		if (raft != null)
		{
			Ray ray = new Ray(transform.position + new Vector3(0f, 0f, -20f), Vector3.forward);
			RaycastHit hit;
			if (!raft.GetComponent<Collider>().Raycast(ray, out hit, 100f))
			{
				raft = null;
				raftVehicle = null;
			}
		}
	}
	
	void BunnyDied(Vector3 deathPos)
	{
		state = State.Dead;
		IsDead = true;
		int rnd = Random.Range(0, deathSounds.Length);
		SoundPlayer.Instance.GetComponent<AudioSource>().PlayOneShot(deathSounds[rnd]);
		
		// Mathf.Sign makes dir +1 or -1, so the bunny faces and is thrown away from the point that
		// killed it. The 1000-unit knockback is not decayed, because Update returns before drag
		// while dead.
		float dir = Mathf.Sign(transform.position.x - deathPos.x);
		Vector3 p_scale = model.localScale;
		p_scale.x = Mathf.Abs(p_scale.x) * dir;
		model.localScale = p_scale;
		
		animator.Play("death");
		speed = new Vector3(dir * 1000f, 0f, 0f);
		vspeed = 6.5f;
	}
}
