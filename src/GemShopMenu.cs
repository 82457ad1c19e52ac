/*
 * Shows the player's gem and social point totals and passes pack purchases to
 * PaymentManager.buyItem by product id. Both labels are refreshed on enable and straight after
 * each purchase request or invite, and Escape acts as back.
 */
using UnityEngine;

public class GemShopMenu : Menu
{
    public tk2dTextMesh
        gems,
        social;

    protected override void OnEnable()
    {
        base.OnEnable();
        setCoins();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
            OnButtonBack();
    }

    public void OnButtonBack()
    {
        Return();
    }

    void OnInvite()
    {
        setCoins();
    }

    void OnTeaCup()
    {
        PaymentManager.buyItem("com.selrodor.runbunnyrun.rbr_1000_gems");
        setCoins();
    }

    void OnTub()
    {
        PaymentManager.buyItem("com.selrodor.runbunnyrun.rbr_2000_gems");
        setCoins();
    }

    void OnCrate()
    {
        PaymentManager.buyItem("com.selrodor.runbunnyrun.rbr_5000_gems");
        setCoins();
    }

    void OnHandCart()
    {
        PaymentManager.buyItem("com.selrodor.runbunnyrun.rbr_10000_gems");
        setCoins();
    }

    void OnHugeTreasure()
    {
        PaymentManager.buyItem("com.selrodor.runbunnyrun.rbr_30000_gems");
        setCoins();
    }

    /// <summary>
    /// Reads both totals from GameCtrl on every call, so the labels show the values as they are at
    /// that moment.
    /// </summary>
    private void setCoins()
    {
        gems.text = GameCtrl.Instance.Gems.ToString();
        social.text = GameCtrl.Instance.SocialPoints.ToString();
    }
}
