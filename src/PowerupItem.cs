/*
 * Pickup marker that carries a power-up type and an id. At Start it sets its depth from its height
 * in the level, so lower items get a more negative z. For example, level length 1000 and y 200
 * give -0.8 plus z_offset.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class PowerupItem : MonoBehaviour
{
	public PowerupType type;

	public float z_offset;

	[HideInInspector]
	public int id;

	private tk2dSprite sprite;

	private BoxCollider2D coll;

	private PowerupType _type;

	public PowerupType Type
	{
		get
		{
			return this._type;
		}
		set
		{
			if (this._type != value)
			{
				this._type = value;
			}
		}
	}

	private void Awake()
	{
		this.sprite = base.GetComponent<tk2dSprite>();
		this.Type = this.type;
	}

	private void Start()
	{
		Vector3 position = base.transform.position;
		position.z = (GameCtrl.Instance.level.Length - position.y) * -0.001f + this.z_offset;
		base.transform.position = position;
	}

	private void UpdateSprite()
	{
		// The sprite name is "pickup" plus the type value plus one, so type value 0 gives
		// "pickup1".
		this.sprite.SetSprite("pickup" + ((int)(this._type + 1)).ToString());
	}
}
