/*
 * Runs the in-game HUD: each frame it shows collected versus total items, opens the pause menu on
 * Escape, and places an on-screen dpad and knob from screen positions passed to StartMove, MoveTo
 * and EndMove. OnEnable hides the dpad and finger hints, and the first frame GameCtrl reports
 * running, Update turns off the animator and hides the fingers.
 */
using UnityEngine;

public class HUDMenu : Menu
{
    public tk2dTextMesh itemsText;
    public Transform dpad;
    public Transform knob;
    public Transform leftFinger;
    public Transform rightFinger;

    private bool isRunning = false;
    private Animator animator;

    private void Awake()
    {
        animator = GetComponent<Animator>();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        EndMove();
        dpad.gameObject.SetActive(false);
        leftFinger.gameObject.SetActive(false);
        rightFinger.gameObject.SetActive(false);

        isRunning = false;
        // The animator plays only when level 0 is selected.
        if ((animator != null) && (GameCtrl.Instance != null))
            animator.enabled = (GameCtrl.Instance.selectedLevel == 0);
    }

    public override void OnReturn(Menu menu)
    {
        base.OnReturn(menu);
        // Coming back from a called menu, such as pause, resumes the game.
        GameCtrl.IsPaused = false;
    }

    private void OnPauseButton()
    {
        GameCtrl.IsPaused = true;
        Call(menuManager.pause);
    }

    public void FinishMenu()
    {
        SwitchTo(menuManager.endLevel);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
            OnPauseButton();

        if (itemsText != null)
        {
            itemsText.text = string.Format("{0}/{1}", 
                GameCtrl.Instance.GetCollect, GameCtrl.Instance.NumCollect);
            itemsText.Commit();
        }

        // isRunning latches, so this block runs once per enable; OnEnable resets it.
        if (!isRunning && GameCtrl.IsRunning)
        {
            isRunning = true;
            animator.enabled = false;
            leftFinger.gameObject.SetActive(false);
            rightFinger.gameObject.SetActive(false);
        }
    }

    private Vector3 ScreenToLocal(Vector3 pos)
    {
        // Scales screen pixels to a 960x640 space, so x=480 on a 1920-wide screen gives 240.
        pos.x = pos.x / Screen.width * 960f;
        pos.y = pos.y / Screen.height * 640f;

        return pos;
    }

    public void StartMove(Vector3 pos)
    {
        pos = ScreenToLocal(pos);
        pos.z = -1;
        dpad.localPosition = pos;
        dpad.gameObject.SetActive(true);
    }

    public void MoveTo(Vector3 pos)
    {
        var dpadCenter = dpad.localPosition;
        var lpos = ScreenToLocal(pos) - dpadCenter;
        float mag = lpos.magnitude;
        lpos.Normalize();
        // Caps the knob at 30 units from the dpad centre, so an offset of (60,0) becomes (30,0).
        pos = lpos * Mathf.Min(mag, 30f);
        pos.z = -0.1f;
        knob.localPosition = pos;
    }

    public void EndMove()
    {
        dpad.gameObject.SetActive(false);
    }
}
