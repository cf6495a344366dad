/*
 * Drives a paged trophy dialog. On the first opening it sizes and places its backgrounds,
 * decorations, close button, labels, arrows and ruled lines from the screen size, scaled by
 * GameController's dialogsMulty; every opening then returns to page 1. ShowCurrentScreen picks a
 * per-page method from currentScreen. That method places eight TrophiesHolder slots and two
 * decorations at fractions of mainBack's size around its centre, then the page counter and both
 * arrows are refreshed. The layout has to run before any page is shown, because the page methods
 * read mainBack's final size and position.
 */
using UnityEngine;

public class TrophiesDialog : DialogsParent
{
    public UISprite fullBack;
    public UISprite back1;
    public UISprite mainBack;
    public UISprite cornerDecorTop;
    public UISprite cornerDecorBottom;

    public TrophiesArrowManager leftArrow;
    public TrophiesArrowManager rightArrow;

    public GameObject closeButton;

    public UILabel title;
    public UILabel pageCounter;

    public GameObject linesHolder;
    public UISprite line;

    /// <summary>
    /// Page methods index slots 0 to 7, so this array needs at least eight entries.
    /// </summary>
    public TrophiesHolder[] holders;

    public UISprite backDecor1;
    public UISprite backDecor2;

    public TooltipManager tooltip;

    [HideInInspector]
    public int currentScreen = 1;

    /// <summary>
    /// Guards the one-time layout. InitSpecialElements multiplies sprite sizes by their current
    /// values and clones lines, so running it again would compound the scaling and duplicate the
    /// lines.
    /// </summary>
    private bool positionsInited = false;

    private float mainBackWidth, mainBackHeight, mainBackPosDelta;



    public override void InitDialog()
    {
        base.InitDialog();
    }


    public override void DialogOpened()
    {
        base.DialogOpened();

        transform.localPosition = new Vector3(0, 0, -10);
        UDebug.LogWarning("DialogOpened");

        // Layout happens only on the first opening. Later openings reuse the sizes and positions
        // already applied.
        if (positionsInited == false)
        {
            positionsInited = true;

            InitSpecialElements();
        }

        // Each opening starts on page 1, whatever page was showing when the dialog was last
        // closed.
        currentScreen = 1;

        ShowCurrentScreen();
    }

    

