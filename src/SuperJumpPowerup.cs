/*
 * Makes the owning bunny jump when enabled and turns itself off as soon as the bunny is back in
 * the Run state, so duration only caps a jump.
 */
using System;
using UnityEngine;

public class SuperJumpPowerup : Powerup
{
	public override PowerupType Type
	{
		get
		{
			return PowerupType.SuperJump;
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		this.owner.Jump();
	}

	protected override void UpdateStep()
	{
		if (this.owner.state == Bunny.State.Run)
		{
			base.enabled = false;
		}
	}
}
