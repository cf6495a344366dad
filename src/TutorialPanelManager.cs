/*
 * Runs scripted tutorial lessons as an overlay on the match board. A caller starts one
 * StartTutorialN coroutine, which dims the board and places highlight boxes, circles, an arrow and
 * a speech panel over hard-coded board fields or booster buttons, writing step names into those
 * highlights. Input comes back as strings: BoxDrag and BoxClicked receive a step name from a
 * highlight, and OnClick reads the OnClickAction field; each dispatches to the matching step
 * method through a switch. Drag steps check the drag direction, hide the highlights and replay the
 * move on the real jewel with a full-field OnDrag, then either set up the next phase after a
 * second or destroy the overlay. Lessons that end on a message enable the overlay's own collider,
 * set OnClickAction to "close" and call GameLevelController.ResetTutorial, so the next tap
 * destroys the overlay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Holds the state of a single lesson in progress; the whole overlay, with its child highlights,
/// girl panels and arrows, is removed with Destroy(gameObject) at the end of a lesson. Step strings
/// written to OnClickAction or to a highlight's actionStep must match a case label in OnClick,
/// BoxDrag or BoxClicked character for character, or the input only produces a logged warning.
/// </summary>
public class TutorialPanelManager : MonoBehaviour
{
	public UIPanel panel;
	/// <summary>
	/// Arrow that points at the current target. Lessons place it two field widths beside a
	/// highlighted field, or 100 to 150 units (times dialogsMulty) from a circle, and set its
	/// rotation so it faces the target.
	/// </summary>
	public Transform arrowBox;
	/// <summary>
	/// Second arrow, used only next to the top-right circle in lessons 34 and 46. Most other
	/// lessons deactivate it before their first wait, and some steps park it at y = -2000 instead
	/// of deactivating it.
	/// </summary>
	public Transform arrowBoxBooster;
	/// <summary>
	/// Dimming sprite behind the highlights. Its alpha is 0.78 while instructions are shown and 0.2
	/// while a replayed move plays. Its BoxCollider is turned off in closing phases so taps reach
	/// this object's collider and OnClick.
	/// </summary>
	public UISprite background;
	/// <summary>
	/// One speech panel per form factor; Start picks one of them into girlPanel, and the lessons
	/// only ever move and fill the picked one.
	/// </summary>
	public TutorialGirlPanelManager girlPanelTablet;
	public TutorialGirlPanelManager girlPanelPhone;
	/// <summary>
	/// Set in Start from the two panels above; every lesson method positions this reference and
	/// sets its text key.
	/// </summary>
	private TutorialGirlPanelManager girlPanel;
	/// <summary>
	/// Either "phone" or "tablet", set in Start; lessons 34, 41 and 46 shift the speech panel
	/// sideways when it is "phone".
	/// </summary>
	private string mode;
	/// <summary>
	/// Single reusable circle highlight. Booster lessons first place it on a booster button and
	/// then move it onto a board field; lesson 26 uses it as a template for copies.
	/// </summary>
	public TutorialCircleManager tutorialCircle;
	/// <summary>
	/// Second circle, placed only by lesson 5, on field 6.
	/// </summary>
	public TutorialCircleManager tutorialCircle2;
	/// <summary>
	/// Main drag highlight: the field the arrow points at, whose step handler usually runs the
	/// scripted swap.
	/// </summary>
	public TutorialIngameBoxesManager tutorial1Boxes;
	/// <summary>
	/// Display-only strip in lesson 4 with no step name set; in lesson 41 it is the tap target that
	/// starts Tutorial41Step2.
	/// </summary>
	public TutorialIngameBoxesManager tutorial2Boxes;
	/// <summary>
	/// Partner highlight for the other half of each swap. Its "…a" step handlers accept the
	/// opposite drag direction, so dragging either jewel of the pair performs the same swap.
	/// </summary>
	public TutorialIngameBoxesManager tutorial3Boxes;
	public Tutorial11Manager tutorial11Manager;
	/// <summary>
	/// Lesson 41 only places and scales this object, then moves it to y = -1000 in Tutorial41Step2.
	/// </summary>
	public Tutorial41Manager tutorial41Manager;
	public TutorialIngameBoxesManager tutorial21Boxes;
	public TutorialIngameBoxesManager tutorial21IceTetrisBoxes;

	/// <summary>
	/// Rest scale of tutorialCircle, saved by the help punch in lessons 34 and 46 so that a punch
	/// still running can be cut off and the circle put back to its normal size.
	/// </summary>
	private Vector3 tutorialCircleSize;
	private Vector3 tutorial1BoxesSize;
	/// <summary>
	/// Rest scale of tutorial2Boxes, saved and restored by Tutorial41Step1Help in the same way as
	/// tutorialCircleSize.
	/// </summary>
	private Vector3 tutorial2BoxesSize;
	private Vector3 tutorial21BoxesSize;
	private Vector3 tutorial21IceTetrisBoxesSize;
	/// <summary>
	/// What a tap on the overlay does, read by OnClick. "none" swallows taps while highlights or
	/// animations are in charge, "close" ends the lesson, and the other values are help or action
	/// steps. Lessons overwrite it as they move from phase to phase.
	/// </summary>
	private string OnClickAction = "none";

	// Use this for initialization
	void Start ()
	{
		// Pushes the overlay to z = -100 relative to its parent, in front of the board content,
		// before any lesson coroutine positions its children.
		transform.localPosition = new Vector3 (0, 0, -100);
		// Only the pixel width decides the layout. For example, a 640-pixel-wide screen gets the
		// phone panel and mode "phone", while a 1080-pixel-wide one gets the tablet panel.
		if (Screen.width < 720 && Screen.width != 768) {
			this.girlPanel = girlPanelPhone;
			this.mode = "phone";
		} else {
			this.girlPanel = this.girlPanelTablet;
			this.mode = "tablet";
		}
	}

	void OnClick ()
	{
		// UserActive is reported on every tap, including taps that the "none" state then ignores.
		GameController.Instance.UserActive ();
		switch (OnClickAction) {
		// Taps during drag phases, booster phases and timed pauses fall here and only log, so the
		// player cannot skip a step by tapping the dimmed background.
		case "none":
			Debug.Log ("please wait...");
			break;
		case "close":
			// The whole overlay is destroyed, including the highlights and girl panel under it.
			// Time scale goes back to 1, as in BoxClicked, since the lesson 91 step sets it to 0.
			Time.timeScale = 1f;
			Destroy (gameObject);
			break;
		// Help actions punch-scale the highlight the player should tap instead, and leave
		// OnClickAction unchanged so that every later stray tap punches again.
		case "Tutorial34Step1Help":
			Tutorial34Step1Help ();
			break;
		case "Tutorial34Step1Action":
			Tutorial34Step1Action ();
			break;
		case "Tutorial34Step2Action":
			Tutorial34Step2Action ();
			break;
		case "Tutorial41Step1Help":
			Tutorial41Step1Help ();
			break;
		case "Tutorial42Step1Action":
			Tutorial42Step1Action ();
			break;
		case "Tutorial46Step1Help":
			Tutorial46Step1Help ();
			break;
		case "Tutorial51Step1Action":
			Tutorial51Step1Action ();
			break;
		case "Tutorial61Step1Action":
			Tutorial61Step1Action ();
			break;
		case "Tutorial71Step1Action":
			Tutorial71Step1Action ();
			break;
		case "Tutorial81Step1Action":
			Tutorial81Step1Action ();
			break;
		case "Tutorial91Step1Action":
			Tutorial91Step1Action ();
			break;
		case "Tutorial101Step1Action":
			Tutorial101Step1Action ();
			break;
		default:
			// An OnClickAction with no matching case is only logged; the overlay stays up and
			// keeps waiting for input.
			Debug.LogWarning ("[TutorialPanelManager] [OnClick] action parse error! this.OnClickAction = " + this.OnClickAction);
			break;
		}
	}

	/// <summary>
	/// Handles a drag on a highlight box. targetField is the board field the move is applied to,
	/// and delta is the raw drag vector that the step method checks for direction. targetType is
	/// accepted here but not read.
	/// </summary>
	public void BoxDrag (int targetField, string actionName, Vector2 delta, string targetType = "box")
	{
		UDebug.Log ("targetField = " + targetField + " | actionName = " + actionName + " | delta = " + delta);
		// Step names ending in "a" belong to the partner highlight (tutorial3Boxes) and accept the
		// opposite direction, so either jewel of the pair can be dragged.
		switch (actionName) {
		case "none":
			Debug.Log ("please wait...");
			break;
		case "Tutorial1Step2":
			Tutorial1Step2 (targetField, delta);
			break;
		case "Tutorial1Step2a":
			Tutorial1Step2a (targetField, delta);
			break;
		case "Tutorial1Step3":
			Tutorial1Step3 (targetField, delta);
			break;
		case "Tutorial1Step3a":
			Tutorial1Step3a (targetField, delta);
			break;
		case "Tutorial3Step2":
			Tutorial3Step2 (targetField, delta);
			break;
		case "Tutorial3Step2a":
			Tutorial3Step2a (targetField, delta);
			break;
		case "Tutorial3Step3":
			Tutorial3Step3 (targetField, delta);
			break;
		case "Tutorial3Step3a":
			Tutorial3Step3a (targetField, delta);
			break;
		case "Tutorial4Step2":
			Tutorial4Step2 (targetField, delta);
			break;
		case "Tutorial4Step3":
			Tutorial4Step3 (targetField, delta);
			break;
		case "Tutorial4Step2a":
			Tutorial4Step2a (targetField, delta);
			break;
		case "Tutorial4Step3a":
			Tutorial4Step3a (targetField, delta);
			break;
		case "Tutorial7Step2":
			Tutorial7Step2 (targetField, delta);
			break;
		case "Tutorial7Step3":
			Tutorial7Step3 (targetField, delta);
			break;
		case "Tutorial7Step2a":
			Tutorial7Step2a (targetField, delta);
			break;
		case "Tutorial7Step3a":
			Tutorial7Step3a (targetField, delta);
			break;
		case "Tutorial8Step2":
			Tutorial8Step2 (targetField, delta);
			break;
		case "Tutorial8Step2a":
			Tutorial8Step2a (targetField, delta);
			break;
		case "Tutorial11Step2":
			Tutorial11Step2 (targetField, delta);
			break;
		case "Tutorial11Step2a":
			Tutorial11Step2a (targetField, delta);
			break;
		case "Tutorial15Step2":
			Tutorial15Step2 (targetField, delta);
			break;
		case "Tutorial15Step2a":
			Tutorial15Step2a (targetField, delta);
			break;
		case "Tutorial21Step2":
			Tutorial21Step2 (targetField, delta);
			break;
		case "Tutorial21Step2a":
			Tutorial21Step2a (targetField, delta);
			break;
		case "Tutorial29Step2":
			Tutorial29Step2 (targetField, delta);
			break;
		case "Tutorial29Step2a":
			Tutorial29Step2a (targetField, delta);
			break;
		default:
			UDebug.LogWarning ("action parse error! actionName = " + actionName);
			break;
		}
	}

	/// <summary>
	/// Handles a tap on a highlight box or circle. Circles set targetField to -1 so that only real
	/// field boxes start the click pause. Several steps can be reached both from here and from
	/// OnClick, because lessons 42 to 101 write the same string into the circle's actionStep and
	/// into OnClickAction.
	/// </summary>
	public void BoxClicked (int targetField, string actionName, string targetType = "box")
	{
		if (targetField != -1 && targetType == "box") {
			// StartCoroutine returns at the coroutine's first yield, so this 0.15 s pause runs
			// alongside the switch below and does not delay the step it dispatches.
			StartCoroutine (DoBoxClickPause (targetField));
		}

		switch (actionName) {
		// Highlights whose actionStep is "close" end the lesson here, such as the lesson 31 box
		// and the circles of lessons 1, 2, 5 and 26.
		case "close":
			Time.timeScale = 1f;
			Destroy (gameObject);
			break;
		case "Tutorial10Step1Action":
			Tutorial10Step1Action ();
			break;
		
		case "Tutorial10Step2Action":
			Tutorial10Step2Action ();
			break;

		case "Tutorial13Step1Action":
			Tutorial13Step1Action ();
			break;
		
		case "Tutorial13Step2Action":
			Tutorial13Step2Action ();
			break;

		case "Tutorial19Step1Action":
			Tutorial19Step1Action ();
			break;
		
		case "Tutorial19Step2Action":
			Tutorial19Step2Action ();
			break;

		case "Tutorial23Step1Action":
			Tutorial23Step1Action ();
			break;
		
		case "Tutorial23Step2Action":
			Tutorial23Step2Action ();
			break;

		// These two steps are coroutines because they wait before moving on, so they must be
		// started with StartCoroutine; calling them directly would do nothing.
		case "Tutorial29Step1Action":
			StartCoroutine (Tutorial29Step1Action ());
			break;
		case "Tutorial34Step1Action":
			Tutorial34Step1Action ();
			break;
		case "Tutorial41Step2":
			StartCoroutine (Tutorial41Step2 ());
			break;
		case "Tutorial42Step1Action":
			Tutorial42Step1Action ();
			break;
		case "Tutorial46Step1Action":
			Tutorial46Step1Action ();
			break;
		case "Tutorial51Step1Action":
			Tutorial51Step1Action ();
			break;
		case "Tutorial61Step1Action":
			Tutorial61Step1Action ();
			break;
		case "Tutorial71Step1Action":
			Tutorial71Step1Action ();
			break;
		case "Tutorial81Step1Action":
			Tutorial81Step1Action ();
			break;
		case "Tutorial91Step1Action":
			Tutorial91Step1Action ();
			break;
		case "Tutorial101Step1Action":
			Tutorial101Step1Action ();
			break;
		default:
			Debug.LogWarning ("[TutorialPanelManager] [BoxClicked] action parse error! actionName = " + actionName);
			break;
		}
	}

	/// <summary>
	/// Waits 0.15 seconds of scaled game time and changes no state afterwards.
	/// </summary>
	IEnumerator DoBoxClickPause (int targetField)
	{
		yield return new WaitForSeconds (0.15f);
	}

	IEnumerator DoBombClickPause (int targetField)
	{
		yield return new WaitForSeconds (0.15f);
	}

	/// <summary>
	/// Lesson 1: two swaps on fixed fields, the second guarded against a busy board, then a circle
	/// on the amulet and a tap to close. The same layout of partner box, main box, arrow and speech
	/// panel is reused by lessons 3, 4, 7, 8, 11, 15, 21 and 29.
	/// </summary>
	public IEnumerator StartTutorial1 ()
	{	
		UDebug.Log ("StartTutorial1");
		// The booster arrow is hidden before the 0.1 s wait, so it never shows during the delayed
		// set-up.
		NGUITools.SetActive (this.arrowBoxBooster.gameObject, false);
		yield return new WaitForSeconds (0.1f); //Delayed for smooth q's animations
		NGUITools.SetActive (this.tutorial1Boxes.gameObject, true); //Show textures
		NGUITools.SetActive (this.tutorial3Boxes.gameObject, true);
		// Taps on the overlay are ignored until the final phase; progress in this lesson comes
		// only through BoxDrag.
		OnClickAction = "none";

		int field = 30;
		Vector3 playAreaPosition = GameLevelController.Instance.playArea.transform.localPosition;
		// Field positions come from the level map relative to the play area, so adding the play
		// area's local position gives a position in this overlay's space, provided both share a
		// parent frame.
		Vector3 targetFieldPosition = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition (field);
		this.tutorial3Boxes.transform.localPosition = targetFieldPosition;
		// The 0.55 base scale is multiplied by dialogsMulty, the UI scale factor applied to every
		// highlight, arrow offset and panel offset in this class.
		this.tutorial3Boxes.transform.localScale = new Vector3 (0.55f, 0.55f, 1f) * GameController.Instance.dialogsMulty;
		this.tutorial3Boxes.targetField = field;
		// The partner box on field 30 carries the "a" step, so a rightward drag on it is replayed
		// as field 30 moving right, the same swap that a leftward drag on field 31 produces.
		this.tutorial3Boxes.actionStep = "Tutorial1Step2a";

		field = 31;
		targetFieldPosition = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition (field);
		this.tutorial1Boxes.transform.localPosition = targetFieldPosition;
		this.tutorial1Boxes.transform.localScale = new Vector3 (0.55f, 0.55f, 1f) * GameController.Instance.dialogsMulty;
		this.tutorial1Boxes.targetField = field;
		this.tutorial1Boxes.actionStep = "Tutorial1Step2";

		// targetFieldPosition still holds field 31 here, so the arrow lands two field widths to
		// its right, pointing back at the main box.
		targetFieldPosition.x += GameController.Instance.fieldSize * 2;
		this.arrowBox.localPosition = targetFieldPosition;
		this.girlPanel.transform.localPosition = new Vector3 (0, GameController.Instance.screenHeight * 0.2f, -10);
		if (this.mode == "phone")
			this.girlPanel.transform.localPosition = new Vector3 (0, GameController.Instance.screenHeight * 0.2f, -10);
		// SetMouse(true) goes with phases in which a tap on the overlay advances or closes the
		// lesson; drag and booster phases pass false.
		this.girlPanel.SetMouse (false);
		this.girlPanel.SetText ("tut_lvl1");
	}

	/// <summary>
	/// Leftward drag handler for the main box. The drag must move more than 5 units left and be
	/// more horizontal than vertical: (-12, 3) passes, while (-12, 15) and (-4, 0) are ignored and
	/// leave the step armed for another try.
	/// </summary>
	private void Tutorial1Step2 (int targetField, Vector2 delta)
	{
		if (delta.x < -5 && Mathf.Abs (delta.x) > Mathf.Abs (delta.y)) {
			// Clearing the step name first means a second drag event from the same gesture finds
			// "none" and does nothing, so the swap cannot be replayed twice.
			this.tutorial1Boxes.actionStep = "none";
			UDebug.Log ("do action with field " + targetField);
			NGUITools.SetActive (this.arrowBox.gameObject, false);
			NGUITools.SetActive (this.tutorial3Boxes.gameObject, false);
			NGUITools.SetActive (this.tutorial1Boxes.gameObject, false);
			// The dim is lightened to 0.2 while the swap and its matches play, and
			// Tutorial1Step2Action sets it back to 0.78.
			this.background.alpha = 0.2f;
			Jewel jewel = JewelsController.Instance.levelMap.GetJewelByFieldId (targetField);
			if (jewel == null) {
				UDebug.LogError ("cannot get jevel by field id = " + targetField);
				// If the field has no jewel, the overlay is only deactivated, not destroyed, and
				// the lesson stops with the error logged.
				NGUITools.SetActive (this.gameObject, false);
				return;
			}

			jewel.jManager.allowDrugChecking = true;
			// The move is replayed with exactly one field width, whatever distance the player
			// dragged. allowDrugChecking is set first because the jewel's OnDrag runs
			// synchronously inside SendMessage and would see the old value otherwise.
			jewel.jManager.SendMessage ("OnDrag", new Vector2 (-GameController.Instance.fieldSize, 0));

			// Both drag directions lead to the same second phase.
			StartCoroutine (Tutorial1Step2Action ());
		}
	}

	private void Tutorial1Step2a (int targetField, Vector2 delta)
	{
		// Mirror of Tutorial1Step2 for the partner box: the drag must go more than 5 units right,
		// and it is replayed as one field width to the right.
		if (delta.x > 5 && Mathf.Abs (delta.x) > Mathf.Abs (delta.y)) {
			this.tutorial1Boxes.actionStep = "none";
			UDebug.Log ("do action with field " + targetField);
			NGUITools.SetActive (this.arrowBox.gameObject, false);
			NGUITools.SetActive (this.tutorial3Boxes.gameObject, false);
			NGUITools.SetActive (this.tutorial1Boxes.gameObject, false);
			this.background.alpha = 0.2f;
			Jewel jewel = JewelsController.Instance.levelMap.GetJewelByFieldId (targetField);
			if (jewel == null) {
				UDebug.LogError ("cannot get jevel by field id = " + targetField);
				NGUITools.SetActive (this.gameObject, false);
				return;
			}

			jewel.jManager.allowDrugChecking = true;
			jewel.jManager.SendMessage ("OnDrag", new Vector2 (GameController.Instance.fieldSize, 0));

			StartCoroutine (Tutorial1Step2Action ());
		}
	}

	/// <summary>
	/// Second phase of lesson 1. It waits one second of scaled time for the first swap to resolve,
	/// then restores the dim and the highlights and moves them to the fields of the next swap.
	/// </summary>
	private IEnumerator Tutorial1Step2Action ()
	{
		yield return new WaitForSeconds (1.0f);
		this.background.alpha = 0.78f;
		NGUITools.SetActive (this.arrowBox.gameObject, true);
		NGUITools.SetActive (this.tutorial3Boxes.gameObject, true);
		NGUITools.SetActive (this.tutorial1Boxes.gameObject, true);
		int field = 48;
		Vector3 playAreaPosition = GameLevelController.Instance.playArea.transform.localPosition;
		Vector3 targetFieldPosition = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition (field);
		// Rotating the partner box 90 degrees lays it horizontally. It is centred on field 48 but
		// reports field 49 (48 + 1), so the drag is replayed on 49, the jewel right next to field
		// 50.
		this.tutorial3Boxes.transform.localRotation = Quaternion.Euler (0, 0, 90);
		this.tutorial3Boxes.transform.localPosition = targetFieldPosition;
		this.tutorial3Boxes.transform.localScale = new Vector3 (0.56f, 0.55f, 1f) * GameController.Instance.dialogsMulty;
		this.tutorial3Boxes.targetField = field + 1;
		this.tutorial3Boxes.actionStep = "Tutorial1Step3a";

		field = 50;
		targetFieldPosition = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition (field);
		this.tutorial1Boxes.transform.localPosition = targetFieldPosition;
		this.tutorial1Boxes.transform.localScale = new Vector3 (0.55f, 0.55f, 1f) * GameController.Instance.dialogsMulty;
		this.tutorial1Boxes.targetField = field;
		// Phase-2 step names differ from phase 1, so drags now reach the guarded Tutorial1Step3
		// handlers.
		this.tutorial1Boxes.actionStep = "Tutorial1Step3";

		targetFieldPosition.x += GameController.Instance.fieldSize * 2;
		this.arrowBox.localPosition = targetFieldPosition;
		this.girlPanel.SetMouse (false);
		this.girlPanel.SetText ("tut_lvl1_phase2");
	}

	/// <summary>
	/// Final drag of lesson 1, guarded against a busy board.
	/// </summary>
	private void Tutorial1Step3 (int targetField, Vector2 delta)
	{
		// While the board is repositioning, or player swaps or touches are blocked, the drag is
		// dropped without clearing the step name, so the player can repeat it once the board
		// settles.
		if (!JewelsController.Instance.allowPlayerSwap 
		    || !GameLevelController.Instance.touchAllowed 
		    || JewelsController.Instance.inReposition)
			return;

		if (delta.x < -5 && Mathf.Abs (delta.x) > Mathf.Abs (delta.y)) {
			this.tutorial1Boxes.actionStep = "none";
			UDebug.Log ("do action with field " + targetField);
			NGUITools.SetActive (this.arrowBox.gameObject, false);
			NGUITools.SetActive (this.tutorial3Boxes.gameObject, false);
			NGUITools.SetActive (this.tutorial1Boxes.gameObject, false);
			this.background.alpha = 0.2f;
			Jewel jewel = JewelsController.Instance.levelMap.GetJewelByFieldId (targetField);
			if (jewel == null) {
				UDebug.LogError ("cannot get jevel by field id = " + targetField);
				NGUITools.SetActive (this.gameObject, false);
				return;
			}

			jewel.jManager.allowDrugChecking = true;
			jewel.jManager.SendMessage ("OnDrag", new Vector2 (-GameController.Instance.fieldSize, 0));

			StartCoroutine (Tutorial1Step3Action ());
		}
	}

	/// <summary>
	/// Partner-box version of Tutorial1Step3, with the same busy-board guard and a rightward drag.
	/// </summary>
	private void Tutorial1Step3a (int targetField, Vector2 delta)
	{
		if (!JewelsController.Instance.allowPlayerSwap 
		    || !GameLevelController.Instance.touchAllowed 
		    || JewelsController.Instance.inReposition)
			return;

		if (delta.x > 5 && Mathf.Abs (delta.x) > Mathf.Abs (delta.y)) {
			this.tutorial1Boxes.actionStep = "none";
			UDebug.Log ("do action with field " + targetField);
			NGUITools.SetActive (this.arrowBox.gameObject, false);
			NGUITools.SetActive (this.tutorial3Boxes.gameObject, false);
			NGUITools.SetActive (this.tutorial1Boxes.gameObject, false);
			this.background.alpha = 0.2f;
			Jewel jewel = JewelsController.Instance.levelMap.GetJewelByFieldId (targetField);
			if (jewel == null) {
				UDebug.LogError ("cannot get jevel by field id = " + targetField);
				NGUITools.SetActive (this.gameObject, false);
				return;
			}

			jewel.jManager.allowDrugChecking = true;
			jewel.jManager.SendMessage ("OnDrag", new Vector2 (GameController.Instance.fieldSize, 0));

			StartCoroutine (Tutorial1Step3Action ());
		}
	}

	/// <summary>
	/// Closing phase of lesson 1: after the second swap settles, the amulet field is circled and
	/// any tap, on the circle or the overlay, closes the lesson.
	/// </summary>
	private IEnumerator Tutorial1Step3Action ()
	{
		yield return new WaitForSeconds (1.0f);
		// From here, a tap anywhere on the overlay reaches OnClick and the "close" case.
		OnClickAction = "close";
		this.background.alpha = 0.78f;
		// The amulet's field is looked up at run time rather than hard-coded, so the circle
		// follows the amulet wherever the earlier swaps moved it.
		int amuletFieldId = JewelsController.Instance.levelMap.GetFieldIdWithAmulet ();

		Vector3 playAreaPosition = GameLevelController.Instance.playArea.transform.localPosition;
		Vector3 amuletFieldPosition = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition (amuletFieldId);
		this.tutorialCircle.transform.localPosition = amuletFieldPosition;
		this.tutorialCircle.transform.localScale = new Vector3 (0.6f, 0.6f, 1f) * GameController.Instance.dialogsMulty;
		NGUITools.SetActive (this.tutorialCircle.gameObject, true);
		// -1 keeps BoxClicked from starting its box-click pause for this circle.
		this.tutorialCircle.targetField = -1;
		this.tutorialCircle.actionStep = "close";
		this.girlPanel.SetMouse (true);
		this.girlPanel.SetText ("tut_lvl1_phase3");
		
		// Enabling this object's collider and disabling the background's makes taps on the dimmed
		// area land on this object, which is what lets OnClick receive them.
		this.gameObject.GetComponent<BoxCollider> ().enabled = true;
		this.background.gameObject.GetComponent<BoxCollider> ().enabled = false;

		// Hands this overlay to GameLevelController once it has reached a state that closes on
		// tap; every closing phase in this class ends with this call.
		GameLevelController.Instance.ResetTutorial (this.gameObject);
	}

	/// <summary>
	/// Lesson 2 is a single message: a circle in the top-left area of the screen, an arrow below
	/// it, and a tap anywhere to close.
	/// </summary>
	public IEnumerator StartTutorial2 ()
	{
		NGUITools.SetActive (this.arrowBoxBooster.gameObject, false);
		yield return new WaitForSeconds (0.1f); //Delayed for smooth q's animations

		this.OnClickAction = "close";

		// The circle sits 85 units in from the left edge and 80 down from the top, both times
		// dialogsMulty. On a 640 x 960 layout with dialogsMulty 1 this gives (-235, 400, -10).
		Vector3 placePosition = new Vector3 (-GameController.Instance.screenWidth * 0.5f + 85 * GameController.Instance.dialogsMulty, GameController.Instance.screenHeight * 0.5f - 80 * GameController.Instance.dialogsMulty, -10);
		this.tutorialCircle.transform.localScale = new Vector3 (1.55f, 1.55f, 1f) * GameController.Instance.dialogsMulty;
		// iPad device names, or any screen with height/width under 1.4, get a larger layout:
		// 2048/1536 ≈ 1.33 qualifies, while 1920/1080 ≈ 1.78 does not.
		if (retinaProAtlasController.realDeviceName == "iPad" || retinaProAtlasController.realDeviceName == "iPad@2x" || (float)Screen.height / (float)Screen.width < 1.4f) {
			// The whole vector is scaled, z included, so (-235, 400, -10) becomes (-272.6, 464,
			// -11.6) and the circle's scale grows from 1.55 to about 1.84.
			placePosition *= 1.16f;
			this.tutorialCircle.transform.localScale *= 1.19f;
		}
		this.tutorialCircle.transform.localPosition = placePosition;
		NGUITools.SetActive (this.tutorialCircle.gameObject, true);
		this.tutorialCircle.targetField = -1;
		this.tutorialCircle.actionStep = "close";

		// The arrow goes 150 units below the circle and, rotated 180 degrees, points up at it; 464
		// becomes 314 in the example above.
		placePosition.y -= 150 * GameController.Instance.dialogsMulty;
		this.arrowBox.localPosition = placePosition;
		this.arrowBox.localRotation = Quaternion.Euler (0, 0, 180);
		this.girlPanel.transform.localPosition = new Vector3 (0, GameController.Instance.screenHeight * 0.2f, -10);
		if (this.mode == "phone")
			this.girlPanel.transform.localPosition = new Vector3 (0, GameController.Instance.screenHeight * 0.2f, -10);
		this.girlPanel.SetMouse (true);
		this.girlPanel.SetText ("tut_lvl2_moves");

		this.gameObject.GetComponent<BoxCollider> ().enabled = true;
		this.background.gameObject.GetComponent<BoxCollider> ().enabled = false;

		GameLevelController.Instance.ResetTutorial (this.gameObject);
	}

	/// <summary>
	/// Lesson 3: a vertical swap followed by a horizontal one, with the same structure as lesson 1.
	/// </summary>
	public IEnumerator StartTutorial3 ()
	{
		NGUITools.SetActive (this.arrowBoxBooster.gameObject, false);
		yield return new WaitForSeconds (0.1f); //Delayed for smooth q's animations

		NGUITools.SetActive (this.tutorial1Boxes.gameObject, true); //Show textures
		NGUITools.SetActive (this.tutorial3Boxes.gameObject, true);
		this.OnClickAction = "none";

		int field = 51;
		Vector3 playAreaPosition = GameLevelController.Instance.playArea.transform.localPosition;
		Vector3 targetFieldPosition = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition (field);
		// The partner box is moved half a field to the right of field 51 and stretched to 0.75
		// along its rotated axis; it reports field 52 (51 + 1).
		targetFieldPosition.x += GameController.Instance.fieldSize * 0.5f;
		this.tutorial3Boxes.transform.localRotation = Quaternion.Euler (0, 0, 90);
		this.tutorial3Boxes.transform.localPosition = targetFieldPosition;
		this.tutorial3Boxes.transform.localScale = new Vector3 (0.55f, 0.75f, 1f) * GameController.Instance.dialogsMulty;
		this.tutorial3Boxes.targetField = field + 1;
		this.tutorial3Boxes.actionStep = "Tutorial3Step2a";

		field = 64;
		targetFieldPosition = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition (field);
		this.tutorial1Boxes.transform.localPosition = targetFieldPosition;
		this.tutorial1Boxes.transform.localScale = new Vector3 (0.55f, 0.55f, 1f) * GameController.Instance.dialogsMulty;
		this.tutorial1Boxes.targetField = field;
		this.tutorial1Boxes.actionStep = "Tutorial3Step2";

		// The arrow goes two field widths below field 64 and is rotated 180 degrees, pointing up
		// toward the main box.
		targetFieldPosition.y -= GameController.Instance.fieldSize * 2;
		this.arrowBox.localPosition = targetFieldPosition;
		this.arrowBox.localRotation = Quaternion.Euler (0, 0, 180);
		this.girlPanel.transform.localPosition = new Vector3 (0, GameController.Instance.screenHeight * 0.2f, -10);
		if (this.mode == "phone")
			this.girlPanel.transform.localPosition = new Vector3 (0, GameController.Instance.screenHeight * 0.2f, -10);
		this.girlPanel.SetMouse (false);
		this.girlPanel.SetText ("tut_lvl3");
	}

	/// <summary>
	/// Upward drag on the main box (delta.y &gt; 5 and mostly vertical), replayed as one field
	/// width up on that field.
	/// </summary>
	private void Tutorial3Step2 (int targetField, Vector2 delta)
	{
		if (delta.y > 5 && Mathf.Abs (delta.y) > Mathf.Abs (delta.x)) {
			this.tutorial1Boxes.actionStep = "none";
			UDebug.Log ("do action with field " + targetField);
			NGUITools.SetActive (this.arrowBox.gameObject, false);
			NGUITools.SetActive (this.tutorial3Boxes.gameObject, false);
			NGUITools.SetActive (this.tutorial1Boxes.gameObject, false);
			this.background.alpha = 0.2f;
			Jewel jewel = JewelsController.Instance.levelMap.GetJewelByFieldId (targetField);
			if (jewel == null) {
				UDebug.LogError ("cannot get jevel by field id = " + targetField);
				NGUITools.SetActive (this.gameObject, false);
				return;
			}

			jewel.jManager.allowDrugChecking = true;
			jewel.jManager.SendMessage ("OnDrag", new Vector2 (0, GameController.Instance.fieldSize));

			StartCoroutine (Tutorial3Step2Action ());
		}
	}

	/// <summary>
	/// Downward drag on the partner box, replayed as one field width down on field 52.
	/// </summary>
	private void Tutorial3Step2a (int targetField, Vector2 delta)
	{
		if (delta.y < -5 && Mathf.Abs (delta.y) > Mathf.Abs (delta.x)) {
			this.tutorial1Boxes.actionStep = "none";
			UDebug.Log ("do action with field " + targetField);
			NGUITools.SetActive (this.arrowBox.gameObject, false);
			NGUITools.SetActive (this.tutorial3Boxes.gameObject, false);
			NGUITools.SetActive (this.tutorial1Boxes.gameObject, false);
			this.background.alpha = 0.2f;
			Jewel jewel = JewelsController.Instance.levelMap.GetJewelByFieldId (targetField);
			if (jewel == null) {
				UDebug.LogError ("cannot get jevel by field id = " + targetField);
				NGUITools.SetActive (this.gameObject, false);
				return;
			}

			jewel.jManager.allowDrugChecking = true;
			jewel.jManager.SendMessage ("OnDrag", new Vector2 (0, -GameController.Instance.fieldSize));

			StartCoroutine (Tutorial3Step2Action ());
		}
	}

	/// <summary>
	/// Second phase of lesson 3: after one second the highlights come back over fields 89/90 and
	/// 91, and the arrow sits two fields right of 91 rotated -90 degrees.
	/// </summary>
	private IEnumerator Tutorial3Step2Action ()
	{
		yield return new WaitForSeconds (1.0f);
		this.background.alpha = 0.78f;
		NGUITools.SetActive (this.arrowBox.gameObject, true);
		NGUITools.SetActive (this.tutorial3Boxes.gameObject, true);
		NGUITools.SetActive (this.tutorial1Boxes.gameObject, true);
		int field = 89;
		Vector3 playAreaPosition = GameLevelController.Instance.playArea.transform.localPosition;
		Vector3 targetFieldPosition = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition (field);
		this.tutorial3Boxes.transform.localRotation = Quaternion.Euler (0, 0, 90);
		this.tutorial3Boxes.transform.localPosition = targetFieldPosition;
		this.tutorial3Boxes.transform.localScale = new Vector3 (0.56f, 0.55f, 1f) * GameController.Instance.dialogsMulty;
		this.tutorial3Boxes.targetField = field + 1;
		this.tutorial3Boxes.actionStep = "Tutorial3Step3a";

		field = 91;
		targetFieldPosition = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition (field);
		this.tutorial1Boxes.transform.localPosition = targetFieldPosition;
		this.tutorial1Boxes.transform.localScale = new Vector3 (0.55f, 0.55f, 1f) * GameController.Instance.dialogsMulty;
		this.tutorial1Boxes.targetField = field;
		this.tutorial1Boxes.actionStep = "Tutorial3Step3";

		targetFieldPosition.x += GameController.Instance.fieldSize * 2;
		this.arrowBox.localPosition = targetFieldPosition;
		this.arrowBox.localRotation = Quaternion.Euler (0, 0, -90);
		this.girlPanel.SetMouse (false);
		this.girlPanel.SetText ("tut_lvl3_phase2");
	}

	/// <summary>
	/// Final guarded drag of lesson 3. Unlike lesson 1, it destroys the overlay right after sending
	/// the drag, so the lesson has no closing message and the swap plays out with no overlay.
	/// </summary>
	private void Tutorial3Step3 (int targetField, Vector2 delta)
	{
		if (!JewelsController.Instance.allowPlayerSwap 
		    || !GameLevelController.Instance.touchAllowed 
		    || JewelsController.Instance.inReposition)
			return;

		if (delta.x < -5 && Mathf.Abs (delta.x) > Mathf.Abs (delta.y)) {

			this.tutorial1Boxes.actionStep = "none";
			UDebug.Log ("do action with field " + targetField);
			NGUITools.SetActive (this.arrowBox.gameObject, false);
			NGUITools.SetActive (this.tutorial3Boxes.gameObject, false);
			NGUITools.SetActive (this.tutorial1Boxes.gameObject, false);
			this.background.alpha = 0.2f;
			Jewel jewel = JewelsController.Instance.levelMap.GetJewelByFieldId (targetField);
			if (jewel == null) {
				UDebug.LogError ("cannot get jevel by field id = " + targetField);
				NGUITools.SetActive (this.gameObject, false);
				return;
			}

			jewel.jManager.allowDrugChecking = true;
			jewel.jManager.SendMessage ("OnDrag", new Vector2 (-GameController.Instance.fieldSize, 0));

			Destroy (gameObject);
		}
	}

	/// <summary>
	/// Partner-box version of Tutorial3Step3: a rightward drag replayed on field 90, then the
	/// overlay is destroyed.
	/// </summary>
	private void Tutorial3Step3a (int targetField, Vector2 delta)
	{
		if (!JewelsController.Instance.allowPlayerSwap 
		    || !GameLevelController.Instance.touchAllowed 
		    || JewelsController.Instance.inReposition)
			return;

		if (delta.x > 5 && Mathf.Abs (delta.x) > Mathf.Abs (delta.y)) {
			this.tutorial1Boxes.actionStep = "none";
			UDebug.Log ("do action with field " + targetField);
			NGUITools.SetActive (this.arrowBox.gameObject, false);
			NGUITools.SetActive (this.tutorial3Boxes.gameObject, false);
			NGUITools.SetActive (this.tutorial1Boxes.gameObject, false);
			this.background.alpha = 0.2f;
			Jewel jewel = JewelsController.Instance.levelMap.GetJewelByFieldId (targetField);
			if (jewel == null) {
				UDebug.LogError ("cannot get jevel by field id = " + targetField);
				NGUITools.SetActive (this.gameObject, false);
				return;
			}

			jewel.jManager.allowDrugChecking = true;
			jewel.jManager.SendMessage ("OnDrag", new Vector2 (GameController.Instance.fieldSize, 0));

			Destroy (gameObject);
		}
	}

	/// <summary>
	/// Lesson 4 has the same two-phase layout as lesson 3, plus a thin display strip on field 40.
	/// </summary>
	public IEnumerator StartTutorial4 ()
	{
		NGUITools.SetActive (this.arrowBoxBooster.gameObject, false);
		yield return new WaitForSeconds (0.1f); //Delayed for smooth q's animations

		NGUITools.SetActive (this.tutorial1Boxes.gameObject, true); //Show textures
		NGUITools.SetActive (this.tutorial2Boxes.gameObject, true);
		NGUITools.SetActive (this.tutorial3Boxes.gameObject, true);
		this.OnClickAction = "none";

		int field = 51;
		Vector3 playAreaPosition = GameLevelController.Instance.playArea.transform.localPosition;
		Vector3 targetFieldPosition = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition (field);
		this.tutorial3Boxes.transform.localRotation = Quaternion.Euler (0, 0, 90);
		this.tutorial3Boxes.transform.localPosition = targetFieldPosition;
		this.tutorial3Boxes.transform.localScale = new Vector3 (0.55f, 0.55f, 1f) * GameController.Instance.dialogsMulty;
		this.tutorial3Boxes.targetField = field + 1;
		this.tutorial3Boxes.actionStep = "Tutorial4Step2a";

		// The strip is placed half a field above field 40 and gets no step name or target field
		// here, so it serves only as a visual.
		field = 40;
		targetFieldPosition = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition (field);
		targetFieldPosition.y += GameController.Instance.fieldSize * 0.5f;
		this.tutorial2Boxes.transform.localPosition = targetFieldPosition;
		this.tutorial2Boxes.transform.localScale = new Vector3 (0.55f, 0.38f, 1f) * GameController.Instance.dialogsMulty;

		field = 64;
		targetFieldPosition = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition (field);
		this.tutorial1Boxes.transform.localPosition = targetFieldPosition;
		this.tutorial1Boxes.transform.localScale = new Vector3 (0.55f, 0.55f, 1f) * GameController.Instance.dialogsMulty;
		this.tutorial1Boxes.targetField = field;
		this.tutorial1Boxes.actionStep = "Tutorial4Step2";

		targetFieldPosition.y -= GameController.Instance.fieldSize * 2;
		this.arrowBox.localPosition = targetFieldPosition;
		this.arrowBox.localRotation = Quaternion.Euler (0, 0, 180);
		this.girlPanel.transform.localPosition = new Vector3 (0, GameController.Instance.screenHeight * 0.25f, -10);
		if (this.mode == "phone")
			this.girlPanel.transform.localPosition = new Vector3 (0, GameController.Instance.screenHeight * 0.25f, -10);
		this.girlPanel.SetMouse (false);
		this.girlPanel.SetText ("tut_lvl4");
	}

	private void Tutorial4Step2 (int targetField, Vector2 delta)
	{
		if (delta.y > 5 && Mathf.Abs (delta.y) > Mathf.Abs (delta.x)) {
			this.tutorial1Boxes.actionStep = "none";
			UDebug.Log ("do action with field " + targetField);
			NGUITools.SetActive (this.arrowBox.gameObject, false);
			NGUITools.SetActive (this.tutorial3Boxes.gameObject, false);
			// This handler also hides the display strip, and Tutorial4Step2Action does not turn it
			// back on, so the strip is seen only in the first phase.
			NGUITools.SetActive (this.tutorial2Boxes.gameObject, false);
			NGUITools.SetActive (this.tutorial1Boxes.gameObject, false);
			this.background.alpha = 0.2f;
			Jewel jewel = JewelsController.Instance.levelMap.GetJewelByFieldId (targetField);
			if (jewel == null) {
				UDebug.LogError ("cannot get jevel by field id = " + targetField);
				NGUITools.SetActive (this.gameObject, false);
				return;
			}

			jewel.jManager.allowDrugChecking = true;
			jewel.jManager.SendMessage ("OnDrag", new Vector2 (0, GameController.Instance.fieldSize));

			StartCoroutine (Tutorial4Step2Action ());
		}
	}

	private void Tutorial4Step2a (int targetField, Vector2 delta)
	{
		if (delta.y < -5 && Mathf.Abs (delta.y) > Mathf.Abs (delta.x)) {
			this.tutorial1Boxes.actionStep = "none";
			UDebug.Log ("do action with field " + targetField);
			NGUITools.SetActive (this.arrowBox.gameObject, false);
			NGUITools.SetActive (this.tutorial3Boxes.gameObject, false);
			NGUITools.SetActive (this.tutorial2Boxes.gameObject, false);
			NGUITools.SetActive (this.tutorial1Boxes.gameObject, false);
			this.background.alpha = 0.2f;
			Jewel jewel = JewelsController.Instance.levelMap.GetJewelByFieldId (targetField);
			if (jewel == null) {
				UDebug.LogError ("cannot get jevel by field id = " + targetField);
				NGUITools.SetActive (this.gameObject, false);
				return;
			}

			jewel.jManager.allowDrugChecking = true;
			jewel.jManager.SendMessage ("OnDrag", new Vector2 (0, -GameController.Instance.fieldSize));

			StartCoroutine (Tutorial4Step2Action ());
		}
	}

	/// <summary>
	/// Second phase of lesson 4: the partner box is centred on field 88 but reports 89, and the
	/// main box is on field 90.
	/// </summary>
	private IEnumerator Tutorial4Step2Action ()
	{
		yield return new WaitForSeconds (1.0f);
		this.background.alpha = 0.78f;
		NGUITools.SetActive (this.arrowBox.gameObject, true);
		NGUITools.SetActive (this.tutorial3Boxes.gameObject, true);
		NGUITools.SetActive (this.tutorial1Boxes.gameObject, true);
		int field = 88;
		Vector3 playAreaPosition = GameLevelController.Instance.playArea.transform.localPosition;
		Vector3 targetFieldPosition = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition (field);
		this.tutorial3Boxes.transform.localRotation = Quaternion.Euler (0, 0, 90);
		this.tutorial3Boxes.transform.localPosition = targetFieldPosition;
		this.tutorial3Boxes.transform.localScale = new Vector3 (0.56f, 0.55f, 1f) * GameController.Instance.dialogsMulty;
		this.tutorial3Boxes.targetField = field + 1;
		this.tutorial3Boxes.actionStep = "Tutorial4Step3a";

		field = 90;
		targetFieldPosition = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition (field);
		this.tutorial1Boxes.transform.localPosition = targetFieldPosition;
		this.tutorial1Boxes.transform.localScale = new Vector3 (0.55f, 0.55f, 1f) * GameController.Instance.dialogsMulty;
		this.tutorial1Boxes.targetField = field;
		this.tutorial1Boxes.actionStep = "Tutorial4Step3";

		targetFieldPosition.x += GameController.Instance.fieldSize * 2;
		this.arrowBox.localPosition = targetFieldPosition;
		this.arrowBox.localRotation = Quaternion.Euler (0, 0, -90);
		this.girlPanel.SetMouse (false);
		this.girlPanel.SetText ("tut_lvl4_phase2");
	}

	/// <summary>
	/// Final guarded drag of lesson 4; it destroys the overlay as soon as the swap is sent.
	/// </summary>
	private void Tutorial4Step3 (int targetField, Vector2 delta)
	{
		if (!JewelsController.Instance.allowPlayerSwap 
		    || !GameLevelController.Instance.touchAllowed 
		    || JewelsController.Instance.inReposition)
			return;

		if (delta.x < -5 && Mathf.Abs (delta.x) > Mathf.Abs (delta.y)) {
			this.tutorial1Boxes.actionStep = "none";
			UDebug.Log ("do action with field " + targetField);
			NGUITools.SetActive (this.arrowBox.gameObject, false);
			NGUITools.SetActive (this.tutorial3Boxes.gameObject, false);
			NGUITools.SetActive (this.tutorial1Boxes.gameObject, false);
			this.background.alpha = 0.2f;
			Jewel jewel = JewelsController.Instance.levelMap.GetJewelByFieldId (targetField);
			if (jewel == null) {
				UDebug.LogError ("cannot get jevel by field id = " + targetField);
				NGUITools.SetActive (this.gameObject, false);
				return;
			}

			jewel.jManager.allowDrugChecking = true;
			jewel.jManager.SendMessage ("OnDrag", new Vector2 (-GameController.Instance.fieldSize, 0));

			Destroy (gameObject);
		}
	}

	private void Tutorial4Step3a (int targetField, Vector2 delta)
	{
		if (!JewelsController.Instance.allowPlayerSwap 
		    || !GameLevelController.Instance.touchAllowed 
		    || JewelsController.Instance.inReposition)
			return;

		if (delta.x > 5 && Mathf.Abs (delta.x) > Mathf.Abs (delta.y)) {
			this.tutorial1Boxes.actionStep = "none";
			UDebug.Log ("do action with field " + targetField);
			NGUITools.SetActive (this.arrowBox.gameObject, false);
			NGUITools.SetActive (this.tutorial3Boxes.gameObject, false);
			NGUITools.SetActive (this.tutorial1Boxes.gameObject, false);
			this.background.alpha = 0.2f;
			Jewel jewel = JewelsController.Instance.levelMap.GetJewelByFieldId (targetField);
			if (jewel == null) {
				UDebug.LogError ("cannot get jevel by field id = " + targetField);
				NGUITools.SetActive (this.gameObject, false);
				return;
			}

			jewel.jManager.allowDrugChecking = true;
			jewel.jManager.SendMessage ("OnDrag", new Vector2 (GameController.Instance.fieldSize, 0));

			Destroy (gameObject);
		}
	}

	/// <summary>
	/// Lesson 5 is a single message with two circles, on fields 4 and 6, each of which closes the
	/// lesson when tapped, as does any tap on the overlay.
	/// </summary>
	public IEnumerator StartTutorial5 ()
	{
		// The main arrow is deactivated here and never turned back on in this lesson; the position
		// and rotation set below have no visible effect.
		NGUITools.SetActive (this.arrowBox.gameObject, false);
		NGUITools.SetActive (this.arrowBoxBooster.gameObject, false);
		yield return new WaitForSeconds (0.1f);
		this.OnClickAction = "close";

		int field = 4;
		Vector3 playAreaPosition = GameLevelController.Instance.playArea.transform.localPosition;
		Vector3 amuletFieldPosition = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition (field);
		// z = -10 puts the circles on the same depth as the other highlights, since
		// GetFieldPosition values are used without a z override elsewhere.
		amuletFieldPosition.z = -10;
		this.tutorialCircle.transform.localPosition = amuletFieldPosition;
		this.tutorialCircle.transform.localScale = new Vector3 (0.57f, 0.57f, 1f) * GameController.Instance.dialogsMulty;
		NGUITools.SetActive (this.tutorialCircle.gameObject, true);
		this.tutorialCircle.targetField = -1;
		this.tutorialCircle.actionStep = "close";
		field = 6;
		amuletFieldPosition = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition (field);
		amuletFieldPosition.z = -10;
		this.tutorialCircle2.transform.localPosition = amuletFieldPosition;
		this.tutorialCircle2.transform.localScale = new Vector3 (0.57f, 0.57f, 1f) * GameController.Instance.dialogsMulty;
		NGUITools.SetActive (this.tutorialCircle2.gameObject, true);
		this.tutorialCircle2.targetField = -1;
		this.tutorialCircle2.actionStep = "close";

		// This vector holds field 6 at this point, so the arrow would sit 150 units below the
		// second circle.
		amuletFieldPosition.y -= 150 * GameController.Instance.dialogsMulty;
		this.arrowBox.localPosition = amuletFieldPosition;
		this.arrowBox.localRotation = Quaternion.Euler (0, 0, 180);
		this.girlPanel.transform.localPosition = new Vector3 (0, -GameController.Instance.screenHeight * 0, -10);
		if (this.mode == "phone")
			this.girlPanel.transform.localPosition = new Vector3 (0, -GameController.Instance.screenHeight * 0, -10);
		this.girlPanel.SetMouse (true);
		this.girlPanel.SetText ("tut_lvl5");

		this.gameObject.GetComponent<BoxCollider> ().enabled = true;
		this.background.gameObject.GetComponent<BoxCollider> ().enabled = false;

		GameLevelController.Instance.ResetTutorial (this.gameObject);
	}

	/// <summary>
	/// Lesson 7: a vertical swap on fixed fields, then a horizontal swap found at run time from the
	/// colour box's field.
	/// </summary>
	public IEnumerator StartTutorial7 ()
	{
		NGUITools.SetActive (this.arrowBoxBooster.gameObject, false);
		yield return new WaitForSeconds (0.1f); //Delayed for smooth q's animations
		NGUITools.SetActive (this.tutorial1Boxes.gameObject, true); //Show textures
		NGUITools.SetActive (this.tutorial3Boxes.gameObject, true);
		this.OnClickAction = "none";

		int field = 45;
		Vector3 playAreaPosition = GameLevelController.Instance.playArea.transform.localPosition;
		Vector3 targetFieldPosition = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition (field);
		this.tutorial3Boxes.transform.localRotation = Quaternion.Euler (0, 0, 90);
		this.tutorial3Boxes.transform.localPosition = targetFieldPosition;
		this.tutorial3Boxes.transform.localScale = new Vector3 (0.55f, 0.93f, 1f) * GameController.Instance.dialogsMulty;
		// The partner box reports field 45 itself, not the field next to it as in lessons 1 to 4;
		// its 0.93 stretch along the rotated axis covers the neighbouring field as well.
		this.tutorial3Boxes.targetField = field;
		this.tutorial3Boxes.actionStep = "Tutorial7Step2a";

		field = 55;
		targetFieldPosition = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition (field);
		this.tutorial1Boxes.transform.localPosition = targetFieldPosition;
		this.tutorial1Boxes.transform.localScale = new Vector3 (0.55f, 0.55f, 1f) * GameController.Instance.dialogsMulty;
		this.tutorial1Boxes.targetField = field;
		this.tutorial1Boxes.actionStep = "Tutorial7Step2";

		targetFieldPosition.y -= GameController.Instance.fieldSize * 2;
		this.arrowBox.localPosition = targetFieldPosition;
		this.arrowBox.localRotation = Quaternion.Euler (0, 0, 180);
		this.girlPanel.transform.localPosition = new Vector3 (0, GameController.Instance.screenHeight * 0.2f, -10);
		if (this.mode == "phone")
			this.girlPanel.transform.localPosition = new Vector3 (0, GameController.Instance.screenHeight * 0.2f, -10);
		this.girlPanel.SetMouse (false);
		this.girlPanel.SetText ("tut_lvl7");
	}

	private void Tutorial7Step2 (int targetField, Vector2 delta)
	{
		if (delta.y > 5 && Mathf.Abs (delta.y) > Mathf.Abs (delta.x)) {
			this.tutorial1Boxes.actionStep = "none";
			UDebug.Log ("do action with field " + targetField);
			NGUITools.SetActive (this.arrowBox.gameObject, false);
			NGUITools.SetActive (this.tutorial3Boxes.gameObject, false);
			NGUITools.SetActive (this.tutorial1Boxes.gameObject, false);
			this.background.alpha = 0.2f;
			Jewel jewel = JewelsController.Instance.levelMap.GetJewelByFieldId (targetField);
			if (jewel == null) {
				UDebug.LogError ("cannot get jevel by field id = " + targetField);
				NGUITools.SetActive (this.gameObject, false);
				return;
			}

			jewel.jManager.allowDrugChecking = true;
			jewel.jManager.SendMessage ("OnDrag", new Vector2 (0, GameController.Instance.fieldSize));

			StartCoroutine (Tutorial7Step2Action ());
		}
	}

	private void Tutorial7Step2a (int targetField, Vector2 delta)
	{
		if (delta.y < -5 && Mathf.Abs (delta.y) > Mathf.Abs (delta.x)) {
			this.tutorial1Boxes.actionStep = "none";
			UDebug.Log ("do action with field " + targetField);
			NGUITools.SetActive (this.arrowBox.gameObject, false);
			NGUITools.SetActive (this.tutorial3Boxes.gameObject, false);
			NGUITools.SetActive (this.tutorial1Boxes.gameObject, false);
			this.background.alpha = 0.2f;
			Jewel jewel = JewelsController.Instance.levelMap.GetJewelByFieldId (targetField);
			if (jewel == null) {
				UDebug.LogError ("cannot get jevel by field id = " + targetField);
				NGUITools.SetActive (this.gameObject, false);
				return;
			}

			jewel.jManager.allowDrugChecking = true;
			jewel.jManager.SendMessage ("OnDrag", new Vector2 (0, -GameController.Instance.fieldSize));

			StartCoroutine (Tutorial7Step2Action ());
		}
	}

	/// <summary>
	/// Second phase of lesson 7, built from the colour box's current field instead of a fixed
	/// number.
	/// </summary>
	private IEnumerator Tutorial7Step2Action ()
	{
		yield return new WaitForSeconds (1.0f);
		this.background.alpha = 0.78f;
		NGUITools.SetActive (this.arrowBox.gameObject, true);
		NGUITools.SetActive (this.tutorial3Boxes.gameObject, true);
		NGUITools.SetActive (this.tutorial1Boxes.gameObject, true);
		// If the colour box is found on field 60, the partner box goes on 60, the main box on 61,
		// and the arrow two fields right of 61.
		int field = JewelsController.Instance.levelMap.GetFieldIdWithColorBox ();
		Vector3 playAreaPosition = GameLevelController.Instance.playArea.transform.localPosition;
		Vector3 targetFieldPosition = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition (field);
		this.tutorial3Boxes.transform.localRotation = Quaternion.Euler (0, 0, 90);
		this.tutorial3Boxes.transform.localPosition = targetFieldPosition;
		// The 0.18 stretch makes the partner box a thin strip over the colour box field;
		// Tutorial7Step3a replays a rightward drag on that field.
		this.tutorial3Boxes.transform.localScale = new Vector3 (0.56f, 0.18f, 1f) * GameController.Instance.dialogsMulty;
		this.tutorial3Boxes.targetField = field;
		this.tutorial3Boxes.actionStep = "Tutorial7Step3a";

		field++;
		targetFieldPosition = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition (field);
		this.tutorial1Boxes.transform.localPosition = targetFieldPosition;
		this.tutorial1Boxes.transform.localScale = new Vector3 (0.55f, 0.55f, 1f) * GameController.Instance.dialogsMulty;
		this.tutorial1Boxes.targetField = field;
		this.tutorial1Boxes.actionStep = "Tutorial7Step3";

		targetFieldPosition.x += GameController.Instance.fieldSize * 2;
		this.arrowBox.localPosition = targetFieldPosition;
		this.arrowBox.localRotation = Quaternion.Euler (0, 0, -90);
		this.girlPanel.SetMouse (false);
		this.girlPanel.SetText ("tut_lvl7_phase2");
	}

	/// <summary>
	/// Final guarded drag of lesson 7; it destroys the overlay right after sending the drag.
	/// </summary>
	private void Tutorial7Step3 (int targetField, Vector2 delta)
	{
		if (!JewelsController.Instance.allowPlayerSwap 
		    || !GameLevelController.Instance.touchAllowed 
		    || JewelsController.Instance.inReposition)
			return;

		if (delta.x < -5 && Mathf.Abs (delta.x) > Mathf.Abs (delta.y)) {
			this.tutorial1Boxes.actionStep = "none";
			UDebug.Log ("do action with field " + targetField);
			NGUITools.SetActive (this.arrowBox.gameObject, false);
			NGUITools.SetActive (this.tutorial3Boxes.gameObject, false);
			NGUITools.SetActive (this.tutorial1Boxes.gameObject, false);
			this.background.alpha = 0.2f;
			Jewel jewel = JewelsController.Instance.levelMap.GetJewelByFieldId (targetField);
			if (jewel == null) {
				UDebug.LogError ("cannot get jevel by field id = " + targetField);
				NGUITools.SetActive (this.gameObject, false);
				return;
			}

			jewel.jManager.allowDrugChecking = true;
			jewel.jManager.SendMessage ("OnDrag", new Vector2 (-GameController.Instance.fieldSize, 0));

			Destroy (this.gameObject);
		}
	}

	private void Tutorial7Step3a (int targetField, Vector2 delta)
	{
		if (!JewelsController.Instance.allowPlayerSwap 
		    || !GameLevelController.Instance.touchAllowed 
		    || JewelsController.Instance.inReposition)
			return;

		if (delta.x > 5 && Mathf.Abs (delta.x) > Mathf.Abs (delta.y)) {
			this.tutorial1Boxes.actionStep = "none";
			UDebug.Log ("do action with field " + targetField);
			NGUITools.SetActive (this.arrowBox.gameObject, false);
			NGUITools.SetActive (this.tutorial3Boxes.gameObject, false);
			NGUITools.SetActive (this.tutorial1Boxes.gameObject, false);
			this.background.alpha = 0.2f;
			Jewel jewel = JewelsController.Instance.levelMap.GetJewelByFieldId (targetField);
			if (jewel == null) {
				UDebug.LogError ("cannot get jevel by field id = " + targetField);
				NGUITools.SetActive (this.gameObject, false);
				return;
			}

			jewel.jManager.allowDrugChecking = true;
			jewel.jManager.SendMessage ("OnDrag", new Vector2 (GameController.Instance.fieldSize, 0));

			Destroy (this.gameObject);
		}
	}

	/// <summary>
	/// Lesson 8 is a single vertical swap: the main box on field 77 takes an upward drag, and the
	/// thin partner strip on field 65 takes a downward one.
	/// </summary>
	public IEnumerator StartTutorial8 ()
	{
		UDebug.Log ("StartTutorial1");
		NGUITools.SetActive (this.arrowBoxBooster.gameObject, false);
		yield return new WaitForSeconds (0.1f); //Delayed for smooth q's animations
		NGUITools.SetActive (this.tutorial1Boxes.gameObject, true); //Show textures
		NGUITools.SetActive (this.tutorial3Boxes.gameObject, true);
		this.OnClickAction = "none";

		int field = 65;
		Vector3 playAreaPosition = GameLevelController.Instance.playArea.transform.localPosition;
		Vector3 targetFieldPosition = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition (field);
		this.tutorial3Boxes.transform.localPosition = targetFieldPosition;
		// The partner strip is not rotated here, unlike the earlier lessons, so its 0.18 factor
		// flattens it vertically.
		this.tutorial3Boxes.transform.localScale = new Vector3 (0.55f, 0.18f, 1f) * GameController.Instance.dialogsMulty;
		this.tutorial3Boxes.targetField = field;
		this.tutorial3Boxes.actionStep = "Tutorial8Step2a";

		field = 77;
		targetFieldPosition = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition (field);
		this.tutorial1Boxes.transform.localPosition = targetFieldPosition;
		this.tutorial1Boxes.transform.localScale = new Vector3 (0.55f, 0.55f, 1f) * GameController.Instance.dialogsMulty;
		this.tutorial1Boxes.targetField = field;
		this.tutorial1Boxes.actionStep = "Tutorial8Step2";

		targetFieldPosition.y -= GameController.Instance.fieldSize * 2;
		this.arrowBox.localPosition = targetFieldPosition;
		this.arrowBox.localRotation = Quaternion.Euler (0, 0, 180);
		this.girlPanel.transform.localPosition = new Vector3 (0, GameController.Instance.screenHeight * 0.2f, -10);
		if (this.mode == "phone")
			this.girlPanel.transform.localPosition = new Vector3 (0, GameController.Instance.screenHeight * 0.2f, -10);
		this.girlPanel.SetMouse (false);
		this.girlPanel.SetText ("tut_lvl8_in_game");
	}

	/// <summary>
	/// Upward drag on field 77. The overlay is destroyed right after the replayed move, so lesson 8
	/// has no second phase and no closing tap.
	/// </summary>
	private void Tutorial8Step2 (int targetField, Vector2 delta)
	{
		if (delta.y > 5 && Mathf.Abs (delta.y) > Mathf.Abs (delta.x)) {
			this.tutorial1Boxes.actionStep = "none";
			UDebug.Log ("do action with field " + targetField);
			NGUITools.SetActive (this.arrowBox.gameObject, false);
			NGUITools.SetActive (this.tutorial3Boxes.gameObject, false);
			NGUITools.SetActive (this.tutorial1Boxes.gameObject, false);
			this.background.alpha = 0.2f;
			Jewel jewel = JewelsController.Instance.levelMap.GetJewelByFieldId (targetField);
			if (jewel == null) {
				UDebug.LogError ("cannot get jevel by field id = " + targetField);
				NGUITools.SetActive (this.gameObject, false);
				return;
			}

			jewel.jManager.allowDrugChecking = true;
			jewel.jManager.SendMessage ("OnDrag", new Vector2 (0, GameController.Instance.fieldSize));
			
			Destroy (this.gameObject);
		}
	}

	private void Tutorial8Step2a (int targetField, Vector2 delta)
	{
		if (delta.y < -5 && Mathf.Abs (delta.y) > Mathf.Abs (delta.x)) {
			// This handler clears the partner box's step name, where the other "a" handlers clear
			// the main box's.
			this.tutorial3Boxes.actionStep = "none";
			UDebug.Log ("do action with field " + targetField);
			NGUITools.SetActive (this.arrowBox.gameObject, false);
			NGUITools.SetActive (this.tutorial3Boxes.gameObject, false);
			NGUITools.SetActive (this.tutorial1Boxes.gameObject, false);
			this.background.alpha = 0.2f;
			Jewel jewel = JewelsController.Instance.levelMap.GetJewelByFieldId (targetField);
			if (jewel == null) {
				UDebug.LogError ("cannot get jevel by field id = " + targetField);
				NGUITools.SetActive (this.gameObject, false);
				return;
			}
			
			jewel.jManager.allowDrugChecking = true;
			jewel.jManager.SendMessage ("OnDrag", new Vector2 (0, -GameController.Instance.fieldSize));

			Destroy (gameObject);
		}
	}

	/// <summary>
	/// Lesson 10, a booster lesson: the player taps a highlighted booster button, then taps the
	/// amulet field, and the booster effect is applied by code instead of by the booster itself.
	/// Lessons 13, 19 and 23 follow the same pattern with other boosters and targets.
	/// </summary>
	public IEnumerator StartTutorial10 ()
	{
		NGUITools.SetActive (this.arrowBoxBooster.gameObject, false);
		yield return new WaitForSeconds (0.1f);
		this.OnClickAction = "none";

		// The booster button lives outside this overlay, so its world position is copied to the
		// circle, and the circle's resulting local position is read back. This converts the
		// button's position into overlay coordinates before z is forced to -10.
		Vector3 boosterPos = GameLevelController.Instance.onDemandBoosters.boosters [2].gameObject.transform.position;
		this.tutorialCircle.transform.position = boosterPos;
		Vector3 pos = tutorialCircle.transform.localPosition;
		pos.z = -10;
		tutorialCircle.transform.localPosition = pos;
		this.tutorialCircle.transform.localScale = new Vector3 (0.85f, 0.85f, 1f) * GameController.Instance.dialogsMulty;
		// Tapping the circle sends this step name to BoxClicked. Taps elsewhere do nothing,
		// because OnClickAction is "none".
		this.tutorialCircle.actionStep = "Tutorial10Step1Action";
		this.tutorialCircle.targetField = -1;
		this.tutorialCircle.targetType = string.Empty;
		NGUITools.SetActive (this.tutorialCircle.gameObject, true);
		//arrow
		this.arrowBox.transform.localPosition = pos + (new Vector3(0f,120 * GameController.Instance.dialogsMulty, 0f));
		// The arrow is placed 120 units (times dialogsMulty) above the button with no rotation.
		this.arrowBox.localRotation = Quaternion.Euler (0, 0, 0);

		//girl
		this.girlPanel.transform.localPosition = new Vector3 (0, GameController.Instance.screenHeight * -0.05f, -10);
		if (this.mode == "phone")
			this.girlPanel.transform.localPosition = new Vector3 (0, GameController.Instance.screenHeight * -0.05f, -10);
		this.girlPanel.SetMouse (false);
		this.girlPanel.SetText ("tut_lvl10");
	}

	/// <summary>
	/// First tap of lesson 10: moves the circle from the booster button to the amulet field and
	/// arms the second tap.
	/// </summary>
	private void Tutorial10Step1Action ()
	{
		OnClickAction = "none";

		// Any punch tween left on the circle is removed and the saved scale put back; the explicit
		// scale set a few lines below then replaces it anyway.
		iTween tween = tutorialCircle.gameObject.GetComponent<iTween> ();
		if (tween != null) {
			Destroy (tween);
			this.tutorialCircle.transform.localScale = this.tutorialCircleSize;
		}

		// The amulet's field is read at run time, and Tutorial10Step2Action reads it again, so
		// both steps target the same field as long as the board has not changed in between.
		int field = JewelsController.Instance.levelMap.GetFieldIdWithAmulet ();
		Vector3 playAreaPosition = GameLevelController.Instance.playArea.transform.localPosition;
		Vector3 tutorialCircleLocalPosition = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition (field);
		this.tutorialCircle.transform.localPosition = tutorialCircleLocalPosition;
		this.tutorialCircle.transform.localScale = new Vector3 (0.55f, 0.55f, 1f) * GameController.Instance.dialogsMulty;
		this.tutorialCircle.actionStep = "Tutorial10Step2Action";
		this.tutorialCircle.targetField = -1;
		this.tutorialCircle.targetType = string.Empty;
		// The arrow goes 100 units below the circle; 179.9 degrees points it upward.
		tutorialCircleLocalPosition.y -= 100 * GameController.Instance.dialogsMulty;
		this.arrowBox.transform.localPosition = tutorialCircleLocalPosition;
		this.arrowBox.localRotation = Quaternion.Euler (0, 0, 179.9f);
		this.girlPanel.transform.localPosition = new Vector3 (0, GameController.Instance.screenHeight * 0, -10);
		if (this.mode == "phone")
			this.girlPanel.transform.localPosition = new Vector3 (0, GameController.Instance.screenHeight * 0, -10);
		this.girlPanel.SetMouse (false);
		this.girlPanel.SetText ("tut_lvl10_phase2");
	}

	/// <summary>
	/// Second tap of lesson 10: applies the booster effect to the jewel on the amulet field, when
	/// that jewel and its manager exist, then closes the lesson in either case.
	/// </summary>
	private void Tutorial10Step2Action ()
	{
		int field = JewelsController.Instance.levelMap.GetFieldIdWithAmulet ();
		Jewel jewel = JewelsController.Instance.levelMap.GetJewelByFieldId (field);
		if (jewel != null && jewel.jManager != null)
			jewel.jManager.StealByBooster ();
		
		Destroy (this.gameObject);
	}

	/// <summary>
	/// Lesson 11 is a single horizontal swap: leftward on field 31 or rightward on the partner box,
	/// which is centred on 29 and reports 30 (29 + 1). Both handlers destroy the overlay right
	/// after the replayed move.
	/// </summary>
	public IEnumerator StartTutorial11 ()
	{
		UDebug.Log ("StartTutorial11");
		NGUITools.SetActive (this.arrowBoxBooster.gameObject, false);
		yield return new WaitForSeconds (0.1f); //Delayed for smooth q's animations
		NGUITools.SetActive (this.tutorial1Boxes.gameObject, true); //Show textures
		NGUITools.SetActive (this.tutorial3Boxes.gameObject, true);
		this.OnClickAction = "none";

		int field = 29;
		Vector3 playAreaPosition = GameLevelController.Instance.playArea.transform.localPosition;
		Vector3 targetFieldPosition = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition (field);
		this.tutorial3Boxes.transform.localPosition = targetFieldPosition;
		this.tutorial3Boxes.transform.localScale = new Vector3 (0.55f, 0.55f, 1f) * GameController.Instance.dialogsMulty;
		this.tutorial3Boxes.transform.localRotation = Quaternion.Euler (0, 0, 90);
		this.tutorial3Boxes.targetField = field + 1;
		this.tutorial3Boxes.actionStep = "Tutorial11Step2a";

		field = 31;
		targetFieldPosition = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition (field);
		this.tutorial1Boxes.transform.localPosition = targetFieldPosition;
		this.tutorial1Boxes.transform.localScale = new Vector3 (0.55f, 0.55f, 1f) * GameController.Instance.dialogsMulty;
		this.tutorial1Boxes.targetField = field;
		this.tutorial1Boxes.actionStep = "Tutorial11Step2";

		targetFieldPosition.x += GameController.Instance.fieldSize * 2;
		this.arrowBox.localPosition = targetFieldPosition;
		this.girlPanel.transform.localPosition = new Vector3 (0, GameController.Instance.screenHeight * 0, -10);
		if (this.mode == "phone")
			this.girlPanel.transform.localPosition = new Vector3 (0, GameController.Instance.screenHeight * 0, -10);
		this.girlPanel.SetMouse (false);
		this.girlPanel.SetText ("tut_lvl11");
	}

	private void Tutorial11Step2 (int targetField, Vector2 delta)
	{
		if (delta.x < -5 && Mathf.Abs (delta.x) > Mathf.Abs (delta.y)) {
			this.tutorial1Boxes.actionStep = "none";
			UDebug.Log ("do action with field " + targetField);
			NGUITools.SetActive (this.arrowBox.gameObject, false);
			NGUITools.SetActive (this.tutorial3Boxes.gameObject, false);
			NGUITools.SetActive (this.tutorial1Boxes.gameObject, false);
			this.background.alpha = 0.2f;
			Jewel jewel = JewelsController.Instance.levelMap.GetJewelByFieldId (targetField);
			if (jewel == null) {
				UDebug.LogError ("cannot get jevel by field id = " + targetField);
				NGUITools.SetActive (this.gameObject, false);
				return;
			}

			jewel.jManager.allowDrugChecking = true;
			jewel.jManager.SendMessage ("OnDrag", new Vector2 (-GameController.Instance.fieldSize, 0));

			Destroy (this.gameObject);
		}
	}

	private void Tutorial11Step2a (int targetField, Vector2 delta)
	{
		if (delta.x > 5 && Mathf.Abs (delta.x) > Mathf.Abs (delta.y)) {
			this.tutorial1Boxes.actionStep = "none";
			UDebug.Log ("do action with field " + targetField);
			NGUITools.SetActive (this.arrowBox.gameObject, false);
			NGUITools.SetActive (this.tutorial3Boxes.gameObject, false);
			NGUITools.SetActive (this.tutorial1Boxes.gameObject, false);
			this.background.alpha = 0.2f;
			Jewel jewel = JewelsController.Instance.levelMap.GetJewelByFieldId (targetField);
			if (jewel == null) {
				UDebug.LogError ("cannot get jevel by field id = " + targetField);
				NGUITools.SetActive (this.gameObject, false);
				return;
			}

			jewel.jManager.allowDrugChecking = true;
			jewel.jManager.SendMessage ("OnDrag", new Vector2 (GameController.Instance.fieldSize, 0));

			Destroy (this.gameObject);
		}
	}

	/// <summary>
	/// Lesson 13, a booster lesson like 10: booster button index 4, then the locked field's jewel
	/// is unlocked.
	/// </summary>
	public IEnumerator StartTutorial13 ()
	{
		NGUITools.SetActive (this.arrowBoxBooster.gameObject, false);
		yield return new WaitForSeconds (0.1f);
		this.OnClickAction = "none";

		Vector3 boosterPos = GameLevelController.Instance.onDemandBoosters.boosters [4].gameObject.transform.position;
		this.tutorialCircle.transform.position = boosterPos;
		Vector3 pos = this.tutorialCircle.transform.localPosition;
		pos.z = -10;
		this.tutorialCircle.transform.localPosition = pos;
		this.tutorialCircle.transform.localScale = new Vector3 (0.85f, 0.85f, 1f) * GameController.Instance.dialogsMulty;
		this.tutorialCircle.actionStep = "Tutorial13Step1Action";
		this.tutorialCircle.targetField = -1;
		this.tutorialCircle.targetType = string.Empty;
		NGUITools.SetActive (this.tutorialCircle.gameObject, true);
		//arrow
		this.arrowBox.transform.localPosition = pos + (new Vector3(0f,120 * GameController.Instance.dialogsMulty, 0f));
		this.arrowBox.localRotation = Quaternion.Euler (0, 0, 0);

		//girl
		this.girlPanel.transform.localPosition = new Vector3 (0, GameController.Instance.screenHeight * -0.05f, -10);
		if (this.mode == "phone")
			this.girlPanel.transform.localPosition = new Vector3 (0, GameController.Instance.screenHeight * -0.05f, -10);
		this.girlPanel.SetMouse (false);
		this.girlPanel.SetText ("tut_lvl13");
	}

	private void Tutorial13Step1Action ()
	{
		OnClickAction = "none";
		iTween tween = tutorialCircle.gameObject.GetComponent<iTween> ();
		if (tween != null) {
			Destroy (tween);
			this.tutorialCircle.transform.localScale = this.tutorialCircleSize;
		}

		// The target is whichever field the level map reports as locked; this circle's scale is
		// not multiplied by dialogsMulty.
		int field = JewelsController.Instance.levelMap.GetFieldIdWithLock ();
		Vector3 playAreaPosition = GameLevelController.Instance.playArea.transform.localPosition;
		Vector3 tutorialCircleLocalPosition = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition (field);
		this.tutorialCircle.transform.localPosition = tutorialCircleLocalPosition;
		this.tutorialCircle.transform.localScale = new Vector3 (0.65f, 0.65f, 1f);
		this.tutorialCircle.actionStep = "Tutorial13Step2Action";
		this.tutorialCircle.targetField = -1;
		this.tutorialCircle.targetType = string.Empty;
		tutorialCircleLocalPosition.y -= 100 * GameController.Instance.dialogsMulty;
		this.arrowBox.transform.localPosition = tutorialCircleLocalPosition;
		this.arrowBox.localRotation = Quaternion.Euler (0, 0, 179.9f);
		this.girlPanel.transform.localPosition = new Vector3 (0, GameController.Instance.screenHeight * -0.1f, -10);
		if (this.mode == "phone")
			this.girlPanel.transform.localPosition = new Vector3 (0, GameController.Instance.screenHeight * -0.1f, -10);
		this.girlPanel.SetMouse (false);
		this.girlPanel.SetText ("tut_lvl13_phase2");
	}

	/// <summary>
	/// Second tap of lesson 13: unlocks the jewel in code, then asks the controller to reposition
	/// the board.
	/// </summary>
	private void Tutorial13Step2Action ()
	{
		int field = JewelsController.Instance.levelMap.GetFieldIdWithLock ();
		Jewel jewel = JewelsController.Instance.levelMap.GetJewelByFieldId (field);
		if (jewel != null && jewel.jManager != null) {
			jewel.jManager.UnlockByBooster();
			// Player swaps are switched off before the reposition is requested, and only when a
			// jewel was actually unlocked; without a jewel, the overlay is simply closed.
			JewelsController.Instance.allowPlayerSwap = false;
			JewelsController.Instance.WaitAndRepositionJewels();
		}
		
		Destroy (this.gameObject);
	}

	/// <summary>
	/// Lesson 15 is a single vertical swap. The arrow sits two fields above field 30 with no
	/// rotation, pointing down.
	/// </summary>
	public IEnumerator StartTutorial15 ()
	{
		UDebug.Log ("StartTutorial15");
		NGUITools.SetActive (this.arrowBoxBooster.gameObject, false);
		yield return new WaitForSeconds (0.1f); //Delayed for smooth q's animations
		NGUITools.SetActive (this.tutorial1Boxes.gameObject, true); //Show textures
		NGUITools.SetActive (this.tutorial3Boxes.gameObject, true);
		this.OnClickAction = "none";

		int field = 43;
		Vector3 playAreaPosition = GameLevelController.Instance.playArea.transform.localPosition;
		Vector3 targetFieldPosition = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition (field);
		this.tutorial3Boxes.transform.localPosition = targetFieldPosition;
		this.tutorial3Boxes.transform.localRotation = Quaternion.Euler (0, 0, 90);
		this.tutorial3Boxes.transform.localScale = new Vector3 (0.55f, 0.56f, 1f) * GameController.Instance.dialogsMulty;
		// The partner box is centred on field 43 but reports field 42 (43 - 1), so a drag on it is
		// replayed upward from field 42.
		this.tutorial3Boxes.targetField = field - 1;
		this.tutorial3Boxes.actionStep = "Tutorial15Step2a";

		field = 30;
		targetFieldPosition = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition (field);
		this.tutorial1Boxes.transform.localPosition = targetFieldPosition;
		this.tutorial1Boxes.transform.localScale = new Vector3 (0.55f, 0.55f, 1f) * GameController.Instance.dialogsMulty;
		this.tutorial1Boxes.targetField = field;
		this.tutorial1Boxes.actionStep = "Tutorial15Step2";

		targetFieldPosition.y += GameController.Instance.fieldSize * 2;
		this.arrowBox.localPosition = targetFieldPosition;
		this.arrowBox.localRotation = Quaternion.Euler (0, 0, 0);
		this.girlPanel.transform.localPosition = new Vector3 (0, GameController.Instance.screenHeight * -0.1f, -10);
		if (this.mode == "phone")
			this.girlPanel.transform.localPosition = new Vector3 (0, GameController.Instance.screenHeight * -0.1f, -10);
		this.girlPanel.SetMouse (false);
		this.girlPanel.SetText ("tut_lvl15");
	}

	private void Tutorial15Step2 (int targetField, Vector2 delta)
	{
		// Lesson 15 inverts the usual direction: the main box takes a downward drag (delta.y < -5)
		// and the partner box takes an upward one.
		if (delta.y < -5 && Mathf.Abs (delta.y) > Mathf.Abs (delta.x)) {
			this.tutorial1Boxes.actionStep = "none";
			UDebug.Log ("do action with field " + targetField);
			NGUITools.SetActive (this.arrowBox.gameObject, false);
			NGUITools.SetActive (this.tutorial3Boxes.gameObject, false);
			NGUITools.SetActive (this.tutorial1Boxes.gameObject, false);
			this.background.alpha = 0.2f;
			Jewel jewel = JewelsController.Instance.levelMap.GetJewelByFieldId (targetField);
			if (jewel == null) {
				UDebug.LogError ("cannot get jevel by field id = " + targetField);
				NGUITools.SetActive (this.gameObject, false);
				return;
			}

			jewel.jManager.allowDrugChecking = true;
			jewel.jManager.SendMessage ("OnDrag", new Vector2 (0, -GameController.Instance.fieldSize));

			Destroy (this.gameObject);
		}
	}

	private void Tutorial15Step2a (int targetField, Vector2 delta)
	{
		if (delta.y > 5 && Mathf.Abs (delta.y) > Mathf.Abs (delta.x)) {
			this.tutorial1Boxes.actionStep = "none";
			UDebug.Log ("do action with field " + targetField);
			NGUITools.SetActive (this.arrowBox.gameObject, false);
			NGUITools.SetActive (this.tutorial3Boxes.gameObject, false);
			NGUITools.SetActive (this.tutorial1Boxes.gameObject, false);
			this.background.alpha = 0.2f;
			Jewel jewel = JewelsController.Instance.levelMap.GetJewelByFieldId (targetField);
			if (jewel == null) {
				UDebug.LogError ("cannot get jevel by field id = " + targetField);
				NGUITools.SetActive (this.gameObject, false);
				return;
			}

			jewel.jManager.allowDrugChecking = true;
			jewel.jManager.SendMessage ("OnDrag", new Vector2 (0, GameController.Instance.fieldSize));

			Destroy (this.gameObject);
		}
	}

	/// <summary>
	/// Lesson 19, a booster lesson: booster button index 0, then a bomb effect on fixed field 31.
	/// </summary>
	public IEnumerator StartTutorial19 ()
	{
		NGUITools.SetActive (this.arrowBoxBooster.gameObject, false);
		yield return new WaitForSeconds (0.1f);
		this.OnClickAction = "none";

		Vector3 boosterPos = GameLevelController.Instance.onDemandBoosters.boosters [0].gameObject.transform.position;
		this.tutorialCircle.transform.position = boosterPos;
		Vector3 pos = this.tutorialCircle.transform.localPosition;
		pos.z = -10;
		this.tutorialCircle.transform.localPosition = pos;
		this.tutorialCircle.transform.localScale = new Vector3 (0.85f, 0.85f, 1f) * GameController.Instance.dialogsMulty;
		this.tutorialCircle.actionStep = "Tutorial19Step1Action";
		this.tutorialCircle.targetField = -1;
		this.tutorialCircle.targetType = string.Empty;
		NGUITools.SetActive (this.tutorialCircle.gameObject, true);
		//arrow
		this.arrowBox.transform.localPosition = pos + (new Vector3(0f,120 * GameController.Instance.dialogsMulty, 0f));
		this.arrowBox.localRotation = Quaternion.Euler (0, 0, 0);

		//girl
		this.girlPanel.transform.localPosition = new Vector3 (0, GameController.Instance.screenHeight * -0.05f, -10);
		if (this.mode == "phone")
			this.girlPanel.transform.localPosition = new Vector3 (0, GameController.Instance.screenHeight * -0.05f, -10);
		this.girlPanel.SetMouse (false);
		this.girlPanel.SetText ("tut_lvl19");
	}

	private void Tutorial19Step1Action ()
	{
		OnClickAction = "none";
		iTween tween = tutorialCircle.gameObject.GetComponent<iTween> ();
		if (tween != null) {
			Destroy (tween);
			this.tutorialCircle.transform.localScale = this.tutorialCircleSize;
		}

		// The second target is the fixed field 31, not a looked-up one, and Tutorial19Step2Action
		// uses the same number.
		int field = 31;
		Vector3 playAreaPosition = GameLevelController.Instance.playArea.transform.localPosition;
		Vector3 tutorialCircleLocalPosition = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition (field);
		this.tutorialCircle.transform.localPosition = tutorialCircleLocalPosition;
		this.tutorialCircle.transform.localScale = new Vector3 (0.65f, 0.65f, 1f);
		this.tutorialCircle.actionStep = "Tutorial19Step2Action";
		this.tutorialCircle.targetField = -1;
		this.tutorialCircle.targetType = string.Empty;
		tutorialCircleLocalPosition.y -= 100 * GameController.Instance.dialogsMulty;
		this.arrowBox.transform.localPosition = tutorialCircleLocalPosition;
		this.arrowBox.localRotation = Quaternion.Euler (0, 0, 179.9f);
		this.girlPanel.transform.localPosition = new Vector3 (0, GameController.Instance.screenHeight * -0.1f, -10);
		if (this.mode == "phone")
			this.girlPanel.transform.localPosition = new Vector3 (0, GameController.Instance.screenHeight * -0.1f, -10);
		this.girlPanel.SetMouse (false);
		this.girlPanel.SetText ("tut_lvl19_phase2");
	}

	private void Tutorial19Step2Action ()
	{
		int field = 31;
		Jewel jewel = JewelsController.Instance.levelMap.GetJewelByFieldId (field);
		if (jewel != null && jewel.jManager != null) {
			// The effect is skipped when field 31 has no jewel or manager, and the overlay is
			// destroyed in both cases.
			jewel.jManager.KillByBombBooster();
		}
		
		Destroy (this.gameObject);
	}

	/// <summary>
	/// Lesson 21 is a single horizontal swap between fields 27 and 28: a leftward drag on 28 or a
	/// rightward drag on 27. Both handlers destroy the overlay after the move.
	/// </summary>
	public IEnumerator StartTutorial21 ()
	{
		NGUITools.SetActive (this.arrowBoxBooster.gameObject, false);
		yield return new WaitForSeconds (0.1f); //Delayed for smooth q's animations
		NGUITools.SetActive (this.tutorial1Boxes.gameObject, true); //Show textures
		NGUITools.SetActive (this.tutorial3Boxes.gameObject, true);
		this.OnClickAction = "none";

		int field = 27;
		Vector3 playAreaPosition = GameLevelController.Instance.playArea.transform.localPosition;
		Vector3 targetFieldPosition = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition (field);
		this.tutorial3Boxes.transform.localPosition = targetFieldPosition;
		this.tutorial3Boxes.transform.localScale = new Vector3 (0.55f, 0.55f, 1f) * GameController.Instance.dialogsMulty;
		// Both boxes report their own field here; a partner box that reports a neighbour, as in
		// lessons 1 to 4, is not needed for this layout.
		this.tutorial3Boxes.targetField = field;
		this.tutorial3Boxes.actionStep = "Tutorial21Step2a";

		field = 28;
		targetFieldPosition = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition (field);
		this.tutorial1Boxes.transform.localPosition = targetFieldPosition;
		this.tutorial1Boxes.transform.localScale = new Vector3 (0.55f, 0.55f, 1f) * GameController.Instance.dialogsMulty;
		this.tutorial1Boxes.targetField = field;
		this.tutorial1Boxes.actionStep = "Tutorial21Step2";

		targetFieldPosition.x += GameController.Instance.fieldSize * 2;
		this.arrowBox.localPosition = targetFieldPosition;
		this.girlPanel.transform.localPosition = new Vector3 (0, GameController.Instance.screenHeight * -0.1f, -10);
		if (this.mode == "phone")
			this.girlPanel.transform.localPosition = new Vector3 (0, GameController.Instance.screenHeight * -0.1f, -10);
		this.girlPanel.SetMouse (false);
		this.girlPanel.SetText ("tut_lvl21");
	}

	private void Tutorial21Step2 (int targetField, Vector2 delta)
	{
		if (delta.x < -5 && Mathf.Abs (delta.x) > Mathf.Abs (delta.y)) {
			this.tutorial1Boxes.actionStep = "none";
			UDebug.Log ("do action with field " + targetField);
			NGUITools.SetActive (this.arrowBox.gameObject, false);
			NGUITools.SetActive (this.tutorial3Boxes.gameObject, false);
			NGUITools.SetActive (this.tutorial1Boxes.gameObject, false);
			this.background.alpha = 0.2f;
			Jewel jewel = JewelsController.Instance.levelMap.GetJewelByFieldId (targetField);
			if (jewel == null) {
				UDebug.LogError ("cannot get jevel by field id = " + targetField);
				NGUITools.SetActive (this.gameObject, false);
				return;
			}

			jewel.jManager.allowDrugChecking = true;
			jewel.jManager.SendMessage ("OnDrag", new Vector2 (-GameController.Instance.fieldSize, 0));

			Destroy (this.gameObject);
		}
	}

	private void Tutorial21Step2a (int targetField, Vector2 delta)
	{
		if (delta.x > 5 && Mathf.Abs (delta.x) > Mathf.Abs (delta.y)) {
			this.tutorial1Boxes.actionStep = "none";
			UDebug.Log ("do action with field " + targetField);
			NGUITools.SetActive (this.arrowBox.gameObject, false);
			NGUITools.SetActive (this.tutorial3Boxes.gameObject, false);
			NGUITools.SetActive (this.tutorial1Boxes.gameObject, false);
			this.background.alpha = 0.2f;
			Jewel jewel = JewelsController.Instance.levelMap.GetJewelByFieldId (targetField);
			if (jewel == null) {
				UDebug.LogError ("cannot get jevel by field id = " + targetField);
				NGUITools.SetActive (this.gameObject, false);
				return;
			}

			jewel.jManager.allowDrugChecking = true;
			jewel.jManager.SendMessage ("OnDrag", new Vector2 (GameController.Instance.fieldSize, 0));

			Destroy (this.gameObject);
		}
	}

	/// <summary>
	/// Lesson 23, a booster lesson: booster button index 1, then an ice-breaking effect on fixed
	/// field 34.
	/// </summary>
	public IEnumerator StartTutorial23 ()
	{
		NGUITools.SetActive (this.arrowBoxBooster.gameObject, false);
		yield return new WaitForSeconds (0.1f);
		this.OnClickAction = "none";

		Vector3 boosterPos = GameLevelController.Instance.onDemandBoosters.boosters [1].gameObject.transform.position;
		this.tutorialCircle.transform.position = boosterPos;
		Vector3 pos = this.tutorialCircle.transform.localPosition;
		pos.z = -10;
		this.tutorialCircle.transform.localPosition = pos;
		this.tutorialCircle.transform.localScale = new Vector3 (0.85f, 0.85f, 1f) * GameController.Instance.dialogsMulty;
		this.tutorialCircle.actionStep = "Tutorial23Step1Action";
		this.tutorialCircle.targetField = -1;
		this.tutorialCircle.targetType = string.Empty;
		NGUITools.SetActive (this.tutorialCircle.gameObject, true);
		//arrow
		this.arrowBox.transform.localPosition = pos + (new Vector3(0f,120 * GameController.Instance.dialogsMulty, 0f));
		this.arrowBox.localRotation = Quaternion.Euler (0, 0, 0);

		//girl
		this.girlPanel.transform.localPosition = new Vector3 (0, GameController.Instance.screenHeight * -0.05f, -10);
		if (this.mode == "phone")
			this.girlPanel.transform.localPosition = new Vector3 (0, GameController.Instance.screenHeight * -0.05f, -10);
		this.girlPanel.SetMouse (false);
		this.girlPanel.SetText ("tut_lvl23");
	}

	private void Tutorial23Step1Action ()
	{
		OnClickAction = "none";
		iTween tween = tutorialCircle.gameObject.GetComponent<iTween> ();
		if (tween != null) {
			Destroy (tween);
			this.tutorialCircle.transform.localScale = this.tutorialCircleSize;
		}

		// Field 34 is hard-coded both here and in Tutorial23Step2Action, so the circle and the
		// effect always agree.
		int field = 34;
		Vector3 playAreaPosition = GameLevelController.Instance.playArea.transform.localPosition;
		Vector3 tutorialCircleLocalPosition = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition (field);
		this.tutorialCircle.transform.localPosition = tutorialCircleLocalPosition;
		this.tutorialCircle.transform.localScale = new Vector3 (0.65f, 0.65f, 1f);
		this.tutorialCircle.actionStep = "Tutorial23Step2Action";
		this.tutorialCircle.targetField = -1;
		this.tutorialCircle.targetType = string.Empty;
		tutorialCircleLocalPosition.y -= 100 * GameController.Instance.dialogsMulty;
		this.arrowBox.transform.localPosition = tutorialCircleLocalPosition;
		this.arrowBox.localRotation = Quaternion.Euler (0, 0, 179.9f);
		this.girlPanel.transform.localPosition = new Vector3 (0, GameController.Instance.screenHeight * -0.1f, -10);
		if (this.mode == "phone")
			this.girlPanel.transform.localPosition = new Vector3 (0, GameController.Instance.screenHeight * -0.1f, -10);
		this.girlPanel.SetMouse (false);
		this.girlPanel.SetText ("tut_lvl23_phase2");
	}

	private void Tutorial23Step2Action ()
	{
		int field = 34;
		Jewel jewel = JewelsController.Instance.levelMap.GetJewelByFieldId (field);
		if (jewel != null && jewel.jManager != null) {
			// Without a jewel on field 34, no ice is broken, but the lesson still closes.
			jewel.jManager.BreakIceByBooster();
		}
		
		Destroy (this.gameObject);
	}

	/// <summary>
	/// Lesson 26 is a single message that circles every bomb on the board; a tap on any circle or
	/// on the overlay closes it.
	/// </summary>
	public IEnumerator StartTutorial26 ()
	{
		NGUITools.SetActive (this.arrowBox.gameObject, false);
		NGUITools.SetActive (this.arrowBoxBooster.gameObject, false);
		yield return new WaitForSeconds (0.1f);
		this.OnClickAction = "close";

		// If the list is empty, no circles are made, but the message and the tap to close still
		// work.
		List<int> bombs = JewelsController.Instance.levelMap.GetFieldIdsWithBomb ();
		Vector3 playAreaPosition = GameLevelController.Instance.playArea.transform.localPosition;
		for (int i = 0; i < bombs.Count; i++) {
			Vector3 targetFieldPosition = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition (bombs [i]);
			// AddChild instantiates a copy of the circle under this overlay, so the copies are
			// destroyed with it. A copy takes the template's active state, which is why each one
			// is activated below. The template itself is left where it is.
			GameObject newCirc = NGUITools.AddChild (this.gameObject, tutorialCircle.gameObject);
			newCirc.transform.localPosition = targetFieldPosition;
			newCirc.transform.localScale = new Vector3 (0.55f, 0.55f, 1f) * GameController.Instance.dialogsMulty;
			TutorialCircleManager circleManager = newCirc.GetComponent<TutorialCircleManager>();
			// Each copy gets its own step and target settings, since copies of a shared template
			// must not rely on the template's current values.
			circleManager.actionStep = "close";
			circleManager.targetField = -1;
			circleManager.targetType = string.Empty;
			NGUITools.SetActive (newCirc, true);
		}

		this.girlPanel.transform.localPosition = new Vector3 (0, GameController.Instance.screenHeight * 0.2f, -10);
		if (this.mode == "phone")
			this.girlPanel.transform.localPosition = new Vector3 (0, GameController.Instance.screenHeight * 0.2f, -10);
		this.girlPanel.SetMouse (true);
		this.girlPanel.SetText ("tut_lvl26_in_game");

		this.gameObject.GetComponent<BoxCollider> ().enabled = true;
		this.background.gameObject.GetComponent<BoxCollider> ().enabled = false;

		GameLevelController.Instance.ResetTutorial (this.gameObject);
	}

	/// <summary>
	/// Lesson 29: the player taps booster button index 3, then performs one swap on fields 78 and
	/// 79 that is flagged as a booster swap.
	/// </summary>
	public IEnumerator StartTutorial29 ()
	{
		NGUITools.SetActive (this.arrowBoxBooster.gameObject, false);
		yield return new WaitForSeconds (0.1f);
		this.OnClickAction = "none";

		Vector3 boosterPos = GameLevelController.Instance.onDemandBoosters.boosters [3].gameObject.transform.position;
		this.tutorialCircle.transform.position = boosterPos;
		Vector3 pos = this.tutorialCircle.transform.localPosition;
		pos.z = -10;
		this.tutorialCircle.transform.localPosition = pos;
		this.tutorialCircle.transform.localScale = new Vector3 (0.85f, 0.85f, 1f) * GameController.Instance.dialogsMulty;
		this.tutorialCircle.actionStep = "Tutorial29Step1Action";
		this.tutorialCircle.targetField = -1;
		this.tutorialCircle.targetType = string.Empty;
		NGUITools.SetActive (this.tutorialCircle.gameObject, true);
		//arrow
		this.arrowBox.transform.localPosition = pos + (new Vector3(0f,120 * GameController.Instance.dialogsMulty, 0f));
		this.arrowBox.localRotation = Quaternion.Euler (0, 0, 0);

		//girl
		this.girlPanel.transform.localPosition = new Vector3 (0, GameController.Instance.screenHeight * -0.05f, -10);
		if (this.mode == "phone")
			this.girlPanel.transform.localPosition = new Vector3 (0, GameController.Instance.screenHeight * -0.05f, -10);
		this.girlPanel.SetMouse (false);
		this.girlPanel.SetText ("tut_lvl29");
	}

	private IEnumerator Tutorial29Step1Action ()
	{
		// The circle is deactivated before the 0.1 s wait, so it leaves view and can take no
		// further taps while the swap highlights are being set up.
		NGUITools.SetActive (this.tutorialCircle.gameObject, false);

		yield return new WaitForSeconds (0.1f);

		this.OnClickAction = "none";
		int field = 79;
		Vector3 playAreaPosition = GameLevelController.Instance.playArea.transform.localPosition;
		Vector3 targetFieldPosition = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition (field);
		this.tutorial3Boxes.transform.localPosition = targetFieldPosition;
		// A thin strip over field 79 (0.18 high) takes a leftward drag, and the main box on field
		// 78 takes a rightward one, so both sides replay the same swap.
		this.tutorial3Boxes.transform.localScale = new Vector3 (0.55f, 0.18f, 1f) * GameController.Instance.dialogsMulty;
		this.tutorial3Boxes.targetField = field;
		this.tutorial3Boxes.actionStep = "Tutorial29Step2a";
		NGUITools.SetActive (this.tutorial3Boxes.gameObject, true);

		field = 78;
		targetFieldPosition = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition (field);
		this.tutorial1Boxes.transform.localPosition = targetFieldPosition;
		this.tutorial1Boxes.transform.localScale = new Vector3 (0.55f, 0.55f, 1f) * GameController.Instance.dialogsMulty;
		this.tutorial1Boxes.targetField = field;
		this.tutorial1Boxes.actionStep = "Tutorial29Step2";
		NGUITools.SetActive (this.tutorial1Boxes.gameObject, true);

		// The arrow goes two field widths left of field 78; rotated 90 degrees, it points right
		// toward the box.
		targetFieldPosition.x -= GameController.Instance.fieldSize * 2;
		this.arrowBox.localPosition = targetFieldPosition;
		this.arrowBox.localRotation = Quaternion.Euler (0, 0, 90);
		this.girlPanel.transform.localPosition = new Vector3 (0, GameController.Instance.screenHeight * 0.2f, -10);
		if (this.mode == "phone")
			this.girlPanel.transform.localPosition = new Vector3 (0, GameController.Instance.screenHeight * 0.2f, -10);
		this.girlPanel.SetMouse (false);
		this.girlPanel.SetText ("tut_lvl29_phase2");
	}

	private void Tutorial29Step2 (int targetField, Vector2 delta)
	{
		// Lesson 29 reverses the usual roles: the main box on field 78 accepts a rightward drag.
		if (delta.x > 5 && Mathf.Abs (delta.x) > Mathf.Abs (delta.y)) {
			this.tutorial1Boxes.actionStep = "none";
			UDebug.Log ("do action with field " + targetField);
			NGUITools.SetActive (this.arrowBox.gameObject, false);
			NGUITools.SetActive (this.tutorial3Boxes.gameObject, false);
			NGUITools.SetActive (this.tutorial1Boxes.gameObject, false);
			this.background.alpha = 0.2f;
			Jewel jewel = JewelsController.Instance.levelMap.GetJewelByFieldId (targetField);
			if (jewel == null) {
				UDebug.LogError ("cannot get jevel by field id = " + targetField);
				NGUITools.SetActive (this.gameObject, false);
				return;
			}

			// The flag is set before SendMessage because the jewel's OnDrag runs synchronously
			// inside that call and must already see booster-swap mode.
			JewelsController.Instance.boosterSwapMode = true;
			jewel.jManager.allowDrugChecking = true;
			jewel.jManager.SendMessage ("OnDrag", new Vector2 (GameController.Instance.fieldSize, 0));

			Destroy (this.gameObject);
		}
	}

	private void Tutorial29Step2a (int targetField, Vector2 delta)
	{
		// The partner strip on field 79 accepts a leftward drag and sets the same flag before
		// replaying it.
		if (delta.x < -5 && Mathf.Abs (delta.x) > Mathf.Abs (delta.y)) {
			this.tutorial1Boxes.actionStep = "none";
			UDebug.Log ("do action with field " + targetField);
			NGUITools.SetActive (this.arrowBox.gameObject, false);
			NGUITools.SetActive (this.tutorial3Boxes.gameObject, false);
			NGUITools.SetActive (this.tutorial1Boxes.gameObject, false);
			this.background.alpha = 0.2f;
			Jewel jewel = JewelsController.Instance.levelMap.GetJewelByFieldId (targetField);
			if (jewel == null) {
				UDebug.LogError ("cannot get jevel by field id = " + targetField);
				NGUITools.SetActive (this.gameObject, false);
				return;
			}

			JewelsController.Instance.boosterSwapMode = true;
			jewel.jManager.allowDrugChecking = true;
			jewel.jManager.SendMessage ("OnDrag", new Vector2 (-GameController.Instance.fieldSize, 0));

			Destroy (this.gameObject);
		}
	}

	/// <summary>
	/// Lesson 31 is a single message: one box on field 75 with the arrow two fields below, and a
	/// tap on the box or the overlay closes it.
	/// </summary>
	public IEnumerator StartTutorial31 ()
	{
		NGUITools.SetActive (this.arrowBoxBooster.gameObject, false);
		yield return new WaitForSeconds (0.1f);
		NGUITools.SetActive (this.tutorial1Boxes.gameObject, true);

		this.OnClickAction = "close";
		int field = 75;
		Vector3 playAreaPosition = GameLevelController.Instance.playArea.transform.localPosition;
		Vector3 targetFieldPosition = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition (field);
		this.tutorial1Boxes.transform.localPosition = targetFieldPosition;
		this.tutorial1Boxes.transform.localScale = new Vector3 (0.55f, 0.55f, 1f) * GameController.Instance.dialogsMulty;
		// -1 and "close" turn the drag box into a plain close button here, and the -1 keeps
		// BoxClicked from starting its field click pause.
		this.tutorial1Boxes.targetField = -1;
		this.tutorial1Boxes.actionStep = "close";

		targetFieldPosition.y -= GameController.Instance.fieldSize * 2;
		this.arrowBox.localPosition = targetFieldPosition;
		this.arrowBox.localRotation = Quaternion.Euler (0, 0, 180);
		this.girlPanel.transform.localPosition = new Vector3 (0, GameController.Instance.screenHeight * 0.2f, -10);
		if (this.mode == "phone")
			this.girlPanel.transform.localPosition = new Vector3 (0, GameController.Instance.screenHeight * 0.2f, -10);
		this.girlPanel.SetMouse (true);
		this.girlPanel.SetText ("tut_lvl31");
		this.gameObject.GetComponent<BoxCollider> ().enabled = true;
		this.background.gameObject.GetComponent<BoxCollider> ().enabled = false;

		GameLevelController.Instance.ResetTutorial (this.gameObject);
	}

	/// <summary>
	/// Lesson 34: a circle on a button near the top-right corner. Taps elsewhere punch the circle
	/// as a hint, a tap on the circle hides everything for 3.5 s, and then a large central circle
	/// waits for a final tap.
	/// </summary>
	public IEnumerator StartTutorial34 ()
	{
		NGUITools.SetActive (this.arrowBox.gameObject, false);
		yield return new WaitForSeconds (0.1f);
		// Until the circle is tapped, any tap on the overlay only plays the help punch.
		this.OnClickAction = "Tutorial34Step1Help";

		// The circle sits 32 units in from the right edge and 51 down from screenHeight. On a 640
		// x 960 layout with dialogsMulty 1 it lands at (288, 909, -10), with the booster arrow 40
		// units to its left at (248, 909).
		Vector3 placePosition = new Vector3 (GameController.Instance.screenWidth / 2 - 32 * GameController.Instance.dialogsMulty, GameController.Instance.screenHeight - 51 * GameController.Instance.dialogsMulty, -10);
		this.tutorialCircle.transform.localPosition = placePosition;
		this.tutorialCircle.transform.localScale = new Vector3 (0.95f, 0.95f, 1f) * GameController.Instance.dialogsMulty;
		this.tutorialCircle.actionStep = "Tutorial34Step1Action";
		this.tutorialCircle.targetField = -1;
		this.tutorialCircle.targetType = string.Empty;
		NGUITools.SetActive (this.tutorialCircle.gameObject, true);
		//arrow
		this.arrowBoxBooster.transform.localPosition = placePosition - (new Vector3(40 * GameController.Instance.dialogsMulty, 0, 0));
		//girl
		Vector3 girlPanelPos = new Vector3 (placePosition.x - 170 * GameController.Instance.dialogsMulty, placePosition.y - 10 * GameController.Instance.dialogsMulty, -10);
		// With the same numbers, the speech panel sits at (118, 899, -10), and phones move it
		// another 50 units left to (68, 899, -10).
		if (mode == "phone")
			girlPanelPos -= new Vector3(50f * GameController.Instance.dialogsMulty, 0f, 0f);
		this.girlPanel.transform.localPosition = girlPanelPos;
		this.girlPanel.SetMouse (false);
		this.girlPanel.SetText ("Tutorial.T34.Step1");
	}

	/// <summary>
	/// Help punch for the circle, shared in form with Tutorial46Step1Help.
	/// </summary>
	private void Tutorial34Step1Help ()
	{
		// A punch still running is cut off and the circle is put back to its saved rest size
		// first. Otherwise a repeated tap would save a half-punched scale and the circle would
		// keep growing.
		iTween tween = tutorialCircle.gameObject.GetComponent<iTween> ();
		if (tween != null) {
			Destroy (tween);
			this.tutorialCircle.transform.localScale = this.tutorialCircleSize;
		}
		// On the first tap there is no tween, so the current scale (0.95 times dialogsMulty) is
		// saved as the rest size.
		this.tutorialCircleSize = this.tutorialCircle.transform.localScale;
		
		Hashtable hashtable = new Hashtable ();
		// The punch amount equals the current scale, so the circle briefly swings by up to its own
		// size over one second.
		hashtable.Add ("amount", this.tutorialCircle.transform.localScale * 1.0f);
		hashtable.Add ("islocal", true);
		hashtable.Add ("time", 1.0f);
		iTween.PunchScale (this.tutorialCircle.gameObject, hashtable);
	}

	/// <summary>
	/// Hides step 1 by moving the circle and arrow far off screen instead of deactivating them, so
	/// the same circle object can be reused in step 2 without reactivating it.
	/// </summary>
	private void Tutorial34Step1Action ()
	{
		OnClickAction = "none";
		this.tutorialCircle.transform.localPosition = new Vector3 (0, -1000, 0);
		this.arrowBoxBooster.transform.localPosition = new Vector3 (0, -2000, 0);
		// Hiding the panel and disabling the background sprite uncovers the screen for the 3.5 s
		// wait; taps during the wait hit the "none" state.
		NGUITools.SetActive (this.girlPanel.gameObject, false);
		this.background.enabled = false;
		StartCoroutine (Tutorial34WaitForStep2());
	}

	/// <summary>
	/// Step 2 of lesson 34: after 3.5 s of scaled time, shows a large circle near the screen centre
	/// and lets a tap on the overlay run Tutorial34Step2Action.
	/// </summary>
	private IEnumerator Tutorial34WaitForStep2()
	{
		yield return new WaitForSeconds(3.5f);
		NGUITools.SetActive (this.girlPanel.gameObject, true);
		this.background.enabled = true;
		this.OnClickAction = "Tutorial34Step2Action";
		// Starting from Vector3.one gives (1, 1, -10); adding 40 units up puts the circle at (1,
		// 41, -10) when dialogsMulty is 1, and at (1, 81, -10) when it is 2.
		Vector3 pos = Vector3.one;
		pos.z = -10;
		this.tutorialCircle.transform.localPosition = pos + (new Vector3 (0, 40, 0) * GameController.Instance.dialogsMulty);
		this.tutorialCircle.transform.localScale = new Vector3 (1.92f, 2.32f, 1) * GameController.Instance.dialogsMulty;
		this.tutorialCircle.actionStep = "Tutorial34Step2Action";
		this.tutorialCircle.targetField = -1;
		//girl
		this.girlPanel.transform.localPosition = new Vector3 (0, 100 * GameController.Instance.dialogsMulty, -10);
		this.girlPanel.SetMouse (true);
		this.girlPanel.SetText ("Tutorial.T34.Step2");
		
		// Polls every 0.5 s until the circle's step name changes, which Tutorial34Step2Action does
		// just before destroying the overlay; destroying the object also stops this coroutine.
		do {
			yield return new WaitForSeconds (0.5f);				
		} while (tutorialCircle.actionStep == "Tutorial34Step2Action");
	}

	/// <summary>
	/// Clears the circle's step name so the polling loop above can end, then removes the overlay.
	/// </summary>
	private void Tutorial34Step2Action ()
	{
		tutorialCircle.actionStep = "none";
		Destroy (this.gameObject);
	}

	/// <summary>
	/// Lesson 41: a pulsing box at the screen centre must be tapped; taps elsewhere punch it, and
	/// after the tap a message closes on the next tap.
	/// </summary>
	public IEnumerator StartTutorial41 ()
	{
		NGUITools.SetActive (this.arrowBox.gameObject, false);
		NGUITools.SetActive (this.arrowBoxBooster.gameObject, false);
		yield return new WaitForSeconds (0.1f);
		this.OnClickAction = "Tutorial41Step1Help";

		// 77 is only passed back as the box's target field; the box's own position is fixed at the
		// centre, (1, 1, -10).
		int field = 77;
		Vector3 pos = Vector3.one;
		pos.z = -10;
		this.tutorial2Boxes.transform.localPosition = pos;
		this.tutorial2Boxes.transform.localScale = new Vector3 (0.55f, 0.5f, 1f) * GameController.Instance.dialogsMulty;
		NGUITools.SetActive (this.tutorial2Boxes.gameObject, true);
		this.tutorial2Boxes.targetField = field;
		this.tutorial2Boxes.actionStep = "Tutorial41Step2";

		// The lesson 41 helper is placed at the same spot on z = -11, one unit off the box's depth
		// of -10.
		pos.z = -11;
		this.tutorial41Manager.transform.localPosition = pos;
		this.tutorial41Manager.transform.localScale = new Vector3 (0.55f, 0.5f, 1f) * GameController.Instance.dialogsMulty;

		// Near the top-left: on a 640 x 960 layout with dialogsMulty 1, x = -320 + 120 = -200 and
		// y = 960 × 0.8 = 768, and phones shift it 90 units right to x = -110.
		this.girlPanel.transform.localPosition = new Vector3 (0 - GameController.Instance.screenWidth / 2 + 120 * GameController.Instance.dialogsMulty, GameController.Instance.screenHeight * 0.8f, -10);
		if (this.mode == "phone")
			this.girlPanel.transform.localPosition += new Vector3 (90 * GameController.Instance.dialogsMulty, 0, 0);
		this.girlPanel.SetMouse (false);
		this.girlPanel.SetText ("Tutorial.T41.Step1");
	}

	/// <summary>
	/// Help punch for the lesson 41 box, working like Tutorial34Step1Help but with half the
	/// amplitude.
	/// </summary>
	private void Tutorial41Step1Help ()
	{
		
		iTween tween = tutorial2Boxes.gameObject.GetComponent<iTween> ();
		if (tween != null) {
			Destroy (tween);
			this.tutorial2Boxes.transform.localScale = this.tutorial2BoxesSize;
		}
		this.tutorial2BoxesSize = this.tutorial2Boxes.transform.localScale;
		
		Hashtable hashtable = new Hashtable ();
		// Half the rest scale per axis: a rest scale of (0.55, 0.5) with dialogsMulty 1 punches by
		// (0.275, 0.25).
		hashtable.Add ("amount", this.tutorial2Boxes.transform.localScale * 0.5f);
		hashtable.Add ("islocal", true);
		hashtable.Add ("time", 1.0f);
		iTween.PunchScale (this.tutorial2Boxes.gameObject, hashtable);
	}

	public void Tutorial41FieldAction (int field)
	{
	}

	private IEnumerator Tutorial41Step2 ()
	{
		// "close" is set before the wait, so a tap during the 0.7 s hidden pause already closes
		// the lesson.
		this.OnClickAction = "close";
		NGUITools.SetActive (this.tutorial2Boxes.gameObject, false);
		// The background sprite is turned off here and not turned back on before the lesson
		// closes.
		this.background.enabled = false;
		// The speech panel and the helper are parked at y = -1000, off screen, and the panel comes
		// back at 60% of screen height after 0.7 s.
		this.girlPanel.transform.localPosition = new Vector3 (0, -1000, -10);
		this.tutorial41Manager.transform.localPosition = new Vector3 (0, -1000, 0);
		yield return new WaitForSeconds (0.7f);
		this.girlPanel.transform.localPosition = new Vector3 (0, GameController.Instance.screenHeight * 0.6f, -10);
		this.girlPanel.SetMouse (true);
		this.girlPanel.SetText ("Tutorial.T41.Step2");

		this.gameObject.GetComponent<BoxCollider> ().enabled = true;
		this.background.gameObject.GetComponent<BoxCollider> ().enabled = false;

		GameLevelController.Instance.ResetTutorial (this.gameObject);
	}

	/// <summary>
	/// Lesson 42 is one large central circle with a message; a tap on it or anywhere on the overlay
	/// ends the lesson at once.
	/// </summary>
	public IEnumerator StartTutorial42 ()
	{
		NGUITools.SetActive (this.arrowBox.gameObject, false);
		NGUITools.SetActive (this.arrowBoxBooster.gameObject, false);
		yield return new WaitForSeconds (0.1f); 
		// The same step name goes into OnClickAction and the circle's actionStep, so OnClick and
		// BoxClicked both reach Tutorial42Step1Action.
		this.OnClickAction = "Tutorial42Step1Action";

		Vector3 pos = Vector3.one;
		pos.z = -10;
		this.tutorialCircle.transform.localPosition = pos + (new Vector3 (0, 40, 0) * GameController.Instance.dialogsMulty);
		this.tutorialCircle.transform.localScale = new Vector3 (1.92f, 2.32f, 1) * GameController.Instance.dialogsMulty;
		this.tutorialCircle.actionStep = "Tutorial42Step1Action";
		this.tutorialCircle.targetField = -1;
		NGUITools.SetActive (this.tutorialCircle.gameObject, true);

		//girl
		this.girlPanel.transform.localPosition = new Vector3 (0, 100 * GameController.Instance.dialogsMulty, -10);
		this.girlPanel.SetMouse (true);
		this.girlPanel.SetText ("Tutorial.T42.Step1");
	}

	private void Tutorial42Step1Action ()
	{
		// Lesson 42 has no second phase; the first tap removes the overlay.
		Destroy (this.gameObject);
	}

	/// <summary>
	/// Lesson 46 has the same structure as lesson 34, with the circle lower down the right edge and
	/// a one-second pause before a closing message.
	/// </summary>
	public IEnumerator StartTutorial46 ()
	{
		NGUITools.SetActive (this.arrowBox.gameObject, false);
		yield return new WaitForSeconds (0.1f);
		this.OnClickAction = "Tutorial46Step1Help";

		// 135 units down from screenHeight instead of 51; on a 640 x 960 layout with dialogsMulty
		// 1, the circle sits at (288, 825, -10) and the panel at (118, 845, -10).
		Vector3 placePosition = new Vector3 (GameController.Instance.screenWidth / 2 - 32 * GameController.Instance.dialogsMulty, GameController.Instance.screenHeight - 135 * GameController.Instance.dialogsMulty, -10);
		this.tutorialCircle.transform.localPosition = placePosition;
		this.tutorialCircle.transform.localScale = new Vector3 (0.95f, 0.95f, 1f) * GameController.Instance.dialogsMulty;
		this.tutorialCircle.actionStep = "Tutorial46Step1Action";
		this.tutorialCircle.targetField = -1;
		this.tutorialCircle.targetType = string.Empty;
		NGUITools.SetActive (this.tutorialCircle.gameObject, true);
		//arrow
		this.arrowBoxBooster.transform.localPosition = placePosition - (new Vector3(40 * GameController.Instance.dialogsMulty, 0, 0));
		//girl
		Vector3 girlPanelPos = new Vector3 (placePosition.x - 170 * GameController.Instance.dialogsMulty, placePosition.y + 20 * GameController.Instance.dialogsMulty, -10);
		if (mode == "phone")
			girlPanelPos -= new Vector3(50f * GameController.Instance.dialogsMulty, 0f, 0f);
		this.girlPanel.transform.localPosition = girlPanelPos;
		this.girlPanel.SetMouse (false);
		this.girlPanel.SetText ("Tutorial.T46.Step1");
	}

	/// <summary>
	/// Help punch for lesson 46, identical in form to Tutorial34Step1Help and sharing the saved
	/// tutorialCircleSize with it.
	/// </summary>
	private void Tutorial46Step1Help ()
	{
		iTween tween = tutorialCircle.gameObject.GetComponent<iTween> ();
		if (tween != null) {
			Destroy (tween);
			this.tutorialCircle.transform.localScale = this.tutorialCircleSize;
		}
		this.tutorialCircleSize = this.tutorialCircle.transform.localScale;
		
		Hashtable hashtable = new Hashtable ();
		hashtable.Add ("amount", this.tutorialCircle.transform.localScale * 1.0f);
		hashtable.Add ("islocal", true);
		hashtable.Add ("time", 1.0f);
		iTween.PunchScale (this.tutorialCircle.gameObject, hashtable);
	}

	private void Tutorial46Step1Action ()
	{
		OnClickAction = "none";
		// Unlike lesson 34, the circle is deactivated here; step 2 of this lesson does not use it
		// again.
		NGUITools.SetActive (this.tutorialCircle.gameObject, false);
		this.arrowBoxBooster.transform.localPosition = new Vector3 (0, -2000, 0);
		this.girlPanel.transform.localPosition = new Vector3 (0, -2000, -10);
		this.background.enabled = false;
		StartCoroutine (Tutorial46Step2());
	}

	/// <summary>
	/// After one second, brings back the background and the panel at 60% of screen height and
	/// switches to close-on-tap.
	/// </summary>
	private IEnumerator Tutorial46Step2()
	{
		yield return new WaitForSeconds(1f);
		this.background.enabled = true;
		this.OnClickAction = "close";
		this.girlPanel.transform.localPosition = new Vector3 (0, GameController.Instance.screenHeight * 0.6f, -10);
		this.girlPanel.SetMouse (true);
		this.girlPanel.SetText ("Tutorial.T46.Step2");

		// The same collider swap and hand-off that every closing phase uses, so the next tap on
		// the overlay reaches OnClick's "close" case.
		this.gameObject.GetComponent<BoxCollider> ().enabled = true;
		this.background.gameObject.GetComponent<BoxCollider> ().enabled = false;
		GameLevelController.Instance.ResetTutorial (this.gameObject);
	}

	/// <summary>
	/// Lessons 51, 61, 71, 81, 91 and 101 share one pattern: a large central circle with a message;
	/// a tap hides everything for a fixed pause, and then a message closes on the next tap.
	/// </summary>
	public IEnumerator StartTutorial51 ()
	{
		NGUITools.SetActive (this.arrowBox.gameObject, false);
		NGUITools.SetActive (this.arrowBoxBooster.gameObject, false);
		yield return new WaitForSeconds (0.1f); 
		// Shared with the circle's actionStep, so a tap on the circle or anywhere on the overlay
		// starts step 2.
		this.OnClickAction = "Tutorial51Step1Action";

		Vector3 pos = Vector3.one;
		pos.z = -10;
		this.tutorialCircle.transform.localPosition = pos + (new Vector3 (0, 40, 0) * GameController.Instance.dialogsMulty);
		this.tutorialCircle.transform.localScale = new Vector3 (1.92f, 2.32f, 1) * GameController.Instance.dialogsMulty;
		this.tutorialCircle.actionStep = "Tutorial51Step1Action";
		this.tutorialCircle.targetField = -1;
		NGUITools.SetActive (this.tutorialCircle.gameObject, true);

		//girl
		this.girlPanel.transform.localPosition = new Vector3 (0, 100 * GameController.Instance.dialogsMulty, -10);
		this.girlPanel.SetMouse (true);
		this.girlPanel.SetText ("Tutorial.T51.Step1");
	}

	private void Tutorial51Step1Action ()
	{
		OnClickAction = "none";
		// Panel and booster arrow are parked at y = -2000 and the background sprite is disabled
		// during the pause; taps meanwhile hit the "none" state.
		NGUITools.SetActive (this.tutorialCircle.gameObject, false);
		this.arrowBoxBooster.transform.localPosition = new Vector3 (0, -2000, 0);
		this.girlPanel.transform.localPosition = new Vector3 (0, -2000, -10);
		this.background.enabled = false;
		StartCoroutine(Tutorial51Step2());
	}

	private IEnumerator Tutorial51Step2()
	{
		// The pause is 2.5 s of scaled time here and in lesson 61, 1.5 s in lesson 71 and 1.8 s in
		// lessons 81, 91 and 101.
		yield return new WaitForSeconds(2.5f);
		this.background.enabled = true;
		this.OnClickAction = "close";
		this.girlPanel.transform.localPosition = new Vector3 (0, GameController.Instance.screenHeight * 0.6f, -10);
		this.girlPanel.SetMouse (true);
		this.girlPanel.SetText ("Tutorial.T51.Step2");

		this.gameObject.GetComponent<BoxCollider> ().enabled = true;
		this.background.gameObject.GetComponent<BoxCollider> ().enabled = false;
		GameLevelController.Instance.ResetTutorial (this.gameObject);
	}

	public IEnumerator StartTutorial61 ()
	{
		NGUITools.SetActive (this.arrowBox.gameObject, false);
		NGUITools.SetActive (this.arrowBoxBooster.gameObject, false);
		yield return new WaitForSeconds (0.1f); 
		// Same wiring as lesson 51: OnClickAction and the circle both carry the step name.
		this.OnClickAction = "Tutorial61Step1Action";

		Vector3 pos = Vector3.one;
		pos.z = -10;
		this.tutorialCircle.transform.localPosition = pos + (new Vector3 (0, 40, 0) * GameController.Instance.dialogsMulty);
		this.tutorialCircle.transform.localScale = new Vector3 (1.92f, 2.32f, 1) * GameController.Instance.dialogsMulty;
		this.tutorialCircle.actionStep = "Tutorial61Step1Action";
		this.tutorialCircle.targetField = -1;
		NGUITools.SetActive (this.tutorialCircle.gameObject, true);

		//girl
		this.girlPanel.transform.localPosition = new Vector3 (0, 100 * GameController.Instance.dialogsMulty, -10);
		this.girlPanel.SetMouse (true);
		this.girlPanel.SetText ("Tutorial.T61.Step1");
	}

	private void Tutorial61Step1Action ()
	{
		OnClickAction = "none";
		NGUITools.SetActive (this.tutorialCircle.gameObject, false);
		this.arrowBoxBooster.transform.localPosition = new Vector3 (0, -2000, 0);
		this.girlPanel.transform.localPosition = new Vector3 (0, -2000, -10);
		this.background.enabled = false;
		StartCoroutine(Tutorial61Step2());
	}

	private IEnumerator Tutorial61Step2()
	{
		// After the 2.5 s pause, restores the background and panel and arms close-on-tap, as in
		// lesson 51.
		yield return new WaitForSeconds(2.5f);
		this.background.enabled = true;
		this.OnClickAction = "close";
		this.girlPanel.transform.localPosition = new Vector3 (0, GameController.Instance.screenHeight * 0.6f, -10);
		this.girlPanel.SetMouse (true);
		this.girlPanel.SetText ("Tutorial.T61.Step2");
		
		this.gameObject.GetComponent<BoxCollider> ().enabled = true;
		this.background.gameObject.GetComponent<BoxCollider> ().enabled = false;
		GameLevelController.Instance.ResetTutorial (this.gameObject);
	}

	public IEnumerator StartTutorial71 ()
	{
		NGUITools.SetActive (this.arrowBox.gameObject, false);
		NGUITools.SetActive (this.arrowBoxBooster.gameObject, false);
		yield return new WaitForSeconds (0.1f); 
		// Same wiring as lesson 51, with a shorter pause in step 2.
		this.OnClickAction = "Tutorial71Step1Action";

		Vector3 pos = Vector3.one;
		pos.z = -10;
		this.tutorialCircle.transform.localPosition = pos + (new Vector3 (0, 40, 0) * GameController.Instance.dialogsMulty);
		this.tutorialCircle.transform.localScale = new Vector3 (1.92f, 2.32f, 1) * GameController.Instance.dialogsMulty;
		this.tutorialCircle.actionStep = "Tutorial71Step1Action";
		this.tutorialCircle.targetField = -1;
		NGUITools.SetActive (this.tutorialCircle.gameObject, true);

		//girl
		this.girlPanel.transform.localPosition = new Vector3 (0, 100 * GameController.Instance.dialogsMulty, -10);
		this.girlPanel.SetMouse (true);
		this.girlPanel.SetText ("Tutorial.T71.Step1");
	}

	private void Tutorial71Step1Action ()
	{
		OnClickAction = "none";
		NGUITools.SetActive (this.tutorialCircle.gameObject, false);
		this.arrowBoxBooster.transform.localPosition = new Vector3 (0, -2000, 0);
		this.girlPanel.transform.localPosition = new Vector3 (0, -2000, -10);
		this.background.enabled = false;
		StartCoroutine(Tutorial71Step2());
	}

	private IEnumerator Tutorial71Step2()
	{
		// 1.5 s pause, the shortest of this group of lessons.
		yield return new WaitForSeconds(1.5f);
		this.background.enabled = true;
		this.OnClickAction = "close";
		this.girlPanel.transform.localPosition = new Vector3 (0, GameController.Instance.screenHeight * 0.6f, -10);
		this.girlPanel.SetMouse (true);
		this.girlPanel.SetText ("Tutorial.T71.Step2");
		
		this.gameObject.GetComponent<BoxCollider> ().enabled = true;
		this.background.gameObject.GetComponent<BoxCollider> ().enabled = false;
		GameLevelController.Instance.ResetTutorial (this.gameObject);
	}

	public IEnumerator StartTutorial81 ()
	{
		NGUITools.SetActive (this.arrowBox.gameObject, false);
		NGUITools.SetActive (this.arrowBoxBooster.gameObject, false);
		yield return new WaitForSeconds (0.1f); 
		// Same wiring as lesson 51.
		this.OnClickAction = "Tutorial81Step1Action";

		Vector3 pos = Vector3.one;
		pos.z = -10;
		this.tutorialCircle.transform.localPosition = pos + (new Vector3 (0, 40, 0) * GameController.Instance.dialogsMulty);
		this.tutorialCircle.transform.localScale = new Vector3 (1.92f, 2.32f, 1) * GameController.Instance.dialogsMulty;
		this.tutorialCircle.actionStep = "Tutorial81Step1Action";
		this.tutorialCircle.targetField = -1;
		NGUITools.SetActive (this.tutorialCircle.gameObject, true);

		//girl
		this.girlPanel.transform.localPosition = new Vector3 (0, 100 * GameController.Instance.dialogsMulty, -10);
		this.girlPanel.SetMouse (true);
		this.girlPanel.SetText ("Tutorial.T81.Step1");
	}

	private void Tutorial81Step1Action ()
	{
		OnClickAction = "none";
		NGUITools.SetActive (this.tutorialCircle.gameObject, false);
		this.arrowBoxBooster.transform.localPosition = new Vector3 (0, -2000, 0);
		this.girlPanel.transform.localPosition = new Vector3 (0, -2000, -10);
		this.background.enabled = false;
		StartCoroutine(Tutorial81Step2());
	}

	private IEnumerator Tutorial81Step2()
	{
		// 1.8 s pause, then the closing message with the usual collider swap.
		yield return new WaitForSeconds(1.8f);
		this.background.enabled = true;
		this.OnClickAction = "close";
		this.girlPanel.transform.localPosition = new Vector3 (0, GameController.Instance.screenHeight * 0.6f, -10);
		this.girlPanel.SetMouse (true);
		this.girlPanel.SetText ("Tutorial.T81.Step2");
		
		this.gameObject.GetComponent<BoxCollider> ().enabled = true;
		this.background.gameObject.GetComponent<BoxCollider> ().enabled = false;
		GameLevelController.Instance.ResetTutorial (this.gameObject);
	}

	public IEnumerator StartTutorial91 ()
	{
		NGUITools.SetActive (this.arrowBox.gameObject, false);
		NGUITools.SetActive (this.arrowBoxBooster.gameObject, false);
		yield return new WaitForSeconds (0.1f); 
		// Same wiring as lesson 51; step 2 of this lesson additionally freezes time after the
		// closing message appears.
		this.OnClickAction = "Tutorial91Step1Action";

		Vector3 pos = Vector3.one;
		pos.z = -10;
		this.tutorialCircle.transform.localPosition = pos + (new Vector3 (0, 40, 0) * GameController.Instance.dialogsMulty);
		this.tutorialCircle.transform.localScale = new Vector3 (1.92f, 2.32f, 1) * GameController.Instance.dialogsMulty;
		this.tutorialCircle.actionStep = "Tutorial91Step1Action";
		this.tutorialCircle.targetField = -1;
		NGUITools.SetActive (this.tutorialCircle.gameObject, true);

		//girl
		this.girlPanel.transform.localPosition = new Vector3 (0, 100 * GameController.Instance.dialogsMulty, -10);
		this.girlPanel.SetMouse (true);
		this.girlPanel.SetText ("Tutorial.T91.Step1");
	}

	private void Tutorial91Step1Action ()
	{
		OnClickAction = "none";
		NGUITools.SetActive (this.tutorialCircle.gameObject, false);
		this.arrowBoxBooster.transform.localPosition = new Vector3 (0, -2000, 0);
		this.girlPanel.transform.localPosition = new Vector3 (0, -2000, -10);
		this.background.enabled = false;
		StartCoroutine(Tutorial91Step2());
	}

	private IEnumerator Tutorial91Step2()
	{
		// Everything from here to ResetTutorial matches lesson 81; only the trailing freeze
		// differs.
		yield return new WaitForSeconds(1.8f);
		this.background.enabled = true;
		this.OnClickAction = "close";
		this.girlPanel.transform.localPosition = new Vector3 (0, GameController.Instance.screenHeight * 0.6f, -10);
		this.girlPanel.SetMouse (true);
		this.girlPanel.SetText ("Tutorial.T91.Step2");
		
		this.gameObject.GetComponent<BoxCollider> ().enabled = true;
		this.background.gameObject.GetComponent<BoxCollider> ().enabled = false;
		GameLevelController.Instance.ResetTutorial (this.gameObject);
		// The freeze must come after every WaitForSeconds here, because those waits use scaled
		// time and would never end at time scale 0. Closing through BoxClicked or OnClick "close"
		// sets the time scale back to 1.
		yield return new WaitForSeconds(1f);
		Time.timeScale = 0.0f;
	}

	public IEnumerator StartTutorial101 ()
	{
		NGUITools.SetActive (this.arrowBox.gameObject, false);
		NGUITools.SetActive (this.arrowBoxBooster.gameObject, false);
		yield return new WaitForSeconds (0.1f); 
		// Same wiring as lesson 51, with the step 2 pause shared by lessons 81 and 91.
		this.OnClickAction = "Tutorial101Step1Action";

		Vector3 pos = Vector3.one;
		pos.z = -10;
		this.tutorialCircle.transform.localPosition = pos + (new Vector3 (0, 40, 0) * GameController.Instance.dialogsMulty);
		this.tutorialCircle.transform.localScale = new Vector3 (1.92f, 2.32f, 1) * GameController.Instance.dialogsMulty;
		this.tutorialCircle.actionStep = "Tutorial101Step1Action";
		this.tutorialCircle.targetField = -1;
		NGUITools.SetActive (this.tutorialCircle.gameObject, true);

		//girl
		this.girlPanel.transform.localPosition = new Vector3 (0, 100 * GameController.Instance.dialogsMulty, -10);
		this.girlPanel.SetMouse (true);
		this.girlPanel.SetText ("Tutorial.T101.Step1");
	}
	
	private void Tutorial101Step1Action ()
	{
		OnClickAction = "none";
		NGUITools.SetActive (this.tutorialCircle.gameObject, false);
		this.arrowBoxBooster.transform.localPosition = new Vector3 (0, -2000, 0);
		this.girlPanel.transform.localPosition = new Vector3 (0, -2000, -10);
		this.background.enabled = false;
		// Step 2 runs as a coroutine started from this object, so destroying the overlay during
		// the pause stops it before it shows the closing message.
		StartCoroutine(Tutorial101Step2());
	}
	
	private IEnumerator Tutorial101Step2()
	{
		yield return new WaitForSeconds(1.8f);
		this.background.enabled = true;
		this.OnClickAction = "close";
		this.girlPanel.transform.localPosition = new Vector3 (0, GameController.Instance.screenHeight * 0.6f, -10);
		this.girlPanel.SetMouse (true);
		this.girlPanel.SetText ("Tutorial.T101.Step2");
		
		this.gameObject.GetComponent<BoxCollider> ().enabled = true;
		this.background.gameObject.GetComponent<BoxCollider> ().enabled = false;
		// Ends like lessons 51 to 81, with the overlay handed over and waiting for the tap that
		// closes it; time is not frozen here, unlike lesson 91.
		GameLevelController.Instance.ResetTutorial (this.gameObject);
	}

}
