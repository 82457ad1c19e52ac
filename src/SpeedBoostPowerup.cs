/*
 * Sets the owning bunny's speed multiplier to boost (1.2 by default) while enabled, and resets it
 * to 1 before the base cleanup runs.
 */
using System;

public class SpeedBoostPowerup : Powerup
{
	public float boost = 1.2f;

	public override PowerupType Type
	{
		get
		{
			return PowerupType.SpeedBoost;
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		this.owner.speedBoost = this.boost;
	}

	protected override void OnDisable()
	{
		this.owner.speedBoost = 1f;
		base.OnDisable();
	}
}
