/*
 * Owns every menu and switches which one is active. Start hides all of them and shows main. Call
 * stacks the current menu before showing another, SwitchTo clears that stack, and Return pops it.
 * It also routes level music by style to the shop, HUD, end-level and pause menus. Instance is set
 * in Awake, so other scripts can reach it from their Start onward.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuManager : MonoBehaviour
{
    #region Singleton
    static MenuManager instance;
    public static MenuManager Instance
    {
        get
        {
            return instance;
        }
    }
    #endregion

    /// <summary>
    /// The menus that Return can go back to, with the most recent on top.
    /// </summary>
    private Stack<Menu> callHistory = new Stack<Menu>();
    public Menu main;
    public Menu hud;
    public Menu chooseLevel;
    public Menu endLevel;
    public Menu pause;
    public Menu options;
    public Menu shop;
    public Menu gemShop;
    public Menu tutorial;
    public Menu bonusLevel;
    public Menu login;
    public Menu register;
    public Menu bonusCode;
    public Menu bonusTutorial;

    public Menu editorMain;
    public Menu editor;

    public AudioClipContainer jungleMusic;
    public AudioClipContainer cityMusic;

    void Awake()
    {
        instance = this;        
    }
    // Use this for initialization
    void Start()
    {
        main.gameObject.SetActive(false);
        hud.gameObject.SetActive(false);
        chooseLevel.gameObject.SetActive(false);
        endLevel.gameObject.SetActive(false);
        pause.gameObject.SetActive(false);
        options.gameObject.SetActive(false);
        shop.gameObject.SetActive(false);
        gemShop.gameObject.SetActive(false);
        tutorial.gameObject.SetActive(false);
        bonusLevel.gameObject.SetActive(false);
        bonusTutorial.gameObject.SetActive(false);
        login.gameObject.SetActive(false);
        register.gameObject.SetActive(false);
        bonusCode.gameObject.SetActive(false);

        // The editor menus are optional. They are touched only when editorMain is assigned.
        if (editorMain)
        {
            editorMain.gameObject.SetActive(false);
            editor.gameObject.SetActive(false);
        }

        // Every menu is already hidden by this point, so main is the only active one.
        activeMenu = main;
        activeMenu.gameObject.SetActive(true);
    }

    internal Menu activeMenu;

    public void Call(Menu menu)
    {
        // A null target is ignored, so neither the history nor the active menu changes.
        if (menu == null)
        {
            return;
        }

        // The previous menu is saved before it is hidden, so Return can restore it.
        callHistory.Push(activeMenu);
        activeMenu.gameObject.SetActive(false);
        activeMenu = menu;
        activeMenu.gameObject.SetActive(true);
    }

    public void SwitchTo(Menu menu)
    {
        if (menu == null)
        {
            return;
        }

        // Clearing the history makes the new menu a root, and CanReturn turns false.
        callHistory.Clear();
        activeMenu.gameObject.SetActive(false);
        activeMenu = menu;
        activeMenu.gameObject.SetActive(true);
    }

    public bool CanReturn
    {
        get
        {
            return callHistory.Count > 0;
        }
    }
    public void Return()
    {
        if (CanReturn)
        {
            // The current menu is hidden and the popped one becomes active. Its OnReturn receives
            // activeMenu, which by now is that same menu.
            activeMenu.gameObject.SetActive(false);
            Menu menu = callHistory.Pop();
            activeMenu = menu;
            if (menu != null)
            {
                menu.OnReturn(activeMenu);
            }
        }
    }

    public void SwitchLevelMusicTo(LevelData.Style style)
    {
        AudioClipContainer clip = null;
        // City gets cityMusic, and every other style, including any unlisted value, falls back to
        // jungleMusic.
        switch (style)
        {
            case LevelData.Style.Africa:
                clip = jungleMusic;
                break;
            case LevelData.Style.City:
                clip = cityMusic;
                break;
            case LevelData.Style.Desert:
                clip = jungleMusic;
                break;
            case LevelData.Style.Country:
                clip = jungleMusic;
                break;
            case LevelData.Style.Jungle:
                clip = jungleMusic;
                break;
            case LevelData.Style.Mountain:
                clip = jungleMusic;
                break;
            case LevelData.Style.Swamp:
                clip = jungleMusic;
                break;
            case LevelData.Style.Tropics:
                clip = jungleMusic;
                break;
            default:
                clip = jungleMusic;
                break;
        }

        shop.clip = clip;
        hud.clip = clip;
        endLevel.clip = clip;
        pause.clip = clip;
    }
}
