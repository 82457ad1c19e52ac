/*
 * Turns on the shared slow-traffic flag while active. On disable, it clears the flag only if the
 * shop item for slow traffic is not owned, so that item keeps the flag on.
 */
using System;

public class SlowTrafficPowerup : Powerup
{
	public override PowerupType Type
	{
		get
		{
			return PowerupType.SlowTraffic;
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		GameCtrl.Instance.items.slowTraffic = true;
	}

	protected override void OnDisable()
	{
		if (!GameCtrl.Instance.shopItems.slowTraffic)
		{
			GameCtrl.Instance.items.slowTraffic = false;
		}
		base.OnDisable();
	}
}
