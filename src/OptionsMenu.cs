/*
 * Options screen for sound, music, input type, speed and drag. It reads the current values from
 * GameCtrl when it opens, and it writes changes straight to GameCtrl's bunny and static flags. The
 * Back button stores the input type under PlayerPrefs "InputType" and then returns to the previous
 * menu. Sound and music toggles are saved to PlayerPrefs as they change.
 */
using UnityEngine;

public class OptionsMenu : Menu {

    public AudioSource sound;
    public tk2dSprite spriteSound;
    public tk2dSprite spriteMusic;
    public tk2dTextMesh speedText;
    public tk2dTextMesh dragText;
    public tk2dUIScrollbar speedScroll;
    public tk2dUIScrollbar dragScroll;
    public tk2dTextMesh inputText;

    /// <summary>
    /// Aligns both mute states and button sprites with GameCtrl's static Sound and Music flags.
    /// </summary>
    public void Init()
    {
        sound.mute = !GameCtrl.Sound;
        spriteSound.SetSprite(sound.mute ? "bt_sound_off" : "bt_sound_on");

        music.mute = !GameCtrl.Music;
        spriteMusic.SetSprite(music.mute ? "bt_sound_off" : "bt_sound_on");
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        GameCtrl game = GameCtrl.Instance;
        if (game != null)
        {
            // This reverses the scroll mappings in OnScrollSpeed and OnScrollDrag. For example,
            // speedScale 5.5 gives (5.5-1)/9 = 0.5, and drag 10 gives 0.5.
            speedScroll.Value = (game.bunny.speedScale - 1f) / 9f;
            dragScroll.Value = game.bunny.drag / 20f;
        }

        switch (GameCtrl.Instance.bunny.inputType)
        {
            case Bunny.InputType.Swipe:
                inputText.text = "Swipe";
                break;
            case Bunny.InputType.Joystick:
                inputText.text = "Joystick";
                break;
            case Bunny.InputType.Keyboard: 
                inputText.text = "Keyboard";
                    break;
            case Bunny.InputType.SwipeKeyboard:
                    inputText.text = "Swipe/Keyboard";
                    break;
            case Bunny.InputType.JoystickKeyboard:
                    inputText.text = "Joystick/Keyboard";
                    break;
        }
        // Commit rebuilds the tk2d text after the label change.
        inputText.Commit();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnButtonBack();
        }
    }

    public void OnButtonBack()
    {
        // The enum value is saved under the same name the label shows, without the slash.
        switch (GameCtrl.Instance.bunny.inputType)
        {
            case Bunny.InputType.Swipe:
                PlayerPrefs.SetString("InputType", "Swipe");
                break;
            case Bunny.InputType.Joystick:
                PlayerPrefs.SetString("InputType", "Joystick");
                break;
            case Bunny.InputType.Keyboard:
                PlayerPrefs.SetString("InputType", "Keyboard");
                break;
            case Bunny.InputType.SwipeKeyboard:
                    PlayerPrefs.SetString("InputType", "SwipeKeyboard");
                    break;
            case Bunny.InputType.JoystickKeyboard:
                    PlayerPrefs.SetString("InputType", "JoystickKeyboard");
                    break;
        }

        Return();
    }
    public void OnChangeInput()
    {
        Bunny.InputType inputType =  GameCtrl.Instance.bunny.inputType;
        // Only Swipe switches to Joystick. Every other type, including the keyboard combinations,
        // goes back to Swipe.
        switch(inputType)
        {
            case Bunny.InputType.Swipe:
                inputText.text = "Joystick";
                GameCtrl.Instance.bunny.inputType = Bunny.InputType.Joystick;
                break;        
            default:
                inputText.text = "Swipe";
                GameCtrl.Instance.bunny.inputType = Bunny.InputType.Swipe;
                break;
        }

        inputText.Commit();
    }

    public void OnButtonSound()
    {
        if (sound != null)
        {
            // Mute is the inverse of the stored flag. PlayerPrefs "Sound" holds 1 when sound is on
            // and 0 when it is muted.
            sound.mute = !sound.mute;
            spriteSound.SetSprite(sound.mute ? "bt_sound_off" : "bt_sound_on");
            GameCtrl.Sound = !sound.mute;
            PlayerPrefs.SetInt("Sound", sound.mute?0:1);
        }
    }

    public void OnButtonMusic()
    {
        if (music != null)
        {
            music.mute = !music.mute;
            spriteMusic.SetSprite(music.mute ? "bt_sound_off" : "bt_sound_on");
            GameCtrl.Music = !music.mute;
            PlayerPrefs.SetInt("Music", music.mute ? 0 : 1);
        }
    }

    public void OnScrollSpeed()
    {
        // A scroll value of 0.5 shows "Speed: 50" and sets speedScale to 1 + 0.5*9 = 5.5, so the
        // range is 1 to 10.
        speedText.text = string.Format("Speed: {0:F0}", speedScroll.Value * 100);
        speedText.Commit();
        GameCtrl.Instance.bunny.speedScale = 1f + speedScroll.Value * 9f;
    }

    public void OnScrollDrag()
    {
        dragText.text = string.Format("Drag: {0:F0}", dragScroll.Value * 100);
        dragText.Commit();
        // Drag ranges from 0 to 20. For example, 0.25 shows "Drag: 25" and sets drag to 5.
        GameCtrl.Instance.bunny.drag = dragScroll.Value * 20f;
    }
}
