/*
 * Keeps one scene-wide controller that creates dialog prefabs on demand, tracks which dialogs are
 * open, and slides them in and out over a shared fading backdrop. The getter methods create each
 * dialog once through CreateDialog and cache it by prefab name. Callers then pass the dialog's
 * GameObject to Show or AddToQueue. Show slides the dialog down from above the screen and fades
 * the backdrop in. Close slides it back up and, once nothing is open, fades the backdrop out.
 * Dialogs that Show refuses wait in dialogsQueue, and only the end of FadeOutBackground shows them
 * again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DialogsController : MonoBehaviour
{
	/// <summary>
	/// Filled by the Instance getter on first access, not in Awake.
	/// </summary>
	private static DialogsController instance;
	public Dialogs					dialogs;
	
	/// <summary>
	/// Keyed by the prefab name passed to CreateDialog, so each prefab is instantiated at most once
	/// and then reused.
	/// </summary>
	private Dictionary<string, GameObject>			dialogsList;			// name, dialog
	/// <summary>
	/// Holds instance names, which carry Unity's "(Clone)" suffix. The most recently shown dialog
	/// is last. Count sets the z depth of new dialogs and decides when the backdrop fades.
	/// </summary>
	public 	List<string>							openedDialogs;			// name
	/// <summary>
	/// Dialogs waiting for the screen to clear; FadeOutBackground takes them out one at a time.
	/// </summary>
	public 	Queue<GameObject>						dialogsQueue;			// object
	
	public static DialogsController Instance
	{
		get 
		{
			// Needs a scene object named DialogsController. The Dialogs reference is looked up
			// from DialogsPanel only when the Inspector or RegisterDialogs has not already set it.
			if(instance == null)
			{
				GameObject go = GameObject.Find("DialogsController");
				instance = go.GetComponent<DialogsController>();
				
				if(instance.dialogs == null)
				{
					GameObject goDialog = GameObject.Find("DialogsPanel");
					if(goDialog != null)
					{
						instance.dialogs = goDialog.GetComponent<Dialogs>();
					}
					else
					{
						Debug.LogError("GameObject Dialogs not found in the scene");	
					}
				}	
			}
			return instance;
		}
	}
	
	void Awake()
	{
		this.dialogsList 	= new Dictionary<string, GameObject>();
		this.openedDialogs 	= new List<string>();
		this.dialogsQueue 	= new Queue<GameObject>();
	}
	
	public bool IsDialogOpened(string name)
	{
		if(this.openedDialogs.Contains(name) == true)
		{
			return true;	
		}
		return false;
	}

	/// <summary>
	/// Takes the prefab name the cache is keyed by; the open list holds the clone's name.
	/// Returns the cached object while that dialog is open; otherwise returns null.
	/// </summary>
	public GameObject GetOpenedDialogObject(string name)
	{
		if(IsDialogOpened(name + "(Clone)") == false)
		{
			return null;	
		}
		
		if(this.dialogsList.ContainsKey(name) == false)
		{
			return null;
		}
				
		return this.dialogsList[name];
	}
	
	public void RegisterDialogs(Dialogs d)
	{
		this.dialogs = d;
	}
	
	public int OpenedDialogs
	{
		get 
		{ 
			return this.openedDialogs.Count;	
		}
	}
	

	/// <summary>
	/// Finds the prefab by exact name in dialogsWindows, instantiates it under the Dialogs
	/// transform at unit scale, and caches it under the requested name. Dictionary.Add throws on a
	/// duplicate key, so callers check ContainsKey first. An unknown name only logs an error and
	/// caches nothing.
	/// </summary>
	public void CreateDialog(string name)
	{
		for(int i = 0; i < this.dialogs.dialogsWindows.Length; i++)
		{
			if(this.dialogs.dialogsWindows[i].name == name)
			{
				GameObject dialogObject = Instantiate(this.dialogs.dialogsWindows[i]) as GameObject;
				dialogObject.transform.parent = this.dialogs.transform;
				dialogObject.transform.localScale = Vector3.one;
				this.dialogsList.Add(name, dialogObject);
				return;
			}
		}
		
		Debug.LogError("[DialogsController] [CreateDialog] Error. Dialog name = '" + name + "' not found in [this.dialogs.dialogsWindows]");
	}

	/// <summary>
	/// Scales a dialog's layout to the screen by dialogsMulty. Example with mult 1.5: a child at
	/// local (10, -6) moves to (15, -9), a sprite 101 wide becomes 151 because the cast truncates,
	/// and a label with fontSize 20 and fontMulty 1 gets 30. Each call multiplies again, so a
	/// dialog must pass through here only once.
	/// </summary>
	public void InitDialogToScreen(GameObject dialog)
	{
		float mult = GameController.Instance.dialogsMulty;
		
		// At multiplier 1 nothing is scaled; only pixel-perfect snapping is requested.
		if(mult == 1) {
			dialog.BroadcastMessage("MakePixelPerfect", SendMessageOptions.DontRequireReceiver);				
			return;
		}
		
		Vector3 zero = new Vector3(0f, 0f, 0f);
		Transform[] ts = dialog.GetComponentsInChildren<Transform>();
		foreach(Transform t in ts)
		{
			// Children sitting at the origin keep their position.
			if(t.transform.localPosition.magnitude != zero.magnitude)
			{
				Vector3 newPos = t.transform.localPosition;
				newPos.x = Mathf.Round(newPos.x * mult);
				newPos.y = Mathf.Round(newPos.y * mult);
				t.transform.localPosition = newPos;
			}
			
			
			// A scale is multiplied only when its length differs from that of (1,1,1).
			if(t.transform.localScale.magnitude != Vector3.one.magnitude) {
				t.transform.localScale *= mult;
			}
			
			BoxCollider bc = t.gameObject.GetComponent<BoxCollider>();
			if(bc != null) 
			{
				// Colliders still at the 1×1 size are left alone. Others scale both size and
				// center so they keep covering the scaled widget.
				if(bc.size.x != 1f || bc.size.y != 1f) {
					bc.size *= mult;
					bc.center *= mult;
				}
			}
			
			UISprite us = t.gameObject.GetComponent<UISprite>();
			if(us != null) 
			{
				us.width = (int)(us.width * mult);
				us.height = (int)(us.height * mult);
			}
			
			
			
			UILabel ul = t.gameObject.GetComponent<UILabel>();
			if(ul != null) 
			{
				ul.width = Mathf.RoundToInt(ul.width * mult);
				ul.height = Mathf.RoundToInt(ul.height * mult);
				ul.fontSize = (int)(ul.fontSize * mult * GameController.Instance.fontMulty);
			}
		}
		
		dialog.BroadcastMessage("MakePixelPerfect", SendMessageOptions.DontRequireReceiver);	
	}

	/// <summary>
	/// Shows the dialog at once when nothing is open; otherwise queues it without opening it.
	/// </summary>
	public void AddToQueue(GameObject dialog)
	{
		if(this.OpenedDialogs < 1)
		{
			this.Show(dialog);
		}
		else
		{
			this.dialogsQueue.Enqueue(dialog);
		}
	}
	
	/// <summary>
	/// Unless ignoreOpenTest is set, a call made while any dialog is open queues this dialog and
	/// returns. ConnectionProblemDialog instances skip that and open on top. The name is moved to
	/// the end of openedDialogs, so Count then sets the depth: z = -10 × Count, e.g. -20 for the
	/// second stacked dialog. The dialog starts at y = screenHeight and springs over 0.8 s to 3%
	/// below center (a 640-unit screen gives -19.2). iTween then calls DialogOpened on it.
	/// </summary>
	public void Show(GameObject dialog, bool ignoreOpenTest = false, bool allowSound = true)
	{		
		GameController.Instance.UserActive();
		
		// ! INFO
		// Проверка this.OpenedDialogs закрывает собой открытие меню в бонусном уровне, после чего бонусные баллы за комбо никуда не начисляются
		// В связи с особенностями бонусного уровня - смысла показывать его через диалоги - нет. 
		if( ignoreOpenTest == false && this.OpenedDialogs > 0) 
		{
			Debug.LogWarning("[DialogsController] [Show] new dialog is not allowed! this.openedDialogs = " + this.OpenedDialogs);
			if(dialog.name != "ConnectionProblemDialog(Clone)") { // если уже есть ConnectionProblem - не добавляем ConnectionProblem еще одно сообщение, чтоб по фану не показывалось
				this.AddToQueue(dialog);
				return;
			}
		}
		
		if(allowSound == true) {
			SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_openClosePanel);
		}	
		
		// background :
		//---------------
		// ! INFO задваивание в 2+ размера для обхода PixelPerfect
		this.dialogs.dialogsBackground.transform.localScale = new Vector3(GameController.Instance.screenWidth 	+ 4, 
																		  GameController.Instance.screenHeight 	+ 4, 
																		  1f);
		// An inactive backdrop is reset to transparent, so FadeInBackground ramps it up from zero.
		if(this.dialogs.dialogsBackground.activeInHierarchy == false) 
		{
			this.dialogs.dialogsBackground.GetComponent<UIPanel>().alpha = 0f;
		}
		
		// если новое открывается поверх старого - надо очистить список так,чтоб новый диалог оказался в самом верху
		if(this.openedDialogs.Contains(dialog.name) == true) {
			this.openedDialogs.Remove(dialog.name);
		}
		
		this.openedDialogs.Add(dialog.name);
		NGUITools.SetActive(dialog, true);
		// With RequireReceiver, Unity logs an error if nothing on the dialog handles InitPosition
		// (or InitDialog below). This message is sent before the start position is set, so the
		// receiver sees the position left by the previous close.
		dialog.BroadcastMessage("InitPosition", SendMessageOptions.RequireReceiver);		
		Vector3 newPos = new Vector3(0f, 0f, 0f);
		newPos.y -= GameController.Instance.screenHeight * 0.03f;
		newPos.z = newPos.z - (this.OpenedDialogs * 10);
		
		// This z uses Count after the dialog was added, so it matches the target z computed above.
		dialog.transform.localPosition = new Vector3(0f, GameController.Instance.screenHeight, -this.OpenedDialogs * 10);
		
		if(dialog.name == "GametypeDialog(Clone)") {
			// GametypeDialog gets its own target height, measured from half the screen height in
			// pixels and offset by 200 scaled units.
			newPos.y = -(Screen.height * 0.5f * GameController.Instance.pixelSize - 200 * GameController.Instance.dialogsMulty);
		}
				
		Hashtable args = new Hashtable();
		args.Add("position", 	newPos);
		args.Add("islocal", 	true);
		args.Add("time", 		0.8f);
		args.Add("easetype", 	iTween.EaseType.spring);
		args.Add("oncomplete", 	"DialogOpened");
		args.Add("oncompletetarget", dialog);
		
		iTween.MoveTo(dialog, args);
		dialog.BroadcastMessage("InitDialog", SendMessageOptions.RequireReceiver);		

		StartCoroutine(this.FadeInBackground(0.5f));
	}

	/// <summary>
	/// Skips queueing, sound, slide and backdrop, and sends DialogOpened directly. A name already
	/// in the list is added a second time.
	/// </summary>
	public void ShowImmediately(GameObject dialog)
	{
		this.openedDialogs.Add(dialog.name);
		NGUITools.SetActive(dialog, true);
		dialog.BroadcastMessage("InitPosition", SendMessageOptions.RequireReceiver);		
		dialog.BroadcastMessage("DialogOpened", SendMessageOptions.RequireReceiver);		
	}
	
	/// <summary>
	/// Removes one occurrence of the name, then slides the dialog linearly over 0.2 s to
	/// screenHeight (GametypeDialog to -screenHeight), where iTween calls DialogClosed. The
	/// backdrop fades only when no dialog remains and no level is starting. That fade is what shows
	/// the next queued dialog.
	/// </summary>
	public void Close(GameObject dialog, bool allowSound = true)
	{		
		if(allowSound == true) {
			SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_openClosePanel);
		}
		
		this.openedDialogs.Remove(dialog.name);
		
		Vector3 newPos = new Vector3(0f, GameController.Instance.screenHeight, 0f);
		
		if(dialog.name == "GametypeDialog(Clone)") {
			newPos = new Vector3(0f, -GameController.Instance.screenHeight, 0f);
		}
		
		Hashtable args = new Hashtable();
		args.Add("position", 	newPos);
		args.Add("islocal", 	true);
		args.Add("time", 		0.2f);
		args.Add("easetype", 	iTween.EaseType.linear);
		args.Add("oncomplete", 	"DialogClosed");
		args.Add("oncompletetarget", dialog);
		
		iTween.MoveTo(dialog, args);
		
		this.dialogs.dialogsBackground.transform.localPosition = Vector3.zero;	
		if(this.openedDialogs.Count == 0 && GameController.Instance.startingLevel == false) 
		{
			StartCoroutine(this.FadeOutBackground());
		}
	}
	
	/// <summary>
	/// Same bookkeeping as Close, but DialogClosed runs at once, with no slide or sound.
	/// </summary>
	public void CloseImmediately(GameObject dialog)
	{
		this.openedDialogs.Remove(dialog.name);
		dialog.BroadcastMessage("DialogClosed", SendMessageOptions.RequireReceiver);		
		if(this.openedDialogs.Count == 0 && GameController.Instance.startingLevel == false) 
		{
			StartCoroutine(this.FadeOutBackground());
		}
	}
	
	/// <summary>
	/// Coroutine. After 0.5 s it shows the finish-level results if levelFinished is set, then the
	/// daily bonus for players past level 2. If the results dialog is open, the bonus dialog goes
	/// to the queue.
	/// </summary>
	public IEnumerator ShowMapStartDialogs()
	{
		yield return new WaitForSeconds(0.5f);
		if(GameController.Instance.levelFinished > 0) {
			LevelDialog dialog = DialogsController.Instance.GetLevelDialog();
			dialog.levelID = GameController.Instance.levelFinished;
			dialog.mode = "finishlevel";
			dialog.stars = GameController.Instance.levelFinishedStars;
			dialog.points = GameController.Instance.levelFinishedPoints;
			dialog.status = GameController.Instance.levelFinishedStatus;
			DialogsController.Instance.Show(dialog.gameObject);
			
			// Clearing the status matters: FadeOutBackground keeps the backdrop up while
			// levelFinishedStatus is non-empty. levelFinished itself is not cleared here.
			GameController.Instance.levelFinishedStars = 0;
			GameController.Instance.levelFinishedPoints = 0;
			GameController.Instance.levelFinishedStatus = string.Empty;
		}
		if (GameController.Instance.dailyBonus != null && GameController.Instance.dailyBonus.isBonus == true && UserController.Instance.maxLevel > 2) {
			// The flag is cleared before showing, so each grant shows the bonus once.
			GameController.Instance.dailyBonus.isBonus = false;
			DailyBonusDialog dialog = DialogsController.Instance.GetDialog("DailyBonusDialog") as DailyBonusDialog;
			DialogsController.Instance.Show(dialog.gameObject);
		}
	}
	
	/// <summary>
	/// Returns when more than one dialog is open; otherwise fades the backdrop to full opacity.
	/// </summary>
	public void ShowBackground()
	{
		if(this.OpenedDialogs > 1)
		{
			return;	
		}
		
		StartCoroutine(this.FadeInBackground(1f));
	}
	
	/// <summary>
	/// Activates the loader and starts its animation; a loader without LoaderManager only logs an
	/// error.
	/// </summary>
	public void ShowLoader(string additionalInfo = "")
	{
		UDebug.Log("LOADER");
		NGUITools.SetActive(this.dialogs.loader ,true);
		LoaderManager lm = this.dialogs.loader.GetComponent<LoaderManager>();
		if(lm != null) {
			StartCoroutine(lm.StartLoaderAnimation());
			lm.additionalInfo = additionalInfo;
		}
		else {
			Debug.LogError("[DialogsController] [ShowLoader] Error. [LoaderManager] not found on [" + this.dialogs.loader.name + "]");
		}
	}

	public void HideFirstLoading()
	{
		if (dialogs && dialogs.firstLoader) {
			NGUITools.SetActive(dialogs.firstLoader, false);
		}
	}

	/// <summary>
	/// Also fades the backdrop out, which can show the next queued dialog when none are open.
	/// </summary>
	public void HideLoading()
	{
		if(this.dialogs && this.dialogs.loader) {
			NGUITools.SetActive(this.dialogs.loader ,false);
		}
		else {
			UDebug.LogError("loader is NULL");
		}
		
		StartCoroutine(this.FadeOutBackground());
	}
	
	public void HideLoadingSmooth()
	{
		this.StartCoroutine(this.HideLoadingC());
	}
	
	/// <summary>
	/// Hides the backdrop at once without fading, resets the loader's leaves, then hides its clock
	/// 0.2 s later. The loader object itself is not deactivated here.
	/// </summary>
	public IEnumerator HideLoadingC()
	{
		NGUITools.SetActive(this.dialogs.dialogsBackground, false);
		
		if(this.dialogs && this.dialogs.loader) {
			LoaderManager lm = this.dialogs.loader.GetComponent<LoaderManager>();
			lm.ResetLeafs();
			yield return new WaitForSeconds(0.2f);
			lm.HideClock();
		}
		else {
			Debug.LogWarning("[DialogsController] [HideLoading] this.dialogs OR this.dialogs.loader IS NULL");
		}
		yield break;
	}
	
	
	/// <summary>
	/// Keeps dialogs.root alive across scene loads and destroys its anchors and background pieces,
	/// so the root moves into the next scene without them.
	/// </summary>
	public void SaveLoader()
	{
		DontDestroyOnLoad(dialogs.root);
		if(dialogs.anchorLeft != null)   Destroy(dialogs.anchorLeft);
		if(dialogs.anchorTop != null)    Destroy(dialogs.anchorTop);
		if(dialogs.background != null)   Destroy(dialogs.background);
		if(dialogs.backgroundPanel != null)  Destroy(dialogs.backgroundPanel);		
	}
	
	/// <summary>
	/// Raises alpha by 0.05 per frame until it reaches toAlpha, about ten frames for 0.5, and
	/// re-activates the backdrop if something deactivates it mid-fade. If alpha already starts
	/// above toAlpha, it is left unchanged.
	/// </summary>
	IEnumerator FadeInBackground(float toAlpha = 0.5f)
	{
		this.dialogs.dialogsBackground.transform.localScale = new Vector3(GameController.Instance.screenWidth 	+ 4, 
																		  GameController.Instance.screenHeight 	+ 4, 
																		  1f);
		UIPanel panel = this.dialogs.dialogsBackground.GetComponent<UIPanel>();
		NGUITools.SetActive(this.dialogs.dialogsBackground, true);
		
		while(panel.alpha < toAlpha)
		{
			panel.alpha += 1 * 0.05f;
			yield return new WaitForEndOfFrame();
			if(this.dialogs.dialogsBackground.activeInHierarchy == false) 
			{
				NGUITools.SetActive(this.dialogs.dialogsBackground, true);
			}
		}
		NGUITools.SetActive(this.dialogs.dialogsBackground, true);
	}
	
	/// <summary>
	/// Lowers alpha by 0.2 per frame until it is no longer above zero (0.5 takes three steps), then
	/// waits 0.5 s. If a dialog opened meanwhile, or a level result is pending, the backdrop
	/// returns to 0.5 alpha and the queue is left alone. Otherwise the backdrop is hidden and one
	/// queued dialog is shown.
	/// </summary>
	IEnumerator FadeOutBackground()
	{
		UIPanel panel = this.dialogs.dialogsBackground.GetComponent<UIPanel>();
		do 
		{
			panel.alpha -= 0.2f;
			yield return new WaitForEndOfFrame();
		} 
		while(panel.alpha > 0f);
		
		yield return new WaitForSeconds(0.5f);
		if(this.OpenedDialogs > 0)
		{
			panel.alpha = 0.5f;
			yield break;
		}
		else if(string.IsNullOrEmpty(GameController.Instance.levelFinishedStatus) == false)
		{
			panel.alpha = 0.5f;
			yield break;
		}
		
		
		NGUITools.SetActive(this.dialogs.dialogsBackground, false);
		
		if(this.OpenedDialogs < 1 && this.dialogsQueue.Count > 0)
		{
			GameObject nextDialog = this.dialogsQueue.Dequeue();
			this.Show(nextDialog);
		}
	}
	
	
	
	#region GET DIALOGS
	/// <summary>
	/// Creates the dialog on first request, then returns the component whose type name equals the
	/// dialog name, so prefab and script must share that name. Returns null on either failure.
	/// </summary>
	public object GetDialog(string name)
	{
		if(this.dialogsList.ContainsKey(name) == false)
		{
			this.CreateDialog(name);
		}
		
		if(this.dialogsList.ContainsKey(name) == false)
		{
			Debug.LogWarning("[DialogsController] [GetDialog] Error. Dialog not found [" + name + "]");
			return null;
		}
		
		GameObject go = this.dialogsList[name];
		object script = go.GetComponent(name);
		
		if(script == null) {
			Debug.LogError("[DialogsController] [GetDialog] ERROR. Component [" + name + "] not found on GameObject [" + go.name + "]");
			return null;
		}
		
		return script;
	}

	/// <summary>
	/// Always uses the LevelDialogPhone prefab and resets the cached dialog to prelevel defaults on
	/// every call; callers overwrite the fields they need before Show. The prefab must exist,
	/// because the dictionary is indexed without a check.
	/// </summary>
	public LevelDialog GetLevelDialog()
	{
		string prefabName = "LevelDialog";
		int screenWidth = Screen.width;

		prefabName = "LevelDialogPhone";

		if(this.dialogsList.ContainsKey(prefabName) == false)
		{
			this.CreateDialog(prefabName);
		}
		
		GameObject go = this.dialogsList[prefabName];
		LevelDialog dialog = go.GetComponent<LevelDialog>();
		
		if(prefabName == "LevelDialogPhone") {
			dialog.isForPhone = true;
		}
		
		dialog.levelID = 0;
		dialog.mode = "prelevel";
		dialog.status = string.Empty;
		dialog.stars = 0;
		dialog.points = 0;
		return dialog;
	}
	
	/// <summary>
	/// The remaining getters follow one pattern: create the dialog on first use, then return the
	/// typed component from the cached object.
	/// </summary>
	public LevelOverDialog GetLevelOverDialog()
	{
		if(this.dialogsList.ContainsKey("LevelOverDialog") == false)
		{
			this.CreateDialog("LevelOverDialog");
		}
		
		GameObject go = this.dialogsList["LevelOverDialog"];
		return go.GetComponent<LevelOverDialog>();
	}

	public BuyCoinsDialog GetBuyExtraDialog()
	{
		if(this.dialogsList.ContainsKey("BuyCoinsDialog") == false)
		{
			this.CreateDialog("BuyCoinsDialog");
		}
		
		GameObject go = this.dialogsList["BuyCoinsDialog"];
		return go.GetComponent<BuyCoinsDialog>();
	}

	public BuyLivesDialog GetBuyExtraLivesDialog()
	{
		string name = "BuyLivesDialog";
		if(this.dialogsList.ContainsKey(name) == false)
		{
			this.CreateDialog(name);
		}
		
		GameObject go = this.dialogsList[name];
		return go.GetComponent<BuyLivesDialog>();
	}

	public GiftsDialog GetGiftsDialog()
	{
		if(this.dialogsList.ContainsKey("GiftsDialog") == false)
		{
			this.CreateDialog("GiftsDialog");
		}
		
		GameObject go = this.dialogsList["GiftsDialog"];
		return go.GetComponent<GiftsDialog>();
	}
	

	public SettingsDialog GetSettingsDialog()
	{
		if(this.dialogsList.ContainsKey("SettingsDialog") == false)
		{
			this.CreateDialog("SettingsDialog");
		}
		
		GameObject go = this.dialogsList["SettingsDialog"];
		return go.GetComponent<SettingsDialog>();
	}
	
	public SimpleMessageDialog GetSimpleMessageDialog()
	{
		if(this.dialogsList.ContainsKey("SimpleMessageDialog") == false)
		{
			this.CreateDialog("SimpleMessageDialog");
		}
		
		GameObject go = this.dialogsList["SimpleMessageDialog"];
		return go.GetComponent<SimpleMessageDialog>();
	}
	
	public SelectFriendsDialog GetSelectFriendsDialog()
	{
		if(this.dialogsList.ContainsKey("SelectFriendsDialog") == false)
		{
			this.CreateDialog("SelectFriendsDialog");
		}
		
		GameObject go = this.dialogsList["SelectFriendsDialog"];
		return go.GetComponent<SelectFriendsDialog>();
	}

	#endregion
}
