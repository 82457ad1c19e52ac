/*
 * Moves a traffic object along its lane each frame while the game is running and not paused, wraps
 * it to the other side past edge, and flips its sprite to face dir. Like PowerupItem, it sets its
 * depth from its height in the level at Start.
 */
using UnityEngine;

public class Vehicle : MonoBehaviour
{
	public Lane lane;

	public float z_offset;

	public bool mirror;

	public float edge = 630f;

	public float dir = 1f;

	/// <summary>
	/// The number of seconds taken to cover 960 units; 0 keeps the vehicle still.
	/// </summary>
	public float speed = 10f;

	[HideInInspector]
	public int id;

	private float _speed;

	private float lastDir = 1f;

	private GameCtrl gctrl;

	private tk2dSpriteAnimator anim;

	public float Step
	{
		get
		{
			return this.dir * this._speed * UnityEngine.Time.deltaTime;
		}
	}

	private void Start()
	{
		this.anim = base.GetComponent<tk2dSpriteAnimator>();
		this.gctrl = GameCtrl.Instance;
		if (this.speed == 0f)
		{
			this._speed = 0f;
		}
		else
		{
			// For example, speed 10 gives 96 units per second, so a smaller value means a faster
			// vehicle.
			this._speed = 960f / this.speed;
		}
		this.SetDir();
		Vector3 position = base.transform.position;
		position.z = (this.gctrl.level.Length - position.y) * -0.001f + this.z_offset;
		base.transform.position = position;
	}

	private void Update()
	{
		if (this.speed == 0f)
		{
			return;
		}
		// Direction changes are checked before the pause test, so the sprite flips even while the
		// game is paused.
		if (this.dir != this.lastDir)
		{
			this.lastDir = this.dir;
			this.SetDir();
		}
		if (!GameCtrl.IsRunning || GameCtrl.IsPaused)
		{
			return;
		}
		if (this.anim != null && !this.anim.Playing)
		{
			this.anim.Play();
		}
		Vector3 position = base.transform.position;
		float step = this.Step;
		if (this.gctrl.items.slowTraffic && this.gctrl.bunny.lane == this.lane)
		{
			// Only vehicles in the bunny's lane are slowed to half speed.
			step *= 0.5f;
		}
		position.x += step;
		// With edge 630 and moving right, x 631 becomes 631 - 1260 = -629, so the vehicle comes
		// back in from the left.
		if (position.x * this.dir > this.edge)
		{
			position.x -= this.dir * this.edge * 2f;
		}
		base.transform.position = position;
	}

	private void SetDir()
	{
		Vector3 localScale = base.transform.localScale;
		// dir 1 gives a negative x scale, and mirror inverts it for art drawn facing the other
		// way.
		localScale.x = -Mathf.Abs(localScale.x) * this.lastDir;
		if (this.mirror)
		{
			localScale.x = -localScale.x;
		}
		base.transform.localScale = localScale;
	}
}
