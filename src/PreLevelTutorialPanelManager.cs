/*
 * Runs the pre-level tutorial overlays: three booster tutorials (8, 17, 26) and a map step that
 * opens the level 2 dialog. Each booster tutorial is a two-step state machine. A Start coroutine
 * places a highlight box, a pointer arrow and the helper panel, then stores the next action names
 * in tutorial1Boxes.actionStep and OnClickAction. BoxClicked and OnClick dispatch on those names.
 * Step 1 selects a booster on levelDialog and moves the box onto the play area; step 2 presses
 * play and hides the panel. Setting both names to "none" during transitions makes clicks only log,
 * and Start must run before any tutorial because it picks girlPanel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PreLevelTutorialPanelManager : MonoBehaviour {
    /// <summary>
    /// Assigned from outside. It must be set before StartTutorial8, 17 or 26 run, since they read
    /// isForPhone and its booster fields.
    /// </summary>
    [HideInInspector]
    public LevelDialog levelDialog;

    /// <summary>
    /// A single pointer arrow shared by all tutorials. The booster tutorials turn it 180 degrees,
    /// and the map tutorial moves it and resets its scale.
    /// </summary>
    public Transform arrowBoxBooster;
    /// <summary>
    /// Optional. Tutorial2mapStep1Action only hands its LevelIconManager to the dialog when this is
    /// set.
    /// </summary>
    public Transform level2;

    public UISprite background;

    public TutorialGirlPanelManager girlPanelTablet;
    public TutorialGirlPanelManager girlPanelPhone;

    /// <summary>
    /// One of the two panels above, picked in Start by screen height; every tutorial positions and
    /// texts this one.
    /// </summary>
    private TutorialGirlPanelManager girlPanel;

    private string mode;
    public TutorialBoxesManager tutorial1Boxes;
    public TutorialPrelevelCircleManager tutorialCircle;
    /// <summary>
    /// Box scale saved just before each help punch, so a punch cut short by the next click can be
    /// undone.
    /// </summary>
    private Vector3 tutorial1BoxesSize;
    /// <summary>
    /// Handler name for clicks on the panel itself, read by OnClick; "none" makes clicks only log.
    /// </summary>
    private string OnClickAction;

	private static Dictionary<string, int> ix;
	private static Dictionary<string, int> iy;

    /// <summary>
    /// Picks the phone layout for heights under 720 (e.g. 640) and the tablet layout otherwise
    /// (e.g. 768 or 1080). It then parks the chosen panel at x = 2000 until a tutorial moves it
    /// into view.
    /// </summary>
    private void Start() {
        this.transform.localPosition = new Vector3(0, 0, -100f);

        if (Screen.height < 720 && Screen.height != 768) {
            this.girlPanel = this.girlPanelPhone;
            this.mode = "phone";
        } else {
            this.girlPanel = this.girlPanelTablet;
            this.mode = "tablet";
        }
        this.girlPanel.transform.localPosition = new Vector3(2000, 0, 0);

    }

    /// <summary>
    /// Waits until the end of the current frame, then shows the boxes at unit scale.
    /// </summary>
    private IEnumerator Init() {
        yield return new WaitForEndOfFrame();
        NGUITools.SetActive(tutorial1Boxes.gameObject, true);
        this.tutorial1Boxes.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// NGUI calls this when the panel's collider is clicked. Every click plays the select sound and
    /// marks the user active before dispatching on OnClickAction; unknown names only log a warning.
    /// </summary>
    private void OnClick() {
        SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_select);
        GameController.Instance.UserActive();

        switch (this.OnClickAction) {
            case "none":
                Debug.Log("please wait...");
                break;
            case "close":
                NGUITools.SetActive(this.gameObject, false);
                break;
            case "Tutorial8Step1Help":
                this.Tutorial8Step1Help();
                break;
            case "Tutorial17Step1Help":
                this.Tutorial17Step1Help();
                break;
            case "Tutorial26Step1Help":
                this.Tutorial26Step1Help();
                break;
            case "Tutorial2mapStep1Action2":
                this.Tutorial2mapStep1Action2();
                break;
            default:
                Debug.LogWarning("[TutorialPanelManager] [OnClick] action parse error! this.OnClickAction = " + this.OnClickAction);
                break;
        }
    }

    /// <summary>
    /// Dispatches on the given action name alone. Step 1 actions wait between stages, so they are
    /// started as coroutines; step 2 actions finish at once.
    /// </summary>
    public void BoxClicked(int targetField, string actionName, string targetType = "box") {
        switch (actionName) {
            case "none":
                Debug.Log("please wait...");
                break;
            case "Tutorial8Step1Action":
                StartCoroutine(this.Tutorial8Step1Action());
                break;
            case "Tutorial8Step2Action":
                this.Tutorial8Step2Action();
                break;
            case "Tutorial17Step1Action":
                StartCoroutine(this.Tutorial17Step1Action());
                break;
            case "Tutorial17Step2Action":
                this.Tutorial17Step2Action();
                break;
            case "Tutorial26Step1Action":
                StartCoroutine(this.Tutorial26Step1Action());
                break;
            case "Tutorial26Step2Action":
                this.Tutorial26Step2Action();
                break;
            case "Tutorial2mapStep1Action":
                this.Tutorial2mapStep1Action();
                break;
            default:
                Debug.LogWarning("[TutorialPanelManager] [BoxClicked] action parse error! actionName = " + actionName);
                break;
        }
    }

    /// <summary>
    /// Returns an iterator, so nothing happens unless the caller runs it with StartCoroutine. Both
    /// dispatch names are "none" during the two 0.1 s waits, so early clicks only log.
    /// </summary>
    public IEnumerator StartTutorial8() {
        UDebug.Log(string.Empty);
        this.OnClickAction = "none";
        this.tutorial1Boxes.actionStep = "none";
        yield return new WaitForSeconds(0.1f);
        NGUITools.SetActive(this.gameObject, true);
        // Starting from Vector3.one keeps a one-unit offset. Worked example with dialogsMulty = 1
        // on a tablet dialog: the box goes to (1, 37, -10), then to (66, -163, -10).
        Vector3 pos = Vector3.one;
        pos.y += 36f * GameController.Instance.dialogsMulty;
        pos.z = -10f;
        this.tutorial1Boxes.transform.localRotation = Quaternion.identity;
        this.tutorial1Boxes.transform.localPosition = pos;
        this.tutorial1Boxes.transform.localScale = new Vector3(1.33f, 0.76f, 1f) * GameController.Instance.dialogsMulty;
        UDebug.Log("this.tutorial1Boxes.transform.localScale = " + this.tutorial1Boxes.transform.localScale);
        if (!levelDialog.isForPhone) {
            this.tutorial1Boxes.transform.localScale *= 1f;
            pos.x += 65f * GameController.Instance.dialogsMulty;
            pos.y -= 200f * GameController.Instance.dialogsMulty;
            this.tutorial1Boxes.transform.localPosition = pos;
        }
        NGUITools.SetActive(tutorial1Boxes.gameObject, true);

        // Input is enabled only after the box has been visible for 0.1 s.
        yield return new WaitForSeconds(0.1f);
        this.tutorial1Boxes.targetField = -1;
        this.tutorial1Boxes.actionStep = "Tutorial8Step1Action";
        this.OnClickAction = "Tutorial8Step1Help";

        // The panel sits 230 scaled units above the box. In the tablet example above that is (66,
        // 67, -10).
        this.girlPanel.transform.localPosition = pos + new Vector3(0, 230f, 0) * GameController.Instance.dialogsMulty;
        if (this.mode == "phone") {
            this.girlPanel.transform.localPosition = pos + new Vector3(0, 230f, 0) * GameController.Instance.dialogsMulty;
        }
        this.girlPanel.SetMouse(false);
        this.girlPanel.SetText("tut_lvl8_prelevel");

        // The arrow goes 200 scaled units below the box and is flipped by 180 degrees about z. In
        // the example that is (66, -363, -10).
        pos.y -= 200f * GameController.Instance.dialogsMulty;
        this.arrowBoxBooster.localPosition = pos;
        this.arrowBoxBooster.localRotation = Quaternion.Euler(0, 0, 180);
        NGUITools.SetActive(this.arrowBoxBooster.gameObject, true);
    }

    /// <summary>
    /// Punches the box to draw attention. If an earlier punch is still running, its iTween
    /// component is destroyed and the scale saved before it is restored, so repeated clicks don't
    /// compound. With scale (1.33, 0.76, 1) the punch amount is (0.665, 0.38, 0.5) over 0.5 s.
    /// </summary>
    private void Tutorial8Step1Help() {
        iTween tw = this.tutorial1Boxes.gameObject.GetComponent<iTween>();
        if (tw != null) {
            Destroy(tw);
            this.tutorial1Boxes.transform.localScale = this.tutorial1BoxesSize;
        }

        this.tutorial1BoxesSize = this.tutorial1Boxes.transform.localScale;

        Hashtable punchSettings = new Hashtable();
        punchSettings.Add("amount", this.tutorial1Boxes.transform.localScale * 0.5f);
        punchSettings.Add("islocal", true);
        punchSettings.Add("time", 0.5f);
        iTween.PunchScale(this.tutorial1Boxes.gameObject, punchSettings);
    }

    /// <summary>
    /// Locks both dispatch names, hides the arrow and waits. Any running punch is destroyed, with a
    /// 0.1 s wait because Unity's Destroy takes effect at the end of the frame. It then selects the
    /// colour box booster and moves the box to the play area.
    /// </summary>
    private IEnumerator Tutorial8Step1Action() {
        this.OnClickAction = "none";
        this.tutorial1Boxes.actionStep = "none";

        NGUITools.SetActive(this.arrowBoxBooster.gameObject, false);
        yield return new WaitForSeconds(0.2f);

        iTween tw = this.tutorial1Boxes.gameObject.GetComponent<iTween>();
        if (tw != null) {
            Destroy(tw);
            yield return new WaitForSeconds(0.1f);
        }

        this.levelDialog.colorBoxBooster.Select(false, true);

        // Unlike in StartTutorial8, z is scaled here as well. Screens narrower than 500 pixels get
        // -126 instead of -132.
        Vector3 pos = new Vector3(0, -132, -10) * GameController.Instance.dialogsMulty;

        if (Screen.width < 500) {
            pos = new Vector3(0, -126, -10) * GameController.Instance.dialogsMulty;
        }
        this.tutorial1Boxes.transform.localPosition = pos;
        this.tutorial1Boxes.transform.localScale = new Vector3(0.8f, 1.03f, 1f) * GameController.Instance.dialogsMulty;
        // Rotate is relative, so the box turns from the identity rotation set in StartTutorial8 to
        // -90 degrees about z. That makes the 0.8 by 1.03 scale lie the other way. Because the
        // start coroutine resets rotation, replays do not add up.
        this.tutorial1Boxes.transform.Rotate(new Vector3(0, 0, -90f));

        // Tablet example with dialogsMulty = 1: (0, -132, -10) becomes (65, -332, -10). The panel
        // then goes 230 higher, at y = -102.
        if (!levelDialog.isForPhone) {
            pos.x += 65f * GameController.Instance.dialogsMulty;
            pos.y -= 200f * GameController.Instance.dialogsMulty;
            this.tutorial1Boxes.transform.localPosition = pos;
        }

        this.girlPanel.transform.localPosition = new Vector3(pos.x, pos.y + 230f * GameController.Instance.dialogsMulty, -10f);
        this.girlPanel.SetMouse(false);
        this.girlPanel.SetText("tutorial_click_play");
        yield return new WaitForSeconds(0.3f);
        // After 0.3 s the next box click presses play. OnClickAction stays on the help punch, so
        // clicks elsewhere still shake the box.
        this.tutorial1Boxes.targetField = -1;
        this.tutorial1Boxes.actionStep = "Tutorial8Step2Action";
        this.OnClickAction = "Tutorial8Step1Help";
    }

    /// <summary>
    /// Final step: starts the level through the dialog's play button handler, then hides this
    /// panel.
    /// </summary>
    private void Tutorial8Step2Action() {
        this.levelDialog.PlayButtonClicked();
        NGUITools.SetActive(this.gameObject, false);
    }

    /// <summary>
    /// Same flow as StartTutorial8, but the box starts 142 scaled units to the left and the tablet
    /// shift is 61. With dialogsMulty = 1 on a tablet it ends at (-80, -163, -10).
    /// </summary>
    public IEnumerator StartTutorial17() {
        this.OnClickAction = "none";
        this.tutorial1Boxes.actionStep = "none";

        yield return new WaitForSeconds(0.1f);
        NGUITools.SetActive(this.gameObject, true);
        Vector3 pos = Vector3.one;
        pos.x -= 142f * GameController.Instance.dialogsMulty;
        pos.y += 36f * GameController.Instance.dialogsMulty;
        pos.z = -10f;
        this.tutorial1Boxes.transform.localRotation = Quaternion.identity;
        this.tutorial1Boxes.transform.localPosition = pos;
        this.tutorial1Boxes.transform.localScale = new Vector3(1.33f, 0.76f, 1f) * GameController.Instance.dialogsMulty;

        if (!levelDialog.isForPhone) {
            this.tutorial1Boxes.transform.localScale *= 1f;
            pos.x += 61f * GameController.Instance.dialogsMulty;
            pos.y -= 200f * GameController.Instance.dialogsMulty;
            this.tutorial1Boxes.transform.localPosition = pos;
        }
        NGUITools.SetActive(this.tutorial1Boxes.gameObject, true);

        yield return new WaitForSeconds(0.1f);
        this.tutorial1Boxes.targetField = -1;
        this.tutorial1Boxes.actionStep = "Tutorial17Step1Action";
        this.OnClickAction = "Tutorial17Step1Help";

        this.girlPanel.transform.localPosition = pos + new Vector3(0, 230f, 0) * GameController.Instance.dialogsMulty;
        if (this.mode == "phone") {
            this.girlPanel.transform.localPosition = pos + new Vector3(0, 230f, 0) * GameController.Instance.dialogsMulty;
        }
        this.girlPanel.SetMouse(false);
        this.girlPanel.SetText("tut_lvl17_prelevel");

        pos.y -= 200f * GameController.Instance.dialogsMulty;
        this.arrowBoxBooster.localPosition = pos;
        this.arrowBoxBooster.localRotation = Quaternion.Euler(0, 0, 180);
        NGUITools.SetActive(this.arrowBoxBooster.gameObject, true);
    }

    /// <summary>
    /// Same punch-and-restore behaviour as Tutorial8Step1Help.
    /// </summary>
    private void Tutorial17Step1Help() {
        iTween tw = this.tutorial1Boxes.gameObject.GetComponent<iTween>();
        if (tw != null) {
            Destroy(tw);
            this.tutorial1Boxes.transform.localScale = this.tutorial1BoxesSize;
        }

        this.tutorial1BoxesSize = this.tutorial1Boxes.transform.localScale;

        Hashtable punchSettings = new Hashtable();
        punchSettings.Add("amount", this.tutorial1Boxes.transform.localScale * 0.5f);
        punchSettings.Add("islocal", true);
        punchSettings.Add("time", 0.5f);
        iTween.PunchScale(this.tutorial1Boxes.gameObject, punchSettings);
    }

    /// <summary>
    /// Same sequence as Tutorial8Step1Action, except it selects the add moves booster.
    /// </summary>
    private IEnumerator Tutorial17Step1Action() {
        this.OnClickAction = "none";
        this.tutorial1Boxes.actionStep = "none";

        NGUITools.SetActive(this.arrowBoxBooster.gameObject, false);
        yield return new WaitForSeconds(0.2f);

        iTween tw = this.tutorial1Boxes.gameObject.GetComponent<iTween>();
        if (tw != null) {
            Destroy(tw);
            yield return new WaitForSeconds(0.1f);
        }

        this.levelDialog.addMovesBooster.Select(false, true);

        Vector3 pos = new Vector3(0, -132, -10) * GameController.Instance.dialogsMulty;

        if (Screen.width < 500) {
            pos = new Vector3(0, -126, -10) * GameController.Instance.dialogsMulty;
        }

        this.tutorial1Boxes.transform.localPosition = pos;
        this.tutorial1Boxes.transform.localScale = new Vector3(0.8f, 1.03f, 1f) * GameController.Instance.dialogsMulty;
        this.tutorial1Boxes.transform.Rotate(new Vector3(0, 0, -90f));

        if (!levelDialog.isForPhone) {
            pos.x += 65f * GameController.Instance.dialogsMulty;
            pos.y -= 200f * GameController.Instance.dialogsMulty;
            this.tutorial1Boxes.transform.localPosition = pos;
        }

        this.girlPanel.transform.localPosition = new Vector3(pos.x, pos.y + 230f * GameController.Instance.dialogsMulty, -10f);
        this.girlPanel.SetMouse(false);
        this.girlPanel.SetText("tutorial_click_play");
        yield return new WaitForSeconds(0.3f);
        this.tutorial1Boxes.targetField = -1;
        this.tutorial1Boxes.actionStep = "Tutorial17Step2Action";
        this.OnClickAction = "Tutorial17Step1Help";
    }

    /// <summary>
    /// Presses play on the level dialog and hides this panel.
    /// </summary>
    private void Tutorial17Step2Action() {
        this.levelDialog.PlayButtonClicked();
        NGUITools.SetActive(this.gameObject, false);
    }

    /// <summary>
    /// Same flow as StartTutorial8, but the box starts 142 scaled units to the right. With
    /// dialogsMulty = 1 on a tablet it ends at (208, -163, -10).
    /// </summary>
    public IEnumerator StartTutorial26() {
        this.OnClickAction = "none";
        this.tutorial1Boxes.actionStep = "none";

        yield return new WaitForSeconds(0.1f);
        NGUITools.SetActive(this.gameObject, true);
        Vector3 pos = Vector3.one;
        pos.x += 142f * GameController.Instance.dialogsMulty;
        pos.y += 36f * GameController.Instance.dialogsMulty;
        pos.z = -10f;
        this.tutorial1Boxes.transform.localRotation = Quaternion.identity;
        this.tutorial1Boxes.transform.localPosition = pos;
        this.tutorial1Boxes.transform.localScale = new Vector3(1.33f, 0.76f, 1f) * GameController.Instance.dialogsMulty;

        if (!levelDialog.isForPhone) {
            this.tutorial1Boxes.transform.localScale *= 1f;
            pos.x += 65f * GameController.Instance.dialogsMulty;
            pos.y -= 200f * GameController.Instance.dialogsMulty;
            this.tutorial1Boxes.transform.localPosition = pos;
        }
        NGUITools.SetActive(this.tutorial1Boxes.gameObject, true);

        yield return new WaitForSeconds(0.1f);
        this.tutorial1Boxes.targetField = -1;
        this.tutorial1Boxes.actionStep = "Tutorial26Step1Action";
        this.OnClickAction = "Tutorial26Step1Help";

        // The helper panel is also shifted 100 scaled units left of the box here.
        this.girlPanel.transform.localPosition = pos + new Vector3(-100f, 230f, 0) * GameController.Instance.dialogsMulty;
        if (this.mode == "phone") {
            this.girlPanel.transform.localPosition = pos + new Vector3(-100f, 230f, 0) * GameController.Instance.dialogsMulty;
        }
        this.girlPanel.SetMouse(false);
        this.girlPanel.SetText("tut_lvl26_prelevel");

        pos.y -= 200f * GameController.Instance.dialogsMulty;
        this.arrowBoxBooster.localPosition = pos;
        this.arrowBoxBooster.localRotation = Quaternion.Euler(0, 0, 180);
        NGUITools.SetActive(this.arrowBoxBooster.gameObject, true);
    }

    /// <summary>
    /// Same punch-and-restore behaviour as Tutorial8Step1Help.
    /// </summary>
    private void Tutorial26Step1Help() {
        iTween tw = this.tutorial1Boxes.gameObject.GetComponent<iTween>();
        if (tw != null) {
            Destroy(tw);
            this.tutorial1Boxes.transform.localScale = this.tutorial1BoxesSize;
        }

        this.tutorial1BoxesSize = this.tutorial1Boxes.transform.localScale;

        Hashtable punchSettings = new Hashtable();
        punchSettings.Add("amount", this.tutorial1Boxes.transform.localScale * 0.5f);
        punchSettings.Add("islocal", true);
        punchSettings.Add("time", 0.5f);
        iTween.PunchScale(this.tutorial1Boxes.gameObject, punchSettings);
    }

    /// <summary>
    /// Same sequence as Tutorial8Step1Action, except it selects the star bomb booster.
    /// </summary>
    private IEnumerator Tutorial26Step1Action() {
        this.OnClickAction = "none";
        this.tutorial1Boxes.actionStep = "none";

        NGUITools.SetActive(this.arrowBoxBooster.gameObject, false);
        yield return new WaitForSeconds(0.2f);

        iTween tw = this.tutorial1Boxes.gameObject.GetComponent<iTween>();
        if (tw != null) {
            Destroy(tw);
            yield return new WaitForSeconds(0.1f);
        }

        this.levelDialog.starBombBooster.Select(false, true);

        Vector3 pos = new Vector3(0, -132, -10) * GameController.Instance.dialogsMulty;

        if (Screen.width < 500) {
            pos = new Vector3(0, -126, -10) * GameController.Instance.dialogsMulty;
        }

        this.tutorial1Boxes.transform.localPosition = pos;
        this.tutorial1Boxes.transform.localScale = new Vector3(0.8f, 1.03f, 1f) * GameController.Instance.dialogsMulty;
        this.tutorial1Boxes.transform.Rotate(new Vector3(0, 0, -90f));


        if (!levelDialog.isForPhone) {
            pos.x += 65f * GameController.Instance.dialogsMulty;
            pos.y -= 200f * GameController.Instance.dialogsMulty;
            this.tutorial1Boxes.transform.localPosition = pos;
        }

        this.girlPanel.transform.localPosition = new Vector3(pos.x, pos.y + 230f * GameController.Instance.dialogsMulty, -10f);
        this.girlPanel.SetMouse(false);
        this.girlPanel.SetText("tutorial_click_play");
        yield return new WaitForSeconds(0.3f);
        this.tutorial1Boxes.targetField = -1;
        this.tutorial1Boxes.actionStep = "Tutorial26Step2Action";
        this.OnClickAction = "Tutorial26Step1Help";
    }

    /// <summary>
    /// Presses play on the level dialog and hides this panel.
    /// </summary>
    private void Tutorial26Step2Action() {
        this.levelDialog.PlayButtonClicked();

        NGUITools.SetActive(this.gameObject, false);
    }

    /// <summary>
    /// Activates the panel before starting the coroutine, because Unity cannot start a coroutine on
    /// an inactive GameObject. Callers can therefore call this directly rather than through
    /// StartCoroutine.
    /// </summary>
    public void StartTutorial2map() {
        NGUITools.SetActive(this.gameObject, true);
        this.OnClickAction = "none";
        StartCoroutine(this.StartTutorial2mapC());
    }

    /// <summary>
    /// Places a circle over map icon index 2, adds a pointer arrow and the helper panel. Worked
    /// example with icon (300, 100), map (0, -50), screenWidth 1024 and dialogsMulty 1: the circle
    /// goes to (-212, 65, -10).
    /// </summary>
    private IEnumerator StartTutorial2mapC() {
        yield return new WaitForSeconds(0.5f);
        this.OnClickAction = "none";
        // Adds the icon's local position to the map background's local position, giving the icon's
        // place in the panel's space.
        Vector3 pos = GameController.Instance.mapBackground.iconsManagers[2].transform.localPosition + GameController.Instance.mapBackground.transform.localPosition;
        pos.x -= GameController.Instance.screenWidth * 0.5f;
        pos.y += 15 * GameController.Instance.dialogsMulty;
        pos.z = -10f;
        // The panel's own collider is turned off, so only the circle takes clicks in this step.
        // OnClick on the panel cannot fire, and Tutorial2mapStep1Action2 is only reached if the
        // collider is turned back on elsewhere. The step's cleanup turns it back on for the next
        // tutorial.
        base.gameObject.GetComponent<BoxCollider>().enabled = false;
        this.tutorialCircle.transform.localPosition = pos;
        this.tutorialCircle.transform.localScale = new Vector3(1f, 1f, 1f) * GameController.Instance.dialogsMulty;
        NGUITools.SetActive(this.tutorialCircle.gameObject, true);
        // The circle's click name matches the Tutorial2mapStep1Action case in BoxClicked.
        this.tutorialCircle.targetField = -1;
        this.tutorialCircle.actionStep = "Tutorial2mapStep1Action";

        // The arrow goes 130 scaled units right of the circle, at (-82, 65, -10) in the example.
        // Its animator's base position is set to the same point.
        pos.x += 130f * GameController.Instance.dialogsMulty;
        this.arrowBoxBooster.transform.localPosition = pos;
        this.arrowBoxBooster.gameObject.GetComponent<ArrowPointerAnimator>().objBasePosition = pos;
        this.arrowBoxBooster.transform.localScale = new Vector3(1f, 1f, 1f);
        NGUITools.SetActive(this.arrowBoxBooster.gameObject, true);

        yield return new WaitForSeconds(0.1f);

        // The helper panel sits 210 scaled units below the arrow's point, at y = -145 in the
        // example.
        this.girlPanel.transform.localPosition = new Vector3(pos.x, pos.y - 210f * GameController.Instance.dialogsMulty, -10f);
        if (this.mode == "phone") {
            this.girlPanel.transform.localPosition = new Vector3(pos.x, pos.y - 210f * GameController.Instance.dialogsMulty, -10f);
        }
        this.girlPanel.SetMouse(false);
        this.girlPanel.SetText("tut_lvl1_just_finished");
    }

    /// <summary>
    /// Fetches the level dialog, sets it up as the level 2 pre-level dialog and shows it. Then it
    /// clears the tutorial: the panel goes off-screen, the arrow and boxes are hidden, and the box
    /// renderers and background are switched back on.
    /// </summary>
    private void Tutorial2mapStep1Action() {
        LevelDialog dlg = DialogsController.Instance.GetLevelDialog();
        dlg.levelID = 2;
        dlg.mode = "prelevel";
        if (this.level2 != null) {
            dlg.levelIcon = this.level2.gameObject.GetComponent<LevelIconManager>();
        }

        DialogsController.Instance.Show(dlg.gameObject, false, true);

        this.girlPanel.transform.localPosition = new Vector3(0f, -2000, -10f);
        NGUITools.SetActive(this.arrowBoxBooster.gameObject, false);
        this.tutorial1Boxes.EnableBoxRenderers();
        NGUITools.SetActive(this.tutorial1Boxes.gameObject, false);
        NGUITools.SetActive(this.background.gameObject, true);
        // The collider is turned back on before the panel is deactivated, so the panel reacts to
        // clicks the next time it is shown.
        base.gameObject.GetComponent<BoxCollider>().enabled = true;
        NGUITools.SetActive(this.gameObject, false);
    }

    /// <summary>
    /// Performs the same clearing as Tutorial2mapStep1Action without opening any dialog.
    /// </summary>
    private void Tutorial2mapStep1Action2() {
        this.girlPanel.transform.localPosition = new Vector3(0f, -2000, -10f);
        NGUITools.SetActive(this.arrowBoxBooster.gameObject, false);
        this.tutorial1Boxes.EnableBoxRenderers();
        NGUITools.SetActive(this.tutorial1Boxes.gameObject, false);
        NGUITools.SetActive(this.background.gameObject, true);
        base.gameObject.GetComponent<BoxCollider>().enabled = true;
        NGUITools.SetActive(this.gameObject, false);
    }

}
