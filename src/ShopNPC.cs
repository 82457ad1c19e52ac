/*
 * Restarts the sprite animation whenever it stops, and opens the shop on a mouse click or when a
 * Player-tagged trigger is entered.
 */
using UnityEngine;

public class ShopNPC : MonoBehaviour {

	public ShopMenu shop;
	tk2dSpriteAnimator anim;
	// Use this for initialization
	void Start () 
	{
		anim = GetComponent<tk2dSpriteAnimator>();
		// Replaces any shop assigned in the Inspector with the menu manager's shop, cast to
		// ShopMenu.
		shop = (ShopMenu)MenuManager.Instance.shop;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(GameCtrl.IsRunning && !GameCtrl.IsPaused)
		{
			if(anim != null)
				if(!anim.Playing)
					anim.Play();
		}
	}


	void OnMouseDown()
	{
		if(GameCtrl.IsRunning && !GameCtrl.IsPaused)
		{
			shop.OpenShopInGame();
		}
	}


	/// <summary>
	/// Opens the shop even while the game is paused, unlike the click handler.
	/// </summary>
	void OnTriggerEnter (Collider other) {

		if(other.tag == "Player"){
			shop.OpenShopInGame();		
		}
	}

}
