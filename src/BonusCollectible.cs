/*
 * Drives one bonus collectible. Every frame its rigidbody velocity is overwritten with the bonus
 * menu's shared collectiblesSpeed, so all collectibles move together. When it is enabled with
 * animateColor set, its sprite pulses between white and animateTo, each half taking half a second.
 */
using UnityEngine;
using System.Collections;

public class BonusCollectible : MonoBehaviour
{
    public Vector3 speed;

    public bool animateColor;

    public Color animateTo;

    public tk2dSprite sprite;


    void OnEnable()
    {
        if (animateColor)
        {
            StartCoroutine(AnimateColorTo());
        }
    }

    // Update is called once per frame
    void Update()
    {
        // The velocity is set again every frame, so physics forces never build up on the
        // collectible.
        GetComponent<Rigidbody>().velocity = BonusLevelMenu.Instance.collectiblesSpeed;
    }

    IEnumerator AnimateColorTo()
    {
        float startingTime = Time.time;
        while(sprite.color != animateTo)
        {
            // Lerp clamps its factor at 1, so after 0.5 s the color equals animateTo exactly and
            // the loop ends. AnimateColorBack then starts, and the two coroutines keep handing off
            // to each other.
            sprite.color = Color.Lerp(Color.white, animateTo, (Time.time - startingTime) / .5f);
            yield return null;
        }

        StartCoroutine(AnimateColorBack());
    }

    IEnumerator AnimateColorBack()
    {
        float startingTime = Time.time;
        while (sprite.color != Color.white)
        {
            sprite.color = Color.Lerp(animateTo, Color.white, (Time.time - startingTime) / .5f);
            yield return null;
        }

        StartCoroutine(AnimateColorTo());
    }
}
