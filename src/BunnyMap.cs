/*
 * Animates the player marker on the level map, hopping it point by point along
 * MapMenu.Instance.points toward a chosen level. MoveToLevel picks a direction coroutine, and each
 * step picks a jump animation and flip from the offset to the next point. LevelStarting cancels
 * any hop and snaps to the destination. Init must run before the first Update, because Update
 * reads anim.
 */
using UnityEngine;
using System.Collections;

public class BunnyMap : MonoBehaviour {

    public float speed;
	/// <summary>
	/// Index into MapMenu.Instance.points of the point the marker stands on or is currently hopping
	/// to.
	/// </summary>
	public int bunnyPosition;
	public int destination;
	public Transform pivot;
	int distance = 0;
	tk2dSpriteAnimator anim;
	tk2dSprite sprite;
	private Transform nextPoint;

    public void Init() {
		anim = GetComponent<tk2dSpriteAnimator>();
		sprite = GetComponent<tk2dSprite>();
        anim.Play("f_idle");
    }
		
	void Update () 
	{
		if(!anim.Playing) {
			anim.Play();
		}
	}

	/// <summary>
	/// A positive difference hops forward and a negative one hops backward. Equal indices start
	/// nothing. Both coroutines are stopped by name first, so only one walk runs at a time.
	/// </summary>
	public void MoveToLevel(int levelIndex)
	{
		destination = levelIndex;
		distance = destination - bunnyPosition;
		if (distance > 0) {
			StopCoroutine("Backward");
			StopCoroutine("Forward");
			StartCoroutine("Forward");
		}
		else if (distance < 0) {
			distance = Mathf.Abs(distance);
			StopCoroutine("Forward");
			StopCoroutine("Backward");
			StartCoroutine("Backward");
		}
	}

	IEnumerator Forward() 
	{
		while(bunnyPosition != destination)
		{
			// The index is pre-incremented, so bunnyPosition already names the target point while
			// the hop is under way.
			nextPoint = MapMenu.Instance.points[++bunnyPosition];				
			Vector3 pos = nextPoint.position;
			pos.z = pivot.transform.position.z;

			float X = pos.x - pivot.transform.position.x;
			float Y = pos.y - pivot.transform.position.y;
			
			// Mostly vertical steps use the back or front jump when Y is beyond ±2, and otherwise
			// a side jump flipped by the sign of X. For example, X=1 and Y=5 plays b_jump
			// unflipped.
			if(Mathf.Abs(Y) > Mathf.Abs(X)){
				sprite.FlipX = false;
				if(Y > 2) {
					anim.Play("b_jump");
				} else if(Y < -2) {
					anim.Play("f_jump");
				}else {
					anim.Play("r_jump");
					sprite.FlipX = X < 0 ? true : false; 
				}
			}
			else{
				anim.Play("r_jump");
				if(X > 2) {
					sprite.FlipX = false;
				} else if(X < -2) {
					sprite.FlipX = true;				
				} else if(Y > 0) {
					anim.Play("b_jump");
				} else if(Y < 0) {
					anim.Play("f_jump");
				}
			}

			// The hop ends within 0.2 units of the point without snapping onto it. The z value
			// stays at the pivot's own z.
			while(Vector3.Distance(pivot.transform.position, pos) > 0.2f) 
			{
				pivot.transform.position = Vector3.MoveTowards(pivot.transform.position, pos, speed * Time.deltaTime);
				yield return null;
			}			
		}

		anim.Play("f_idle");

	}

	IEnumerator Backward() 
	{		
		while(bunnyPosition != destination)
		{
			nextPoint = MapMenu.Instance.points[--bunnyPosition];				
			Vector3 pos = nextPoint.position;
			pos.z = pivot.transform.position.z;

            float X = pos.x - pivot.transform.position.x;
            float Y = pos.y - pivot.transform.position.y;

            if (Mathf.Abs(Y) > Mathf.Abs(X))
            {
                sprite.FlipX = false;
                if (Y > 2)
                {
                    anim.Play("b_jump");
                }
                else if (Y < -2)
                {
                    anim.Play("f_jump");
                }
                else
                {
                    anim.Play("r_jump");
                    sprite.FlipX = X < 0 ? true : false;
                }
            }
            else
            {
                anim.Play("r_jump");
                if (X > 2)
                {
                    sprite.FlipX = false;
                }
                else if (X < -2)
                {
                    sprite.FlipX = true;
                }
                else if (Y > 0)
                {
                    anim.Play("b_jump");
                }
                else if (Y < 0)
                {
                    anim.Play("f_jump");
                }
            }

			while(Vector3.Distance(pivot.transform.position, pos) > 0.2f) 
			{
				pivot.transform.position = Vector3.MoveTowards(pivot.transform.position, pos, speed * Time.deltaTime);
				yield return null;
			}			
		}

		anim.Play("f_idle");
	}

	public void LevelStarting()
	{
        StopAllCoroutines();
        // The pivot snaps onto the destination point and bunnyPosition is made to match, so later
        // moves start from there.
        bunnyPosition = destination;
        Vector3 p = MapMenu.Instance.points[destination].position;
        pivot.transform.position = new Vector3(p.x, p.y, pivot.transform.position.z);
        anim.Play("f_idle");
	}
}
