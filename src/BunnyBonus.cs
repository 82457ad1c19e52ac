/*
 * Moves the bonus-level bunny. Setting Destination, while the bonus level is playing and not
 * paused, faces the sprite toward the target and starts the Move coroutine, which steps toward it
 * each frame and idles on arrival. Trigger contacts hide the touched object and report good
 * objects, bad objects and fever fruit to BonusLevelMenu.
 */
using UnityEngine;
using System.Collections;

public class BunnyBonus : MonoBehaviour
{
    public float speed;
    public ParticleSystem leaves;
    public ParticleSystem streakParticle1;
    public ParticleSystem streakParticle2;

    internal tk2dSpriteAnimator anim;

    internal tk2dSprite sprite;

    private Vector3 destination;
    public Vector3 Destination
    {
        get
        {
            return destination;
        }
        set
        {
            if (BonusLevelMenu.Instance.bonusLevelPlaying && !BonusLevelMenu.Instance.bonusLevelPause)
            {
                destination = value;
                // Stops any earlier walk so only one Move runs. The name-based Stop and Start
                // calls must use the same method name.
                StopCoroutine("Move");
                // Direction comes from the x difference alone. A target with the same x only plays
                // the idle clip, even if y differs.
                if ((destination - transform.position).x > 0f)
                {
                    sprite.scale = Vector3.one;
                    anim.Play("BonusBunny");
                    StartCoroutine("Move");
                }
                else
                    if ((destination - transform.position).x < 0f)
                    {
                        sprite.scale = new Vector3(-1f, 1f, 1f);
                        anim.Play("BonusBunny");
                        StartCoroutine("Move");
                    }
                    else
                    {
                        anim.Play("BonusBunnyIdle");
                    }
            }
        }
    }
    


    void OnEnable()
    {
        anim = GetComponent<tk2dSpriteAnimator>();
        sprite = GetComponent<tk2dSprite>();
        StopCoroutine("Move");
    }

    void Update()
    {
        // Restarts the current clip whenever it stops, so the animation never stays frozen.
        if (!anim.Playing)
        {
            anim.Play();
        }
    }

    IEnumerator Move()
    {
        // Ends on exact equality, which MoveTowards reaches on the final step. During a pause the
        // loop keeps waiting without moving.
        while (transform.position != destination)
        {
            if(!BonusLevelMenu.Instance.bonusLevelPause)
            {
                transform.position = Vector3.MoveTowards(transform.position, destination, speed * Time.deltaTime);
            }
            yield return null;
        }
        anim.Play("BonusBunnyIdle");
    }

    public void Reset()
    {
        // Cancels any walk and centres x. anim may still be unset if OnEnable has not run.
        StopAllCoroutines();
        Vector3 p = transform.position;
        p.x = 0;
        transform.position = p;
        if(anim)
        {
            anim.Play("BonusBunnyIdle");
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // Every object the bunny touches is hidden, whatever its tag.
        other.gameObject.SetActive(false);
        if(other.tag == "GoodObject")
        {
            leaves.Play();
            streakParticle1.Play();
            streakParticle2.Play();
            BonusLevelMenu.Instance.GoodObjectCollected();
        }
        else if(other.tag == "BadObject")
        {
            BonusLevelMenu.Instance.MalusCollected(other.transform.position);
        }
        else if(other.tag == "FeverFruit")
        {
            leaves.Play();
            streakParticle1.Play();
            streakParticle2.Play();
            BonusLevelMenu.Instance.FeverFruitCollected();
        }
    }
}
