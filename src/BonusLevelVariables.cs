/*
 * Holds tuning values for the bonus level, including its time, star score thresholds, spawn rates
 * and fever amounts.
 */
using UnityEngine;

public class BonusLevelVariables : MonoBehaviour
{
    /// <summary>
    /// Nothing in this class assigns Instance.
    /// </summary>
    public static BonusLevelVariables Instance;
    public float levelTime = 30f;
    public int twoStarScore = 400;
    public int threeStarScore = 800;
    public float fruitFrequency = 0.3f;
    public float fruitSpeed = 500f;
    public float malusFrequency = 10f;
    public float spreadDistance = 30.0f;
    public int feverCount = 150;
    public int feverPerFruit = 3;
    public int feverPerMissingFruit = 2;
    public int feverPerMalus = 10;
    public float feverDuration = 10f;
    public float feverFruitSeconds = 0.2f;
    public float feverFruitMissingSeconds = 1f;
}
