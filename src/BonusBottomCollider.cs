/*
 * Hides whatever enters this trigger, then tells the bonus level menu by tag that a good object or
 * fever fruit was missed.
 */
using UnityEngine;

public class BonusBottomCollider : MonoBehaviour
{
    void OnTriggerEnter(Collider other)
    {
        other.gameObject.SetActive(false);
        if (other.tag == "GoodObject")
        {
            BonusLevelMenu.Instance.GoodObjectMissed();
        }
        else if (other.tag == "FeverFruit")
        {
            BonusLevelMenu.Instance.FeverFruitMissed();
        }
    }
}