    public override void DoAction(string actionType = "")
    {
        // Only "close" is handled; any other action string is ignored.
        if (actionType == "close")
        {
            SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_openClosePanel);
            DialogsController.Instance.CloseImmediately(gameObject);
        }
    }

    public void OnItemClick(int id, Vector3 pos)
    {
        // The tooltip text is looked up by a key built from the trophy id, e.g. id 12 gives
        // "trophy_12_post", with no extra arguments.
        tooltip.SetText("trophy_" + id.ToString() + "_post", new string[0], string.Empty, string.Empty);
        // The tooltip is anchored 30 units above the clicked item, and that offset is scaled by
        // dialogsMulty like the rest of the layout.
        tooltip.Show(pos + new Vector3(0, 30, 0) * GameController.Instance.dialogsMulty, "top", 2.5f);
    }


    /// <summary>
    /// Sizes are derived from the screen. fullBack overhangs it by a fixed 100 units, while back1
    /// and mainBack are 20 and 50 scaled units smaller in each dimension. Positions such as
    /// screenWidth * 0.5 treat the dialog origin as the screen centre.
    /// </summary>
    protected override void InitSpecialElements()
    {
        fullBack.width = Mathf.RoundToInt(GameController.Instance.screenWidth + 100);
        fullBack.height = Mathf.RoundToInt(GameController.Instance.screenHeight + 100);

        back1.width = Mathf.RoundToInt(GameController.Instance.screenWidth - 20 * GameController.Instance.dialogsMulty);
        back1.height = Mathf.RoundToInt(GameController.Instance.screenHeight - 20 * GameController.Instance.dialogsMulty);

        mainBack.width = Mathf.RoundToInt(GameController.Instance.screenWidth - 50 * GameController.Instance.dialogsMulty);
        mainBack.height = Mathf.RoundToInt(GameController.Instance.screenHeight - 50 * GameController.Instance.dialogsMulty);

        // pos keeps mainBack's position, including any downward shift below, so the title, counter
        // and arrows placed later stay aligned with it.
        Vector3 pos = mainBack.transform.localPosition;
        // On tall screens (height more than 1.5 times width), mainBack is shortened by 150 scaled
        // units instead of 50 and moved down by 100 scaled units.
        if (GameController.Instance.screenHeight / GameController.Instance.screenWidth > 1.5f)
        {
            mainBack.height = Mathf.RoundToInt(GameController.Instance.screenHeight - 150 * GameController.Instance.dialogsMulty);

            pos.y -= 100 * GameController.Instance.dialogsMulty;
            mainBack.transform.localPosition = pos;
        }

        // Puts the close button 50 scaled units in from the top-right corner.
        closeButton.transform.localPosition = new Vector3(GameController.Instance.screenWidth * 0.5f - 50 * GameController.Instance.dialogsMulty, GameController.Instance.screenHeight * 0.5f - 50 * GameController.Instance.dialogsMulty, 0);

        // These sprites are scaled from their current size, which is why the positionsInited guard
        // must keep this method to a single run.
        cornerDecorTop.width = Mathf.RoundToInt(cornerDecorTop.width * GameController.Instance.dialogsMulty);
        cornerDecorTop.height = Mathf.RoundToInt(cornerDecorTop.height * GameController.Instance.dialogsMulty);
        cornerDecorTop.transform.localPosition = new Vector3(GameController.Instance.screenWidth * 0.5f - 90 * GameController.Instance.dialogsMulty, GameController.Instance.screenHeight * 0.5f - 80 * GameController.Instance.dialogsMulty, 0);

        cornerDecorBottom.width = Mathf.RoundToInt(cornerDecorBottom.width * GameController.Instance.dialogsMulty);
        cornerDecorBottom.height = Mathf.RoundToInt(cornerDecorBottom.height * GameController.Instance.dialogsMulty);
        cornerDecorBottom.transform.localPosition = new Vector3(-GameController.Instance.screenWidth * 0.5f + 85 * GameController.Instance.dialogsMulty, -GameController.Instance.screenHeight * 0.5f + 90 * GameController.Instance.dialogsMulty, 0);

        // The title sits 117 scaled units below mainBack's top edge, and the page counter sits 50
        // scaled units above its bottom edge. Both are shifted 5 units left.
        title.transform.localPosition = pos + new Vector3(-5 * GameController.Instance.dialogsMulty, mainBack.height * 0.5f - 117 * GameController.Instance.dialogsMulty, 0);
        pageCounter.transform.localPosition = pos + new Vector3(-5 * GameController.Instance.dialogsMulty, -mainBack.height * 0.5f + 50 * GameController.Instance.dialogsMulty, 0);
        // The arrows sit 250 scaled units either side of mainBack's centre, 100 scaled units below
        // its top edge.
        leftArrow.transform.localPosition = pos + new Vector3(-250 * GameController.Instance.dialogsMulty, mainBack.height * 0.5f - 100 * GameController.Instance.dialogsMulty, 0);
        rightArrow.transform.localPosition = pos + new Vector3(250 * GameController.Instance.dialogsMulty, mainBack.height * 0.5f - 100 * GameController.Instance.dialogsMulty, 0);

        // Must come after mainBack is sized and moved, because InitLines reads mainBack's height,
        // width and position.
        InitLines();

        backDecor1.width = Mathf.RoundToInt(backDecor1.width * GameController.Instance.dialogsMulty);
        backDecor1.height = Mathf.RoundToInt(backDecor1.height * GameController.Instance.dialogsMulty);
        backDecor2.width = Mathf.RoundToInt(backDecor2.width * GameController.Instance.dialogsMulty);
        backDecor2.height = Mathf.RoundToInt(backDecor2.height * GameController.Instance.dialogsMulty);
    }

    protected override void ResetDialog()
    {

    }

    public void ShowCurrentScreen()
    {
        // Reports user activity to GameController on every page change, including the first page
        // shown on opening.
        GameController.Instance.UserActive();

        // Page methods assign trophy ids as (page - 1) * 8 + slot + 1. For example, page 3's
        // holders[4] gets 2 * 8 + 5 = 21.
        switch (currentScreen)
        {
            case 1:
                ShowScreen1();
                break;
            case 2:
                ShowScreen2();
                break;
            case 3:
                ShowScreen3();
                break;
            case 4:
                ShowScreen4();
                break;
            case 5:
                ShowScreen5();
                break;
            case 6:
                ShowScreen6();
                break;
            case 7:
                ShowScreen7();
                break;
            case 8:
                ShowScreen8();
                break;
            default:
                ShowScreen1();
                break;
        }

        // The total is fixed at 4, matching the four pages that place holders.
        pageCounter.text = currentScreen.ToString() + "/4";

        // Both arrows are refreshed after the page is laid out and currentScreen is final.
        leftArrow.UpdateVisual();
        rightArrow.UpdateVisual();

    }

    /// <summary>
    /// Lays slots out on roughly three rows (+0.25, 0 and -0.26 of mainBack's height) and three
    /// columns (about -0.3, +0.02 and +0.3 to +0.343 of its width), with per-page nudges. Only
    /// backDecor1's rotation is set per page, so each page states its own angle.
    /// </summary>
    private void ShowScreen1()
    {
        Vector3 center = mainBack.transform.localPosition;

        backDecor1.enabled = true;
        backDecor2.enabled = true;
        backDecor1.transform.localPosition = new Vector3(center.x + mainBack.width * 0.03f, center.y - mainBack.height * 0.35f, 0);
        backDecor2.transform.localPosition = new Vector3(center.x + mainBack.width * 0.30f, center.y + mainBack.height * 0.33f, 0);
        backDecor1.transform.localRotation = Quaternion.Euler(0, 0, 60);

        // 1
        Vector3 targetPos = Vector3.zero;
        targetPos = new Vector3(center.x - mainBack.width * 0.32f, center.y + mainBack.height * 0.26f, 0);
        // Passes the slot position, a "1" or "2" string, a direction ("none", "left" or "right"),
        // the trophy id (1 to 8 on this page) and a flag, all varying slot by slot.
        holders[0].Init(targetPos, "2", "none", 1, false);

        // 2
        targetPos = new Vector3(center.x + mainBack.width * 0.02f, center.y + mainBack.height * 0.24f, 0);
        holders[1].Init(targetPos, "1", "right", 2, false);

        // 3
        targetPos = new Vector3(center.x + mainBack.width * 0.343f, center.y + mainBack.height * 0.26f, 0);
        holders[2].Init(targetPos, "2", "none", 3, true);

        // 4
        targetPos = new Vector3(center.x - mainBack.width * 0.30f, center.y + mainBack.height * 0.03f, 0);
        holders[3].Init(targetPos, "1", "left", 4, true);

        // 5
        targetPos = new Vector3(center.x + mainBack.width * 0.02f, center.y + mainBack.height * 0.02f, 0);
        holders[4].Init(targetPos, "1", "left", 5, true);

        // 6
        targetPos = new Vector3(center.x + mainBack.width * 0.30f, center.y - mainBack.height * 0.02f, 0);
        holders[5].Init(targetPos, "1", "right", 6, false);

        // 7
        targetPos = new Vector3(center.x - mainBack.width * 0.25f, center.y - mainBack.height * 0.26f, 0);
        holders[6].Init(targetPos, "1", "left", 7, true);

        // 8
        targetPos = new Vector3(center.x + mainBack.width * 0.343f, center.y - mainBack.height * 0.26f, 0);
        holders[7].Init(targetPos, "2", "none", 8, true);
    }

    /// <summary>
    /// Same grid as page 1, with trophy ids 9 to 16 and different decoration placement and
    /// rotation.
    /// </summary>
    private void ShowScreen2()
    {
        Vector3 center = mainBack.transform.localPosition;

        backDecor1.enabled = true;
        backDecor2.enabled = true;
        backDecor1.transform.localPosition = new Vector3(center.x - mainBack.width * 0.18f, center.y - mainBack.height * 0.30f, 0);
        backDecor2.transform.localPosition = new Vector3(center.x + mainBack.width * 0.30f, center.y + mainBack.height * 0.20f, 0);
        backDecor1.transform.localRotation = Quaternion.Euler(0, 0, 10);

        // 1
        Vector3 targetPos = Vector3.zero;
        targetPos = new Vector3(center.x - mainBack.width * 0.30f, center.y + mainBack.height * 0.24f, 0);
        holders[0].Init(targetPos, "1", "right", 9, false);

        // 2
        targetPos = new Vector3(center.x + mainBack.width * 0.02f, center.y + mainBack.height * 0.24f, 0);
        holders[1].Init(targetPos, "1", "right", 10, false);

        // 3
        targetPos = new Vector3(center.x + mainBack.width * 0.343f, center.y + mainBack.height * 0.26f, 0);
        holders[2].Init(targetPos, "2", "none", 11, true);

        // 4
        targetPos = new Vector3(center.x - mainBack.width * 0.30f, center.y - mainBack.height * 0.03f, 0);
        holders[3].Init(targetPos, "1", "left", 12, false);

        // 5
        targetPos = new Vector3(center.x + mainBack.width * 0.02f, center.y + mainBack.height * 0.02f, 0);
        holders[4].Init(targetPos, "1", "left", 13, true);

        // 6
        targetPos = new Vector3(center.x + mainBack.width * 0.30f, center.y - mainBack.height * 0.02f, 0);
        holders[5].Init(targetPos, "1", "right", 14, false);

        // 7
        targetPos = new Vector3(center.x - mainBack.width * 0.00f, center.y - mainBack.height * 0.26f, 0);
        holders[6].Init(targetPos, "1", "left", 15, true);

        // 8
        targetPos = new Vector3(center.x + mainBack.width * 0.343f, center.y - mainBack.height * 0.26f, 0);
        holders[7].Init(targetPos, "2", "none", 16, true);
    }

    /// <summary>
    /// Page 3 holds trophy ids 17 to 24. Slots 3 and 5 switch to the "2"/"none" variant, and the
    /// middle row moves slightly.
    /// </summary>
    private void ShowScreen3()
    {
        Vector3 center = mainBack.transform.localPosition;

        backDecor1.enabled = true;
        backDecor2.enabled = true;
        backDecor1.transform.localPosition = new Vector3(center.x - mainBack.width * 0.13f, center.y - mainBack.height * 0.35f, 0);
        backDecor2.transform.localPosition = new Vector3(center.x + mainBack.width * 0.20f, center.y + mainBack.height * 0.23f, 0);
        backDecor1.transform.localRotation = Quaternion.Euler(0, 0, 30);

        // 1
        Vector3 targetPos = Vector3.zero;
        targetPos = new Vector3(center.x - mainBack.width * 0.30f, center.y + mainBack.height * 0.26f, 0);
        holders[0].Init(targetPos, "1", "right", 17, false);

        // 2
        targetPos = new Vector3(center.x + mainBack.width * 0.02f, center.y + mainBack.height * 0.25f, 0);
        holders[1].Init(targetPos, "1", "right", 18, false);

        // 3
        targetPos = new Vector3(center.x + mainBack.width * 0.30f, center.y + mainBack.height * 0.24f, 0);
        holders[2].Init(targetPos, "1", "left", 19, true);

        // 4
        targetPos = new Vector3(center.x - mainBack.width * 0.32f, center.y - mainBack.height * 0.03f, 0);
        holders[3].Init(targetPos, "2", "none", 20, false);

        // 5
        targetPos = new Vector3(center.x + mainBack.width * 0.02f, center.y - mainBack.height * 0.02f, 0);
        holders[4].Init(targetPos, "1", "left", 21, true);

        // 6
        targetPos = new Vector3(center.x + mainBack.width * 0.343f, center.y + mainBack.height * 0.02f, 0);
        holders[5].Init(targetPos, "2", "none", 22, true);

        // 7
        targetPos = new Vector3(center.x - mainBack.width * 0.05f, center.y - mainBack.height * 0.26f, 0);
        holders[6].Init(targetPos, "1", "left", 23, true);

        // 8
        targetPos = new Vector3(center.x + mainBack.width * 0.343f, center.y - mainBack.height * 0.26f, 0);
        holders[7].Init(targetPos, "2", "none", 24, true);
    }

    /// <summary>
    /// Page 4 holds only six trophies (ids 25 to 30). Its middle row sits lower than on the other
    /// pages, and backDecor2 moves to the lower right.
    /// </summary>
    private void ShowScreen4()
    {
        Vector3 center = mainBack.transform.localPosition;

        backDecor1.enabled = true;
        backDecor2.enabled = true;
        backDecor1.transform.localPosition = new Vector3(center.x - mainBack.width * 0.13f, center.y - mainBack.height * 0.30f, 0);
        backDecor2.transform.localPosition = new Vector3(center.x + mainBack.width * 0.30f, center.y - mainBack.height * 0.33f, 0);
        backDecor1.transform.localRotation = Quaternion.Euler(0, 0, 50);

        // 1
        Vector3 targetPos = Vector3.zero;
        targetPos = new Vector3(center.x - mainBack.width * 0.32f, center.y + mainBack.height * 0.26f, 0);
        holders[0].Init(targetPos, "2", "none", 25, false);

        // 2
        targetPos = new Vector3(center.x + mainBack.width * 0.02f, center.y + mainBack.height * 0.24f, 0);
        holders[1].Init(targetPos, "1", "right", 26, false);

        // 3
        targetPos = new Vector3(center.x + mainBack.width * 0.343f, center.y + mainBack.height * 0.26f, 0);
        holders[2].Init(targetPos, "2", "none", 27, true);

        // 4
        targetPos = new Vector3(center.x - mainBack.width * 0.30f, center.y - mainBack.height * 0.08f, 0);
        holders[3].Init(targetPos, "1", "left", 28, true);

        // 5
        targetPos = new Vector3(center.x + mainBack.width * 0.02f, center.y - mainBack.height * 0.06f, 0);
        holders[4].Init(targetPos, "1", "left", 29, true);

        // 6
        targetPos = new Vector3(center.x + mainBack.width * 0.30f, center.y - mainBack.height * 0.05f, 0);
        holders[5].Init(targetPos, "1", "right", 30, false);

        // 7
        holders[6].Hide();

        // 8
        holders[7].Hide();
    }

    /// <summary>
    /// With an empty body, selecting this page leaves every holder and decoration as the previously
    /// shown page placed them.
    /// </summary>
    private void ShowScreen5()
    {

    }

    private void ShowScreen6()
    {

    }

    private void ShowScreen7()
    {

    }

    private void ShowScreen8()
    {

    }

    /// <summary>
    /// Clones the template line downward in steps of 70 scaled units, from mainBack's centre + 0.3
    /// height while the position stays above centre - 0.3 height. The loop is do-while, so the last
    /// clone may land one step past that bound. Example: with a centre of 0, a height of 1000 and
    /// dialogsMulty of 1, clones land at 230, 160, … -260 and -330, which is nine lines below the
    /// template at 300.
    /// </summary>
    private void InitLines()
    {
        Vector3 center = mainBack.transform.localPosition;
        float top = center.y - mainBack.height * 0.3f;
        float bottom = center.y + mainBack.height * 0.3f;
        line.transform.localPosition = new Vector3(0, bottom, 0);

        // The width is set on the template before cloning, so every line is 100 scaled units
        // narrower than mainBack.
        var width = Mathf.RoundToInt(mainBack.width - 100 * GameController.Instance.dialogsMulty);
        line.width = width;
        var dist = 70 * GameController.Instance.dialogsMulty;

        do
        {
            bottom -= dist;

            // Each clone becomes a child of linesHolder. Because clones accumulate with each call,
            // this method must run only once.
            var newline = NGUITools.AddChild(linesHolder, line.gameObject);
            newline.transform.localPosition = new Vector3(0, bottom, 0);
        }
        while (bottom > top);
    }

}
