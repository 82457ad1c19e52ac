using UnityEngine;

public class BabyMagnetPowerup : Powerup {
	public override PowerupType Type
	{
		get
		{
			return PowerupType.BabyMagnet;
		}
	}
	
	protected override void OnEnable()
	{
		base.OnEnable();
		// The flag stays on while this powerup is enabled. OnDisable clears it unless the shop
		// magnet keeps it on.
		GameCtrl.Instance.items.babyMagnet = true;
	}
	
	protected override void OnDisable()
	{
		// Switch off magnet, but only if magnet shop item is NOT active
		if(!GameCtrl.Instance.shopItems.babyMagnet)
			GameCtrl.Instance.items.babyMagnet = false;
		
		base.OnDisable();
	}
}
