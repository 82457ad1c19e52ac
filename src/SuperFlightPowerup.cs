/*
 * Marks the owning bunny as a super rabbit for the duration of the power-up. If set, the start
 * clip plays when it begins and the end clip when it ends, both through the shared sound player's
 * AudioSource.
 */
using System;
using UnityEngine;

public class SuperFlightPowerup : Powerup
{
	public AudioClip startSound;

	public AudioClip endSound;

	public override PowerupType Type
	{
		get
		{
			return PowerupType.SuperFlight;
		}
	}

	protected override void UpdateStep()
	{
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		this.owner.IsSuperRabbit = true;
		if (this.startSound != null)
		{
			SoundPlayer.Instance.GetComponent<AudioSource>().PlayOneShot(this.startSound);
		}
	}

	protected override void OnDisable()
	{
		if (this.endSound != null)
		{
			SoundPlayer.Instance.GetComponent<AudioSource>().PlayOneShot(this.endSound);
		}
		this.owner.IsSuperRabbit = false;
		base.OnDisable();
	}
}
