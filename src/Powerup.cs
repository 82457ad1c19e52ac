/*
 * Base class for timed power-ups on a Bunny. Enabling starts a countdown of duration seconds and,
 * if immortal is set, grants immortality; disabling removes immortality and any flashing. Each
 * Update starts owner flashing once the time left crosses duration minus flashingAfter, calls
 * UpdateStep for subclasses and turns the component off at zero.
 */
using System;
using UnityEngine;

public class Powerup : MonoBehaviour
{
	public float duration = 3f;

	public float flashingAfter = 3f;

	public bool immortal;

	private float flashingBefore;

	protected Bunny owner;

	private float timeLeft;

	private float prevTimeLeft;

	private bool disableOnAwake;

	private bool flashing;

	public virtual PowerupType Type
	{
		get
		{
			return PowerupType.Disabled;
		}
	}

	private void Awake()
	{
		this.owner = base.GetComponent<Bunny>();
		// With disableOnAwake set, the OnDisable triggered by this line skips cleanup, because
		// nothing has been added yet.
		this.disableOnAwake = true;
		base.enabled = false;
		this.disableOnAwake = false;
	}

	protected virtual void OnEnable()
	{
		this.timeLeft = this.duration;
		if (this.immortal)
		{
			this.owner.AddImmortality();
		}
		// For example, duration 10 and flashingAfter 3 give a threshold of 7, so flashing starts 3
		// s in.
		this.flashingBefore = this.duration - this.flashingAfter;
	}

	protected virtual void OnDisable()
	{
		if (this.disableOnAwake)
		{
			return;
		}
		if (this.immortal)
		{
			this.owner.RemoveImmortality();
		}
		if (this.flashing)
		{
			this.flashing = false;
			this.owner.RemoveFlashing();
		}
	}

	private void Update()
	{
		if (this.timeLeft <= 0f)
		{
			base.enabled = false;
			return;
		}
		// Checking that the previous value was above the threshold makes flashing start once, on
		// the frame the threshold is crossed.
		if (this.prevTimeLeft > this.flashingBefore && this.timeLeft < this.flashingBefore)
		{
			this.owner.AddFlashing();
			this.flashing = true;
		}
		this.UpdateStep();
		this.prevTimeLeft = this.timeLeft;
		this.timeLeft -= UnityEngine.Time.deltaTime;
	}

	protected virtual void UpdateStep()
	{
	}
}
