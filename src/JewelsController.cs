/*
 * Runs a grid game of pieces and matches from level start to each settled board. Init builds the
 * LevelMap and starts ShowLevelMap, which creates the field and piece views a few at a time and
 * then enables input. Swaps, bombs, star bombs, colorboxes and weapon shots change the map at once
 * and play their view effects. WaitAndRepositionJewels then refills gaps from above, repeating
 * until no sanitizing or matches remain, and only then turns swapping and hints back on. State is
 * shared through the lazily created singleton and the flags allowPlayerSwap, inReposition, lockers
 * and the hint timers that Update reads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class JewelsController : MonoBehaviour
{
	/// <summary>
	/// Backing field for Instance; it stays null until something reads Instance.
	/// </summary>
	private static JewelsController instance;

	/// <summary>
	/// Seconds with no action before Update starts the hint animation on the cached hint pieces.
	/// </summary>
	private float hintDeltaTime = 6f;
	/// <summary>
	/// Seconds between two rounds of amulet key animations in Update.
	/// </summary>
	private float amuletsGlowDelta = 15f;

	/// <summary>
	/// Creates a GameObject with this component on first use and registers it with GameController,
	/// so any caller gets an object even before a level scene has placed one.
	/// </summary>
	public static JewelsController Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject jewelsControllerGO = new GameObject();
				instance = jewelsControllerGO.AddComponent<JewelsController>();
				jewelsControllerGO.name = "JewelsController";
				GameController.Instance.jewelsController = jewelsControllerGO;
			}
			return instance;
		}
	}

	public LevelMap levelMap;

	/// <summary>
	/// Gates player input and weapon runs: ShowLevelMap and a settled reposition set it, while
	/// WeaponKillJewels and DoReshuffle clear it.
	/// </summary>
	[HideInInspector]
	public bool allowPlayerSwap = false;

	[HideInInspector]
	public bool boosterBombMode = false;

	[HideInInspector]
	public bool boosterStealMode = false;

	[HideInInspector]
	public bool boosterBreakMode = false;

	[HideInInspector]
	public bool boosterUnlockMode = false;

	[HideInInspector]
	public bool boosterSwapMode = false;

	/// <summary>
	/// AddNewJewel pre-increments it, so with a value of 40 the next spawned piece gets id 41.
	/// </summary>
	[HideInInspector]
	public int lastIdAdded;

	/// <summary>
	/// Named holds on refilling: WaitAndRepositionJewels keeps retrying every 0.05 s while any
	/// entry remains.
	/// </summary>
	[HideInInspector]
	public List<string> lockers;

	/// <summary>
	/// Null means no hint search has run since the last change; Update fills it and
	/// RepositionJewelsIE clears it after each settled board.
	/// </summary>
	[HideInInspector]
	public List<Field> hintJewelIds = null;

	/// <summary>
	/// Start of the idle period that the hint delay is measured from.
	/// </summary>
	[HideInInspector]
	public float lastActionTime = 0f;

	/// <summary>
	/// Start of the one-second wait before Update searches for hints again.
	/// </summary>
	[HideInInspector]
	public float lastActionCheckTime = 0f;

	[HideInInspector]
	public bool hintAllowed = false;

	/// <summary>
	/// Time of the last amulet animation round, compared with amuletsGlowDelta.
	/// </summary>
	[HideInInspector]
	public float amuletsGlowLastTime = 0f;

	/// <summary>
	/// Row handled last by RepositionJewelsIE, used only to decide how many frames to pause before
	/// the next row.
	/// </summary>
	private int lastLineMoved = -1;

	/// <summary>
	/// True from the moment a reposition is accepted until the board settles; it blocks further
	/// repositions and the hint search.
	/// </summary>
	public bool inReposition = false;


	/// <summary>
	/// Resets the timers, hint state and lockers for a new level, builds a fresh LevelMap from the
	/// layout and hands view creation to ShowLevelMap.
	/// </summary>
	public void Init (string levelLayout, string levelLayoutTutor = "")
	{
		amuletsGlowLastTime = Time.realtimeSinceStartup;
		lockers = new List<string>();
		hintJewelIds = null;
		lastActionTime = Time.realtimeSinceStartup;
		lastActionCheckTime = Time.realtimeSinceStartup;
		hintAllowed = false;
		
		this.levelMap = new LevelMap();
		this.levelMap.Init(levelLayout);

		if (!string.IsNullOrEmpty(levelLayoutTutor))
		{
			levelMap.InitTutor(levelLayoutTutor);
		}

		// The loop has an empty body: it repeats SanitizeMapForMatches while it reports a change,
		// capped at ten passes so a layout that keeps changing cannot hang here.
		for (int i = 0; Instance.levelMap.SanitizeMapForMatches() && i < 10; ++i);

		// The tutorial layout is applied again after sanitizing, so it overrides anything the
		// sanitizing passes changed.
		if (!string.IsNullOrEmpty(levelLayoutTutor))
		{
			levelMap.InitTutor(levelLayoutTutor);
		}

		// View creation spans several frames, so Init returns before the board is visible or
		// playable.
		StartCoroutine("ShowLevelMap");		
	}

	//_IsJewelDraggable
	public bool IsJewelDraggable (Jewel jewel)
	{
		// A piece counts as draggable unless it has at least one lock, is frozen or is blocked; a
		// null piece is logged and refused.
		bool draggable = true;
		if (jewel == null)
		{
			UDebug.LogError("jewel is null");
			return false;
		}
		if (jewel.locks > 0)
		{
			draggable = false;
		}
		if (jewel.frozen)
		{
			draggable = false;
		}
		if (jewel.blocked)
		{
			draggable = false;
		}

		return draggable;
	}

	//_SwapJewelWithAnim
	public void SwapJewelWithAnim (int jewelId, int toFieldId)
	{
		// Only animates the piece view toward the target field; the map is not changed here,
		// ApplyJewelDrop does that.
		Jewel jewel = levelMap.GetJewelById(jewelId);
		Field field = levelMap.GetFieldById(toFieldId);
		if (jewel != null && field != null)
		{
			jewel.jManager.AnimateTo(field.fManager.tr.localPosition);
		}
		else
		{
			UDebug.LogError("Error! j = [" + jewel + "] | f = [" + field + "]");
		}
	}

	//_ApplyJewelDrop
	public void ApplyJewelDrop (int jewelId, int toFieldId)
	{
		// Exchanges two pieces in the map. Example: piece 5 on field 12 and piece 7 on field 13
		// with toFieldId 13 gives field 13 piece 5 and field 12 piece 7, with both pieces' fieldId
		// updated. Both fields must hold a piece.
		Jewel jewel = levelMap.GetJewelById(jewelId);
		Field field = levelMap.GetFieldById(toFieldId);
		int jewelToId = field.JewelId();
		int fieldToId = jewel.fieldId;
		field.SetJewelId(jewelId);
		jewel.fieldId = toFieldId;
		
		Jewel jewelTo = levelMap.GetJewelById(jewelToId);
		Field fieldTo = levelMap.GetFieldById(fieldToId);
		jewelTo.fieldId = fieldToId;
		fieldTo.SetJewelId(jewelToId);
	}

	//_ResetJewelDrop
	public void ResetJewelDrop (int jewelId, int toFieldId)
	{
		// Runs the same exchange steps as ApplyJewelDrop, so calling it for the moved piece and
		// the field it came from undoes an applied drop.
		Jewel jewel = levelMap.GetJewelById(jewelId);
		Field field = levelMap.GetFieldById(toFieldId);
		int jewelToId = field.JewelId();
		int fieldToId = jewel.fieldId;
		// Restores the previous pairing: the piece goes back to toFieldId and the piece there to
		// the field it left, on the fields and on the pieces' own fieldId values.
		field.SetJewelId(jewelId);
		jewel.fieldId = toFieldId;
		
		Jewel jewelTo = levelMap.GetJewelById(jewelToId);
		Field fieldTo = levelMap.GetFieldById(fieldToId);
		jewelTo.fieldId = fieldToId;
		fieldTo.SetJewelId(jewelToId);
	}

	//_MoveFieldToField
	public void MoveFieldToField (Field fromField, Field toField)
	{
		// Moves the piece id to toField and empties fromField, so the piece is referenced by one
		// field only.
		int jewelId = fromField.JewelId();
		fromField.SetJewelId(-1);
		
		toField.SetJewelId(jewelId);
		
		Jewel jewel = levelMap.GetJewelById(jewelId);
		if (jewel != null)
		{
			// The view is first placed one row above the target and then animated down, so every
			// drop plays as a one-cell fall however far the piece moved in the map.
			jewel.fieldId = toField.id;
			try
			{
				Vector3 tmpPos = jewel.jManager.tr.localPosition;
				// Field views sit at y = -row * fieldSize, so adding fieldSize gives the position
				// one row higher.
				tmpPos.y = toField.fManager.tr.localPosition.y + GameLevelController.Instance.fieldSize;
				jewel.jManager.tr.localPosition = tmpPos;
				
				jewel.jManager.AnimateTo(toField.fManager.tr.localPosition);			
			}
			catch (System.Exception e)
			{
				// A piece without a view or a field without a view lands here; the map has already
				// been updated above.
				UDebug.Log("Problem with accessing to jewel");
			}
		}
	}

	//_RemoveFromJewels
	public void RemoveFromJewels (int id)
	{
		// Removing an id that is not present does nothing.
		if (levelMap.jewels.ContainsKey(id))
		{
			levelMap.jewels.Remove(id);
		}
	}

	//_CreateJewel
	public JewelManager CreateJewel ()
	{
		// Gives a piece view parented to the play area at unit scale; the caller sets its position
		// and id.
		JewelManager jManager = GameLevelController.Instance.playArea.jewelPrefab.Spawn();
		jManager.tr.parent = GameLevelController.Instance.playArea.transform;
		jManager.tr.localScale = Vector3.one;
		return jManager;
	}

	//_AddNewJewel
	public Jewel AddNewJewel (int x, int y)
	{
		// The new piece is placed by grid coordinates; TopMoveJewelToField passes row -1, which
		// puts the view at y = fieldSize, one row above the top row.
		int id = ++lastIdAdded;

		Jewel tempJewel = Jewel.InitStandartJewel(0, false, false, false, false);
		tempJewel.isNew = true;
		tempJewel.jManager = CreateJewel();
		tempJewel.jManager.tr.localPosition = new Vector3(x * GameLevelController.Instance.fieldSize, -y * GameLevelController.Instance.fieldSize, -1);
		tempJewel.jManager.jewelId = id;
		tempJewel.jManager.gameObject.name = "Jewel" + id.ToString();

		// The new id is registered in levelMap.jewels before the view is initialised, while no
		// field points at it yet; the caller assigns the field.
		levelMap.jewels.Add(id, tempJewel);
		tempJewel.jManager.Init(null, 10);
		return tempJewel;
	}

	//_ConvertJewelToBomb
	public void ConvertJewelToBomb (Jewel jewel, List<Field> doNotAffectField = null)
	{
		// An existing bomb goes off first; a fiery piece is then killed instead of converted, and
		// any other piece loses locks, ice and fire and becomes a bomb.
		if (jewel.bomb)
		{
			Instance.DoBombOnJewels(jewel, doNotAffectField);
		}

		if (jewel.fiery)
		{
			jewel.jManager.Kill(doNotAffectField);
			return;
		}

		jewel.locks = 0;
		jewel.frozen = false;
		jewel.fiery = false;
		
		jewel.bomb = true;
		// isNew makes DoBombOnJewels and the star bomb skip this piece, so a bomb made during a
		// turn is not destroyed by blasts in that same turn.
		jewel.isNew = true;

		jewel.jManager.UpdateView();
	}

	//_ConvertJewelToColorbox
	public void ConvertJewelToColorbox (Jewel jewel, List<Field> doNotAffectField = null)
	{
		// Same order as ConvertJewelToBomb: a bomb detonates, a fiery piece is killed, and
		// anything else becomes a colorbox with its locks, ice and bomb flag cleared.
		if (jewel.bomb)
		{
			Instance.DoBombOnJewels(jewel, doNotAffectField);
		}
		
		if (jewel.fiery)
		{
			jewel.jManager.Kill(doNotAffectField);
			return;
		}
		
		jewel.locks = 0;
		jewel.frozen = false;
		jewel.bomb = false;
		
		jewel.jewelType = JewelTypes.colorbox;
		jewel.visualType = 1;

		jewel.jManager.UpdateView();
	}	

	//_ConvertJewelToFiery
	public void ConvertJewelToFiery (Jewel jewel, List<Field> doNotAffectField = null)
	{
		// Same order as ConvertJewelToBomb, ending with the piece marked fiery instead of bombed.
		if (jewel.bomb)
		{
			Instance.DoBombOnJewels(jewel, doNotAffectField);
		}
		
		if (jewel.fiery)
		{
			jewel.jManager.Kill(doNotAffectField);
			return;
		}
		
		jewel.locks = 0;
		jewel.frozen = false;
		jewel.bomb = false;
		
		jewel.fiery = true;

		jewel.jManager.UpdateView();
	}	

	//_DoBombOnJewels
	public void DoBombOnJewels (Jewel jewel, List<Field> doNotAffectField = null)
	{
		// Hits every field in GetAllowedNeigborsBomb except those in doNotAffectField. Only
		// standard pieces with a view that are neither new nor used can be hit, and the bomb's own
		// field is emptied at the end unless it is excluded.
		Field bombField = levelMap.GetFieldById(jewel.fieldId);
		if (bombField != null)
		{
			List<int> neighbors = levelMap.GetAllowedNeigborsBomb(bombField);
			if (neighbors.Count > 0)
			{
				for (int i = 0; i < neighbors.Count; ++i)
				{
					Field fieldNeigb = levelMap.GetFieldById(neighbors[i]);
					if (fieldNeigb != null)
					{
						if (doNotAffectField != null && doNotAffectField.Contains(fieldNeigb))
						{
							continue;
						}
					}
					Jewel jewelNeigb = levelMap.GetJewelByFieldId(neighbors[i]);
					if (jewelNeigb != null && jewelNeigb.jewelType == JewelTypes.standart && jewelNeigb.jManager != null && !jewelNeigb.isNew && !jewelNeigb.isUsed)
					{
						// When JewelLayerKill returns true, the hit is spent on the piece's layer
						// and the piece stays; only a false result empties the field and plays the
						// bomb kill.
						if (!levelMap.JewelLayerKill(jewelNeigb, string.Empty))
						{
							if (!jewelNeigb.isNew && !jewelNeigb.isUsed)
							{
								levelMap.fields[neighbors[i]].SetJewelId(-1);
								jewelNeigb.jManager.KillByBomb();
							}
						}
					}
				}
			}
		}
		if (doNotAffectField != null)
		{
			// An excluded bomb field keeps its piece id.
			Field field = levelMap.GetFieldById(jewel.fieldId);
			if (field != null && doNotAffectField.Contains(field))
			{
				return;
			}
		}
		levelMap.fields[jewel.fieldId].SetJewelId(-1);
	}
	//_DoStarBombOnJewels
	public void DoStarBombOnJewels (int fieldId, List<Field> doNotAffectFields = null)
	{
		// Held until KillJewelsWithDelay finishes (or, with no victims, until the search ends), so
		// no reposition starts while star bomb victims are still being removed.
		lockers.Add("startbomb");

		Field fieldSrc = levelMap.GetFieldById(fieldId);
		int x = fieldSrc.x;
		int y = fieldSrc.y;
		List<int> neighbors = new List<int>();

		int d = 1;
		bool find = false;
		int totalMisses = 0;
		do
		{
			find = false;
			//right from central field
			Field field = levelMap.GetFieldByCoordinates(x + d, y);
			if (field != null)
			{
				if (field.JewelId() > -1)
				{
					if (doNotAffectFields != null && doNotAffectFields.Contains(field))
					{
						//skip
					}
					else
					{
						neighbors.Add(field.id);
						find = true;
					}
				}
			}
			//left from central field
			field = levelMap.GetFieldByCoordinates(x - d, y);
			if (field != null)
			{
				if (field.JewelId() > -1)
				{
					if (doNotAffectFields != null && doNotAffectFields.Contains(field))
					{
						//skip
					}
					else
					{
						neighbors.Add(field.id);
						find = true;
					}
				}
			}
			//up from central field
			field = levelMap.GetFieldByCoordinates(x, y - d);
			if (field != null)
			{						
				if (field.JewelId() > -1)
				{
					if (doNotAffectFields != null && doNotAffectFields.Contains(field))
					{
						//skip
					}
					else
					{
						neighbors.Add(field.id);
						find = true;
					}
				}
			}
			//down from central field
			field = levelMap.GetFieldByCoordinates(x, y + d);
			if (field != null)
			{
				if (field.JewelId() > -1)
				{
					if (doNotAffectFields != null && doNotAffectFields.Contains(field))
					{
						//skip
					}
					else
					{
						neighbors.Add(field.id);
						find = true;
					}
				}
			}

			++d;

			// Misses count only after d exceeds both map sizes. Example for an 8 by 9 map: after
			// distance 9 is checked, d becomes 10 and a miss is counted if nothing was found; one
			// more empty distance makes two and ends the loop.
			if (d > levelMap.mapWidth && d > levelMap.mapHeight && !find)
			{
				++totalMisses;
			}
		}
		while (totalMisses < 2);

		if (neighbors.Count > 0)
		{
			StartCoroutine("KillJewelsWithDelay", neighbors);
		}
		else
		{
			// Nothing to remove, so the lock is released at once.
			lockers.Remove("startbomb");
		}
	}

	/// <summary>
	/// The first loop runs before the first yield, so every victim is detached from the map as soon
	/// as DoStarBombOnJewels starts it: field emptied, id removed from jewels, piece kept in
	/// TempJewel and the view's id set to -1. Only the kill animations are spread over frames.
	/// </summary>
	private IEnumerator KillJewelsWithDelay (List<int> neighbors)
	{
		List<Jewel> jewelsToKill = new List<Jewel>();
		for (int i = 0; i < neighbors.Count; ++i)
		{
			Jewel jewelNeigb = levelMap.GetJewelByFieldId(neighbors[i]);
			if (jewelNeigb != null && jewelNeigb.jewelType == JewelTypes.standart && jewelNeigb.jManager != null && !jewelNeigb.isNew)
			{
				if (!levelMap.JewelLayerKill(jewelNeigb, string.Empty))
				{
					if (!jewelNeigb.isNew)
					{
						levelMap.fields[neighbors[i]].SetJewelId(-1);
						
						Instance.RemoveFromJewels(jewelNeigb.jManager.jewelId);
						
						jewelNeigb.jManager.TempJewel = jewelNeigb;
						jewelNeigb.jManager.jewelId = -1;

						jewelsToKill.Add(jewelNeigb);																
					}
				}
			}
		}
		

		// Each of the four counter branches waits one frame, so every kill is followed by exactly
		// one frame.
		int counter = 0;
		for (int i = 0; i < jewelsToKill.Count; ++i)
		{
			Jewel jewel = jewelsToKill[i];
			if (jewel != null && jewel.jewelType == JewelTypes.standart && jewel.jManager != null && !jewel.isNew)
			{
				jewel.jManager.KillByBomb();
			}
			++counter;
			if (counter == 1)
			{
				yield return new WaitForEndOfFrame();
			}
			if (counter == 2)
			{
				yield return new WaitForEndOfFrame();
			}
			else if (counter == 3)
			{
				yield return new WaitForEndOfFrame();
			}
			else if (counter >= 4)
			{
				yield return new WaitForEndOfFrame();
				counter = 0;
			}
		}
		// Released after the last kill animation has started, which lets a waiting reposition run.
		lockers.Remove("startbomb");
	}

	//_DoColorbox
	public void DoColorbox (Jewel jewel, Jewel jColorBox)
	{
		// The colour comes from the first standard piece of the pair; if neither piece is standard
		// it stays -1 and KillByColor only matches pieces with visualType -1.
		Jewel jFirst = jewel;

		int color = -1;
		if (jFirst != null && jFirst.jewelType == JewelTypes.standart)
		{
			color = jFirst.visualType;
		}
		
		if (color == -1 && jColorBox != null && jColorBox.jewelType == JewelTypes.standart)
		{
			color = jColorBox.visualType;
		}
		
		// Every colorbox of the pair is taken off its field and killed before the colour sweep
		// starts.
		if (jFirst != null && jFirst.jewelType == JewelTypes.colorbox)
		{
			levelMap.fields[jFirst.fieldId].SetJewelId(-1);
			jFirst.jManager.TempJewel = jColorBox;
			jFirst.jManager.Kill();
		}
		
		if (jColorBox != null && jColorBox.jewelType == JewelTypes.colorbox)
		{
			levelMap.fields[jColorBox.fieldId].SetJewelId(-1);
			jColorBox.jManager.TempJewel = jColorBox;
			jColorBox.jManager.Kill();
		}

		StartCoroutine("KillByColor", color);
	}

	//_WeaponKillJewels
	public IEnumerator WeaponKillJewels (bool doRepositionAfter, bool finishWeapon)
	{
		// Waits until input is allowed, which is when the board has settled, and then takes the
		// flag so the player cannot swap during the shots.
		while (!Instance.allowPlayerSwap)
		{
			yield return new WaitForEndOfFrame();
		}
		Instance.allowPlayerSwap = false;

		// Example: with finishWeapon and 5 moves left but only 3 plain pieces, the cap below gives
		// 3 shots.
		int totalJewelsToKill = levelMap.fieldsForWeapon;
		if (finishWeapon)
		{
			totalJewelsToKill = GameLevelController.Instance.movesLeft;
			GameLevelController.Instance.movesLeftForStats = GameLevelController.Instance.movesLeft;
		}

		//pick up jewels to kill
		List<int> selectedFields = new List<int>();
		// No more shots than there are plain pieces, so the picking below can end.
		int plainPieces = 0;
		foreach (Field plainField in levelMap.fields)
		{
			Jewel plainJewel = plainField.exists ? levelMap.GetJewelById(plainField.JewelId(), true) : null;
			if (plainJewel != null && plainJewel.jewelType == JewelTypes.standart)
			{
				plainPieces++;
			}
		}
		totalJewelsToKill = Mathf.Min(totalJewelsToKill, plainPieces);
		// Picks random distinct fields holding plain pieces, any field of the map included.
		while (selectedFields.Count < totalJewelsToKill)
		{
			Field field = levelMap.GetFieldById(Random.Range(0, levelMap.fields.Count));
			if (field != null && field.exists && field.JewelId() > -1 && !selectedFields.Contains(field.id))
			{
				Jewel jewel = levelMap.GetJewelById(field.JewelId());
				if (jewel != null && jewel.jewelType == JewelTypes.standart)
				{
					selectedFields.Add(field.id);
				}
			}
		}

		//_kill them by iterate with some delay
		yield return new WaitForEndOfFrame();
		// One shot per frame; only the last shot carries doRepositionAfter, so the board refills
		// once after all shots.
		for (int i = 0; i < totalJewelsToKill; ++i)
		{
			yield return new WaitForEndOfFrame();
			if (i == totalJewelsToKill - 1 && doRepositionAfter)
			{
				KillJewelOnFieldByWeapon(selectedFields[i], finishWeapon, true);
			}
			else
			{
				KillJewelOnFieldByWeapon(selectedFields[i], finishWeapon);
			}
			// Cleared after every shot because a reposition that finishes meanwhile sets it back
			// to true.
			Instance.allowPlayerSwap = false;
		}

		if (finishWeapon)
		{
			// The move counter is zeroed two seconds after the last shot was fired.
			yield return new WaitForSeconds(2f);
			GameLevelController.Instance.movesCounter.SetCounter(0);		
		}
	}

	/// <summary>
	/// Spawns a projectile at the play area centre and tweens it linearly at speed 300 to the
	/// field's view; iTween then calls WeaponBombAnimFinished on this object with the projectile.
	/// </summary>
	private void KillJewelOnFieldByWeapon (int fieldId, bool finishWeapon, bool doRepositionAfter = false)
	{
		WeaponBombManager wbm = GameLevelController.Instance.playArea.weaponBombPrefab.Spawn();
		
		NGUITools.SetActive(wbm.gameObject, false);
		wbm.transform.parent = GameLevelController.Instance.playArea.transform;
		wbm.transform.localPosition = GameLevelController.Instance.playArea.areaCenter;
		wbm.transform.localScale = Vector3.one * 0.4f;

		wbm.toFieldId = fieldId;	
		wbm.finishWeapon = finishWeapon;
		wbm.doRepositionAfter = doRepositionAfter;
		
		NGUITools.SetActive(wbm.gameObject, true);

		Vector3 newPos = levelMap.GetFieldById(fieldId).fManager.tr.localPosition;
		
		Hashtable hashSettings = new Hashtable();
		hashSettings.Add("position", newPos);
		hashSettings.Add("islocal", true);
		hashSettings.Add("speed", 300);
		hashSettings.Add("easetype", iTween.EaseType.linear);
		hashSettings.Add("oncomplete", "WeaponBombAnimFinished");
		hashSettings.Add("oncompletetarget", this.gameObject);
		hashSettings.Add("oncompleteparams", wbm);
		iTween.MoveTo(wbm.gameObject, hashSettings);
	}

	private void WeaponBombAnimFinished (WeaponBombManager wbm)
	{
		wbm.Kill();

		int toFieldId = wbm.toFieldId;
		Jewel jewel = levelMap.GetJewelByFieldId(toFieldId);
		if (jewel != null && jewel.jManager != null)
		{
			if (wbm.finishWeapon)
			{
				GameLevelController.Instance.movesCounter.MinusMoveVisual();
				jewel.jManager.KillByFinishWeapon();
				
				Field field = levelMap.GetFieldById(toFieldId);
				if (field != null)
				{
					field.SetJewelId(-1);
				}
			}
			else
			{
				if (!levelMap.JewelLayerKill(jewel, string.Empty))
				{
					jewel.jManager.KillByBomb();
				
					Field field = levelMap.GetFieldById(toFieldId);
					if (field != null)
					{
						field.SetJewelId(-1);
					}
				}
			}
		}

		if (wbm.doRepositionAfter)
		{
			WaitAndRepositionJewels(0f);
		}
	}

	//_KillByColor
	private IEnumerator KillByColor (int color)
	{
		// Scans fields in index order and pauses 0.08 s after each matching piece, including
		// pieces whose layer absorbed the hit, so the sweep plays out over time before one
		// reposition at the end.
		for (int i = 0; i < levelMap.fields.Count; ++i)
		{
			if (levelMap.fields[i].JewelId() < 0)
			{
				continue;
			}

			Jewel jewel = levelMap.GetJewelById(levelMap.fields[i].JewelId());
			if (jewel != null && jewel.jewelType == JewelTypes.standart && jewel.visualType == color && jewel.jManager != null)
			{
				if (!levelMap.JewelLayerKill(jewel, "bycolorbox"))
				{
					jewel.jManager.KillByColorBox();
					levelMap.fields[jewel.fieldId].SetJewelId(-1);
				}
				yield return new WaitForSeconds(0.08f);
			}
		}
		Instance.WaitAndRepositionJewels(0f);
	}
	
	//_WaitAndRepositionJewels
	public void WaitAndRepositionJewels ()
	{
		WaitAndRepositionJewels(0f);
	}

	//_WaitAndRepositionJewels
	public void WaitAndRepositionJewels (float delay)
	{
		if (inReposition)
		{
			Invoke("WaitAndRepositionJewels", 0.05f);
			return;
		}

		if (lockers.Count > 0)
		{
			Invoke("WaitAndRepositionJewels", 0.05f);
			return;
		}

		inReposition = true;
		RepositionJewels(delay);
	}

	private void RepositionJewels (float delay)
	{
		StartCoroutine("RepositionJewelsIE", delay);
	}

	/// <summary>
	/// Walks rows from bottom to top, right to left, filling each empty, existing, unblocked field
	/// from above. It then sanitizes, restarting at once if anything changed, and checks for
	/// matches, asking for another pass if any were found. Only a board with neither turns input
	/// and hints back on.
	/// </summary>
	private IEnumerator RepositionJewelsIE (float delay)
	{
		if (delay > 0)
		{
			yield return new WaitForSeconds(delay);
		}
		else
		{
			yield return new WaitForEndOfFrame();
		}
		
		//repositionning grid:
		lastLineMoved = 99999;
		for (int y = levelMap.mapHeight - 1; y >= 0; y--)
		{
			for (int x = levelMap.mapWidth - 1; x >= 0; x--)
			{
				// Pauses before each new row: one frame, one more when the previous row was below
				// 3, two more below 2. Example: moving on from row 1 waits four frames, so the
				// upper rows get more time to animate.
				if (lastLineMoved != y)
				{
					yield return new WaitForEndOfFrame();
					if (lastLineMoved < 3)
					{
						yield return new WaitForEndOfFrame();
					}
					if (lastLineMoved < 2)
					{
						yield return new WaitForEndOfFrame();
						yield return new WaitForEndOfFrame();
					}
					lastLineMoved = y;
				}
				
				Field fCurrent = levelMap.GetFieldByCoordinates(x, y);
				
				if (fCurrent != null && fCurrent.exists && fCurrent.JewelId() < 0 && !fCurrent.blocked)
				{
					//drop top
					TopMoveJewelToField(fCurrent);
					continue;
				}
			}
		}

		// Everything from here runs after the refill loop, on the updated map.
		levelMap.ResetJewelsList();

		// Sanitizing runs over a snapshot, so changes to levelMap.jewelsManagers during the loop
		// do not disturb the enumeration.
		Dictionary<int, JewelManager> listOfManagers = new Dictionary<int, JewelManager>();
		foreach (var entry in levelMap.jewelsManagers)
		{
			listOfManagers.Add(entry.Key, entry.Value);
		}
		
		bool sanitized = false;
		foreach (var entry in listOfManagers)
		{
			if (entry.Value.Sanitize(entry.Key))
			{
				sanitized = true;
			}
		}
		
		if (sanitized)
		{
			// Restarts at once while inReposition stays true, so no other reposition can start in
			// between.
			RepositionJewels(0);
			yield break;
		}
		
		
		//collect match jewels
		if (Instance.levelMap.CheckMapForMatches())
		{
			// Matches were found, so after a short pause the flag is released and a new pass is
			// requested to fill the gaps.
			yield return new WaitForSeconds(0.15f);
			inReposition = false;
			Instance.WaitAndRepositionJewels(0f);											
			yield break;
		}
		
		inReposition = false;
		Instance.allowPlayerSwap = true;
		
		// Runs only on a settled board: the moves left are checked, booster states refreshed and
		// the hint timers restarted.
		GameLevelController.Instance.movesCounter.CheckMovesLeft();

		GameLevelController.Instance.onDemandBoosters.UpdateBoostersStates();

		lastActionTime = Time.realtimeSinceStartup;
		lastActionCheckTime = Time.realtimeSinceStartup;
		hintAllowed = true;
		Instance.hintJewelIds = null;
	}

	
	//_TopMoveJewelToField
	private void TopMoveJewelToField (Field field)
	{
		int x = field.x;
		int y = field.y;
		
		while (y >= 0)
		{
			y--;
			
			Field fTopper = levelMap.GetFieldByCoordinates(x, y);
			
			if (fTopper != null && fTopper.exists && fTopper.blocked)
			{
				return;
			}
			
			if (fTopper != null && fTopper.exists && fTopper.JewelId() > -1)
			{
				//move jewel from top
				Jewel jewel = levelMap.GetJewelById(fTopper.JewelId());
				if (jewel != null && jewel.frozen)
				{
					return;
				}
				
				// A field that points at a missing piece or view is emptied instead, and the field
				// below stays empty in this pass.
				if (jewel == null || jewel.jManager == null)
				{
					fTopper.SetJewelId(-1);
					return;
				}
				
				Instance.MoveFieldToField(fTopper, field);
				return;
			}
		}
		
		//create new jewel
		Jewel jNew = Instance.AddNewJewel(field.x, -1);
		field.SetJewelId(jNew.jManager.jewelId);
		jNew.fieldId = field.id;
		jNew.jManager.AnimateTo(field.fManager.tr.localPosition);
	}

	//_ShowLevelMap
	IEnumerator ShowLevelMap ()
	{
		UDebug.Log("");

		yield return new WaitForEndOfFrame();

		GameLevelController.Instance.playArea.FixPosition();

		if (GameLevelController.Instance.movesCounter != null)
		{
			GameLevelController.Instance.movesCounter.Init();
		}

		yield return new WaitForEndOfFrame();

		UDebug.Log("this.levelMap.fields.Count = " + levelMap.fields.Count);

		int counter = 0;
		for (int i = 0; i < levelMap.fields.Count; ++i)
		{
			if (levelMap.fields[i].exists)
			{
				FieldManager fManager = Instantiate(GameLevelController.Instance.playArea.fieldPrefab) as FieldManager;
				fManager.tr.parent = GameLevelController.Instance.playArea.fieldsHolder;
				fManager.tr.localScale = Vector3.one;
				fManager.tr.localPosition = new Vector3(
					levelMap.fields[i].x * GameLevelController.Instance.fieldSize,
					-levelMap.fields[i].y * GameLevelController.Instance.fieldSize,
					0);
				fManager.fieldId = i;
				levelMap.fields[i].fManager = fManager;
				++counter;
				if (counter > 20)
				{
					counter = 0;
					yield return new WaitForEndOfFrame();
				}
			}
		}
		
		yield return new WaitForEndOfFrame();

		UDebug.Log("2 this.levelMap.fields.Count = " + levelMap.fields.Count);

		bool iceExists = false;
		bool locksExists = false;
		for (int i = 0; i < levelMap.fields.Count; ++i)
		{
			if (levelMap.fields[i].JewelId() >= 0)
			{
				JewelManager jManager = CreateJewel();
				jManager.tr.localPosition = new Vector3(
					levelMap.fields[i].x * GameLevelController.Instance.fieldSize,
					-levelMap.fields[i].y * GameLevelController.Instance.fieldSize,
					-1);
				jManager.jewelId = levelMap.fields[i].JewelId();
				jManager.gameObject.name = "Jewel" + jManager.jewelId.ToString();
				jManager.Init(null, 10);

				Jewel jewel = Instance.levelMap.GetJewelById(levelMap.fields[i].JewelId());
				// Remembers whether any ice or locks exist, so the break-ice and unlock boosters
				// can be disabled on levels without them.
				if (jewel.frozen)
				{
					iceExists = true;
				}
				if (jewel.locks > 0)
				{
					locksExists = true;
				}
				
				counter++;
				if (counter > 20)
				{
					counter = 0;
					yield return new WaitForEndOfFrame();
				}
			}
		}


		UDebug.Log("3 this.levelMap.fields.Count = " + levelMap.fields.Count);
		
		if (!iceExists)
		{
			GameLevelController.Instance.onDemandBoosters.SetAvaiableValue(Boosters.breakice, false);
		}
		
		if (!locksExists)
		{
			GameLevelController.Instance.onDemandBoosters.SetAvaiableValue(Boosters.unlock, false);
		}
		
		yield return new WaitForEndOfFrame();
		
		//starter boosters adding
		while (!GameLevelController.Instance.backgroundInited)
		{
			yield return new WaitForSeconds(0.1f);
			UDebug.Log("wait for level background | GameLevelController.Instance.backgroundInited = " + GameLevelController.Instance.backgroundInited);
		}
		
		GameLevelController.Instance.playArea.playAreaPanel.enabled = true;
		
		GameLevelController.Instance.tutorialsManager = GameLevelController.Instance.playArea.tutorialsManager;
		
		if (levelMap.toBoostersList.Count == 0)
		{
			yield return new WaitForSeconds(1f);
			StartCoroutine(GameLevelController.Instance.Tutorials());
			
			GameLevelController.Instance.inited = true;
			GameLevelController.Instance.touchAllowed = true;
			Instance.allowPlayerSwap = true;
		}
		else
		{
			yield return new WaitForSeconds(1f);

			foreach (var entry in levelMap.toBoostersList)
			{
				// Each entry names a target piece id and a booster type. A colorbox flies in from
				// low on the left, a standard entry becomes a bomb of the target's colour, and
				// iTween calls BoosterCreationFinish on the flying view with the target id after a
				// 1.8 s delay.
				Jewel jTarget = levelMap.GetJewelById(entry.Key);
				Vector3 startPosition = Vector3.zero;

				Jewel jewel = Jewel.InitStandartJewel(0, false, false, false, false);
				if (entry.Value == JewelTypes.colorbox)
				{
					Invoke("AddBoosterSound", 1f);
					
					startPosition = new Vector3(-Screen.width * 0.5f * GameController.Instance.pixelSize, -Screen.height * 0.8f * GameController.Instance.pixelSize, 0f);
					jewel.jewelType = JewelTypes.colorbox;
				}
				
				if (entry.Value == JewelTypes.standart)
				{
					startPosition = new Vector3(-Screen.width * 0.5f * GameController.Instance.pixelSize, Screen.height * 0.3f * GameController.Instance.pixelSize, 0f);
					jewel.bomb = true;
					jewel.visualType = jTarget.visualType;
				}

				jewel.jManager = CreateJewel();
				jewel.jManager.jewelId = -1;
				jewel.jManager.tr.localPosition = startPosition;
				jewel.jManager.Init(jewel, 5000);

				Hashtable settings = new Hashtable();
				settings.Add("position", jTarget.jManager.tr.localPosition);
				settings.Add("islocal", true);
				settings.Add("easetype", iTween.EaseType.linear);
				settings.Add("time", 1.1f);
				settings.Add("delay", 1.8f);
				settings.Add("oncomplete", "BoosterCreationFinish");
				settings.Add("oncompletetarget", jewel.jManager.gameObject);
				settings.Add("oncompleteparams", entry.Key);
				
				iTween.MoveTo(jewel.jManager.gameObject, settings);
			}
			
			yield return new WaitForSeconds(1f);
			if (GameLevelController.Instance.levelId == 8 || GameLevelController.Instance.levelId == 26)
			{
				yield return new WaitForSeconds(1f);
			}
			
			StartCoroutine(GameLevelController.Instance.Tutorials());
			
			GameLevelController.Instance.inited = true;
			GameLevelController.Instance.touchAllowed = true;
			Instance.allowPlayerSwap = true;
			hintAllowed = true;
		}
		DialogsController.Instance.HideLoadingSmooth();		
	}

	public void AddBoosterSound ()
	{
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_add_boosters);
	}

	//bookmark jewels selected by booster
	public void MaskTheGameField (JewelTypes selectType, Boosters booster)
	{
		// Highlights the pieces a booster can act on and dims the rest: every piece for swap,
		// amulets for an amulet selection, and for standard pieces frozen ones for breakice,
		// locked ones for unlock and all of them for bomb.
		foreach (var entry in levelMap.jewels)
		{
			if (entry.Value.jManager != null)
			{
				if (booster == Boosters.swap)
				{
					entry.Value.jManager.StartHintBoosterAnimation();
				}
				else if (selectType == JewelTypes.amulet && entry.Value.jewelType == selectType)
				{
					entry.Value.jManager.StartHintBoosterAnimation();
				}
				else if (selectType == JewelTypes.standart && entry.Value.jewelType == selectType)
				{
					if (booster == Boosters.breakice && entry.Value.frozen)
					{
						entry.Value.jManager.StartHintBoosterAnimation();
					}
					else if (booster == Boosters.unlock && entry.Value.locks > 0)
					{
						entry.Value.jManager.StartHintBoosterAnimation();
					}
					else if (booster == Boosters.bomb)
					{
						entry.Value.jManager.StartHintBoosterAnimation();
					}
					else
					{
						entry.Value.jManager.DisableFromBoosterVisual();
					}
				}
				else
				{
					entry.Value.jManager.DisableFromBoosterVisual();
				}
			}
		}
	}

	//restore jewels after booster selection
	public void UnMaskTheGameField (JewelTypes selectType, Boosters booster)
	{
		// Uses the same branch tests as MaskTheGameField, so called with the same arguments on an
		// unchanged board it reverses each piece's earlier call.
		foreach (var entry in levelMap.jewels)
		{
			if (entry.Value.jManager != null)
			{
				if (booster == Boosters.swap)
				{
					entry.Value.jManager.StopHintBoosterAnimation();
				}
				else if (selectType == JewelTypes.amulet && entry.Value.jewelType == selectType)
				{
					entry.Value.jManager.StopHintBoosterAnimation();
				}
				else if (selectType == JewelTypes.standart && entry.Value.jewelType == selectType)
				{
					if (booster == Boosters.breakice && entry.Value.frozen)
					{
						entry.Value.jManager.StopHintBoosterAnimation();
					}
					else if (booster == Boosters.unlock && entry.Value.locks > 0)
					{
						entry.Value.jManager.StopHintBoosterAnimation();
					}
					else if (booster == Boosters.bomb)
					{
						entry.Value.jManager.StopHintBoosterAnimation();
					}
					else
					{
						entry.Value.jManager.EnableFromBoosterVisual();						
					}
				}
				else
				{
					entry.Value.jManager.EnableFromBoosterVisual();
				}
			}
		}
	}
	
	private void DoReshuffle ()
	{
		Instance.allowPlayerSwap = false;
		
		List<Field> movableFields = new List<Field>();
		foreach (var entry in levelMap.jewels)
		{
			if (entry.Value.jManager != null && entry.Value.jewelType == JewelTypes.standart && entry.Value.locks == 0 && !entry.Value.fiery && !entry.Value.frozen && !entry.Value.bomb)
			{
				movableFields.Add(levelMap.GetFieldById(entry.Value.fieldId));
			}
		}
		
		if (movableFields.Count < 3)
		{
			Instance.allowPlayerSwap = true;
			return;
		}
		
		movableFields.Shuffle<Field>();

		// The first field's piece is saved before the loop overwrites it. Example: fields A, B, C
		// holding a, b, c end up with b, c, a.
		int firstStoreId = movableFields[0].id;
		int firstStoreJewelId = movableFields[0].JewelId(); 
		int lastFieldId = -1;
		for (int i = 0; i < movableFields.Count - 1; ++i)
		{
			Field toField = movableFields[i];
			Field fromField = movableFields[i + 1];
			lastFieldId = movableFields[i + 1].id;

			Instance.MoveFieldToFieldReshuffle(fromField, toField);
		}

		Field lastField = levelMap.GetFieldById(lastFieldId);
		lastField.SetJewelId(firstStoreJewelId);
		Jewel jewel = levelMap.GetJewelById(firstStoreJewelId);
		if (jewel != null)
		{
			jewel.fieldId = lastField.id;
			try
			{
				jewel.jManager.AnimateTo(lastField.fManager.tr.localPosition, 0.5f);
			}
			catch (System.Exception e)
			{
				UDebug.Log("Problem with accessing to jewel");
			}
		}

		// After one second the board is repositioned, which also clears any matches the reshuffle
		// created.
		Invoke("FinishResuffle", 1f);
	}

	private void FinishResuffle ()
	{
		Instance.WaitAndRepositionJewels(0.15f);
	}

	private void MoveFieldToFieldReshuffle (Field fromField, Field toField)
	{
		int jewelId = fromField.JewelId();
		fromField.SetJewelId(-1);
		
		toField.SetJewelId(jewelId);
		
		Jewel jewel = levelMap.GetJewelById(jewelId);
		if (jewel != null)
		{
			jewel.fieldId = toField.id;
			try
			{
				jewel.jManager.AnimateTo(toField.fManager.tr.localPosition, Random.Range(0.25f, 0.75f));
			}
			catch (System.Exception e)
			{
				UDebug.Log("Problem with accessing to jewel");
			}		
		}
	}

	/// <summary>
	/// Handles three timers: amulet key animations every amuletsGlowDelta seconds, a hint search
	/// one second after the last check while the board is idle, and a hint animation after
	/// hintDeltaTime seconds without action.
	/// </summary>
	void Update ()
	{
		if (amuletsGlowLastTime + amuletsGlowDelta <= Time.realtimeSinceStartup)
		{
			amuletsGlowLastTime = Time.realtimeSinceStartup;
			if (levelMap.amulets.Count > 0)
			{
				for (int i = 0; i < levelMap.amulets.Count; ++i)
				{
					if (levelMap.jewels.ContainsKey(levelMap.amulets[i]) && levelMap.jewels[levelMap.amulets[i]].jewelType == JewelTypes.amulet && levelMap.jewels[levelMap.amulets[i]].jManager != null)
					{
						levelMap.jewels[levelMap.amulets[i]].jManager.StartKeyAnimation();
					}
				}
			}		
		}
		if (Instance.levelMap == null)
		{
			return;	
		}
		
		if (!inReposition && hintJewelIds == null && lastActionCheckTime + 1f <= Time.realtimeSinceStartup)
		{
			hintJewelIds = Instance.levelMap.CheckMapForHints();
			if (hintJewelIds == null)
			{
				// No move exists, so the next search is pushed 100 s ahead; the reposition that
				// follows the reshuffle resets this time and clears hintJewelIds.
				lastActionCheckTime = Time.realtimeSinceStartup + 100f;
				lastActionTime = Time.realtimeSinceStartup;
				hintAllowed = false;
				UDebug.LogWarning("DO RESHUFFLE!!!!!!!!!!!!!!!!!!!!!");
				DoReshuffle();
			}
			else
			{
				hintAllowed = true;
				lastActionTime = Time.realtimeSinceStartup;
			}
		}

		if (hintAllowed && hintJewelIds != null && lastActionTime + hintDeltaTime <= Time.realtimeSinceStartup)
		{
			// The hint plays once; hintAllowed stays false until the next settled board or hint
			// search sets it again.
			lastActionTime = Time.realtimeSinceStartup;
			hintAllowed = false;
			for (int ih = 0; ih < hintJewelIds.Count; ++ih)
			{
				if (levelMap.jewels[hintJewelIds[ih].JewelId()].jManager != null)
				{
					levelMap.jewels[hintJewelIds[ih].JewelId()].jManager.StartHintAnimation();
				}
			}
		}
	}
}
