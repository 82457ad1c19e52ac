/*
 * Flags for four purchasable run boosts, which Clear turns off together.
 */
using System;

[Serializable]
public class ShopItems {
    // adjust in editor
    public bool threeSeconds;
    public bool speedBoost;
    public bool babyMagnet;
    public bool slowTraffic;

    public void Clear() {
        babyMagnet = false;
        slowTraffic = false;
        speedBoost = false;
        threeSeconds = false;
    }
}
