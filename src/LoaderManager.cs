/*
 * Runs a full-screen loading overlay: a fading backtone, four leaf textures that fly in and out,
 * and a clock whose spinning pointer lights flash sprites. Start runs InitBackground, which scales
 * the leaves by dialogsMulty and records their rest positions. StartLoaderAnimation waits for
 * those positions, fades the backtone in and tweens the leaves home; HideClock plays the reverse
 * and ends by deactivating the object. Setting additionalInfo decides whether and when the cancel
 * button appears.
 */
using System.Collections;
using UnityEngine;

public class LoaderManager : MonoBehaviour
{
	public GameObject clockHolder;

	public UISprite pointer;

	public UISprite clock;

	public GameObject cancelButton;

	public UISprite backtone;

	public UILabel loadingText;

	public Transform backDyn;

	public Transform ticker;

	/// <summary>
	/// Update reads indices 0 to 11, so at least twelve are needed; index 0 belongs to the lowest
	/// pointer angles, and 1 to 11 to the highest angles going down.
	/// </summary>
	public UISprite[] flashes;

	/// <summary>
	/// Indices 0 to 3 are read directly, so at least four leaves are needed.
	/// </summary>
	public UITexture[] leafs;

	/// <summary>
	/// Rest positions after dialogsMulty scaling; null until InitBackground fills them, which
	/// StartLoaderAnimation waits for.
	/// </summary>
	private Vector3[] defLeafsPositions;

	/// <summary>
	/// Label scale times pixelSize, written back after each MakePixelPerfect call so the label
	/// keeps it.
	/// </summary>
	private Vector3 labelSize;

	/// <summary>
	/// Sign of the ticker's swing, flipped by Update at each end of its arc; starting at -1, the
	/// ticker first turns toward positive angles.
	/// </summary>
	private float tickDelta = -1f;

	private string _additionalInfo;

	private float lastTime = 0f;

	public string additionalInfo
	{
		set
		{
			_additionalInfo = value;
			RefreshSettings();
		}
	}

	private void Awake()
	{
		UDebug.Log("Application.loadedLevelName = " + Application.loadedLevelName);
		backtone.alpha = 1f;
		backtone.enabled = true;
		// Screen size plus 4 leaves 2 units spare on each side, e.g. 1024×768 gives a scale of
		// 1028×772.
		backtone.transform.localScale = new Vector3(GameController.Instance.screenWidth + 4, GameController.Instance.screenHeight + 4, 1f);
		labelSize = loadingText.transform.localScale * GameController.Instance.pixelSize;
		loadingText.MakePixelPerfect();
		loadingText.mDisableSizeCorrection = true;
		loadingText.transform.localScale = labelSize;
		RefreshSettings();
		NGUITools.SetActive(loadingText.gameObject, false);
		// Update starts a flash only when its alpha is exactly 0.
		for (int i = 0; i < flashes.Length; i++)
		{
			flashes[i].alpha = 0f;
		}
	}

	public void Start()
	{
		UDebug.Log("Application.loadedLevelName = " + Application.loadedLevelName);
		DialogsController.Instance.InitDialogToScreen(base.gameObject);
		if (retinaProAtlasController.realDeviceName == "iPhone@2x")
		{
			loadingText.transform.localPosition *= GameController.Instance.dialogsMulty;
		}
		loadingText.MakePixelPerfect();
		loadingText.transform.localScale = labelSize;
		backtone.enabled = true;
		backtone.transform.localScale = new Vector3(GameController.Instance.screenWidth + 4, GameController.Instance.screenHeight + 4, 1f);
		// InitBackground fills defLeafsPositions, which StartLoaderAnimation polls for before
		// animating.
		StartCoroutine(InitBackground());
	}

	public void ResetLeafs()
	{
		UDebug.Log("Application.loadedLevelName = " + Application.loadedLevelName);
		for (int i = 0; i < leafs.Length; i++)
		{
			leafs[i].enabled = true;
		}
	}

	private IEnumerator InitBackground()
	{
		NGUITools.SetActive(loadingText.gameObject, true);
		UDebug.LogWarning(string.Concat("Application.loadedLevelName = ", Application.loadedLevelName, " | GameController.Instance.dialogsMulty = ", GameController.Instance.dialogsMulty, " | GameController.Instance.pixelSize = ", GameController.Instance.pixelSize));
		// Positions are scaled before being stored, so both animations return the leaves to the
		// scaled rest spot.
		defLeafsPositions = new Vector3[leafs.Length];
		for (int idx = 0; idx < leafs.Length; idx++)
		{
			leafs[idx].transform.localPosition *= GameController.Instance.dialogsMulty;
			defLeafsPositions[idx] = leafs[idx].transform.localPosition;
			leafs[idx].allowCorrection = true;
			leafs[idx].MakePixelPerfect();
			leafs[idx].allowCorrection = false;
		}
		// Sizes are scaled after MakePixelPerfect and rounded, e.g. width 200 at dialogsMulty 1.5
		// becomes 300.
		leafs[0].width = Mathf.RoundToInt((float)leafs[0].width * GameController.Instance.dialogsMulty);
		leafs[0].height = Mathf.RoundToInt((float)leafs[0].height * GameController.Instance.dialogsMulty);
		leafs[1].width = Mathf.RoundToInt((float)leafs[1].width * GameController.Instance.dialogsMulty);
		leafs[1].height = Mathf.RoundToInt((float)leafs[1].height * GameController.Instance.dialogsMulty);
		leafs[2].width = Mathf.RoundToInt((float)leafs[2].width * GameController.Instance.dialogsMulty);
		leafs[2].height = Mathf.RoundToInt((float)leafs[2].height * GameController.Instance.dialogsMulty);
		leafs[3].width = Mathf.RoundToInt((float)leafs[3].width * GameController.Instance.dialogsMulty);
		leafs[3].height = Mathf.RoundToInt((float)leafs[3].height * GameController.Instance.dialogsMulty);
		loadingText.transform.localScale = labelSize;
		yield return new WaitForEndOfFrame();
		loadingText.transform.localScale = labelSize;
		backtone.enabled = true;
		backtone.transform.localScale = new Vector3(GameController.Instance.screenWidth + 4, GameController.Instance.screenHeight + 4, 1f);
		yield return new WaitForEndOfFrame();
	}

	public void HideClock()
	{
		StartCoroutine(HideLeafsAnimation());
	}

	public void ShowClock()
	{
		pointer.enabled = true;
		clock.enabled = true;
		loadingText.enabled = true;
	}

	/// <summary>
	/// The do-while waits at least one frame and then until InitBackground has stored the rest
	/// positions, so starting this before Start runs is allowed.
	/// </summary>
	public IEnumerator StartLoaderAnimation()
	{
		do
		{
			yield return new WaitForEndOfFrame();
		}
		while (defLeafsPositions == null);
		backtone.alpha = 0f;
		// Alpha rises by 3 per second, so the fade-in takes about a third of a second before the
		// clock appears.
		while (backtone.alpha < 1f)
		{
			backtone.alpha += 3f * Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		NGUITools.SetActive(clockHolder, true);
		if (defLeafsPositions != null)
		{
			for (int i = 0; i < leafs.Length; i++)
			{
				leafs[i].transform.localPosition = defLeafsPositions[i];
			}
		}
		for (int i = 0; i < leafs.Length; i++)
		{
			leafs[i].enabled = true;
		}
		// Each leaf jumps from rest by a dialogsMulty-scaled offset, then tweens back over 0.9 s;
		// at dialogsMulty 2, leaf 0 starts 1120 left and 1120 up.
		leafs[0].transform.localPosition += new Vector3(-560f, 560f, 0f) * GameController.Instance.dialogsMulty;
		leafs[1].transform.localPosition += new Vector3(300f, 300f, 0f) * GameController.Instance.dialogsMulty;
		leafs[2].transform.localPosition += new Vector3(-420f, -420f, 0f) * GameController.Instance.dialogsMulty;
		leafs[3].transform.localPosition += new Vector3(400f, -400f, 0f) * GameController.Instance.dialogsMulty;
		for (int j = 0; j < leafs.Length; j++)
		{
			Hashtable iTweenSettings = new Hashtable();
			iTweenSettings["position"] = defLeafsPositions[j];
			iTweenSettings["islocal"] = true;
			iTweenSettings["time"] = 0.9f;
			iTweenSettings["easetype"] = iTween.EaseType.linear;
			iTween.MoveTo(leafs[j].gameObject, iTweenSettings);
		}
	}

	/// <summary>
	/// Leaf targets are taken from the leaves' current positions; the backtone then fades from 1 at
	/// 1 per second, about one second.
	/// </summary>
	private IEnumerator HideLeafsAnimation()
	{
		for (int i = 0; i < leafs.Length; i++)
		{
			leafs[i].enabled = true;
		}
		yield return new WaitForSeconds(0.5f);
		NGUITools.SetActive(clockHolder, false);
		Hashtable iTweenSettings = new Hashtable();
		iTweenSettings["position"] = leafs[0].transform.localPosition + new Vector3(-560f, 580f, 0f) * GameController.Instance.dialogsMulty;
		iTweenSettings["islocal"] = true;
		iTweenSettings["time"] = 0.9f;
		iTweenSettings["easetype"] = iTween.EaseType.linear;
		iTween.MoveTo(leafs[0].gameObject, iTweenSettings);
		iTweenSettings = new Hashtable();
		iTweenSettings["position"] = leafs[1].transform.localPosition + new Vector3(300f, 300f, 0f) * GameController.Instance.dialogsMulty;
		iTweenSettings["islocal"] = true;
		iTweenSettings["time"] = 0.9f;
		iTweenSettings["easetype"] = iTween.EaseType.linear;
		iTween.MoveTo(leafs[1].gameObject, iTweenSettings);
		iTweenSettings = new Hashtable();
		iTweenSettings["position"] = leafs[2].transform.localPosition + new Vector3(-420f, -420f, 0f) * GameController.Instance.dialogsMulty;
		iTweenSettings["islocal"] = true;
		iTweenSettings["time"] = 0.9f;
		iTweenSettings["easetype"] = iTween.EaseType.linear;
		iTween.MoveTo(leafs[2].gameObject, iTweenSettings);
		iTweenSettings = new Hashtable();
		iTweenSettings["position"] = leafs[3].transform.localPosition + new Vector3(400f, -400f, 0f) * GameController.Instance.dialogsMulty;
		iTweenSettings["islocal"] = true;
		iTweenSettings["time"] = 0.9f;
		iTweenSettings["easetype"] = iTween.EaseType.linear;
		iTween.MoveTo(leafs[3].gameObject, iTweenSettings);
		backtone.alpha = 1f;
		while (backtone.alpha > 0f)
		{
			backtone.alpha -= 1f * Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		// Leaves end disabled at rest, ready for the next StartLoaderAnimation.
		for (int j = 0; j < leafs.Length; j++)
		{
			leafs[j].enabled = false;
			leafs[j].transform.localPosition = defLeafsPositions[j];
		}
		NGUITools.SetActive(base.gameObject, false);
	}

	/// <summary>
	/// Null or empty hides the cancel button, "withcancel" shows it at once with its position
	/// scaled by dialogsMulty, and "withcanceltimeout" shows it after 10 s; other values change
	/// nothing.
	/// </summary>
	private void RefreshSettings()
	{
		if (string.IsNullOrEmpty(_additionalInfo))
		{
			NGUITools.SetActive(cancelButton, false);
		}
		if (_additionalInfo == "withcancel")
		{
			NGUITools.SetActive(cancelButton, true);
			cancelButton.transform.localPosition *= GameController.Instance.dialogsMulty;
		}
		if (_additionalInfo == "withcanceltimeout")
		{
			StartCoroutine(EnableCancelButtonTimeout(10f));
		}
	}

	private IEnumerator EnableCancelButtonTimeout(float time)
	{
		yield return new WaitForSeconds(time);
		// Checked after the wait, so the button appears only while the loader is still active.
		if (base.active)
		{
			NGUITools.SetActive(cancelButton, true);
			cancelButton.transform.localPosition *= GameController.Instance.dialogsMulty;
		}
	}

	private void Update()
	{
		// Turning 230 degrees per second toward negative z, the pointer's Euler z falls from 360
		// to 0, meeting flashes[1] at 332–351, then 2 to 11, and flashes[0] last at 1–20.
		pointer.transform.Rotate(new Vector3(0f, 0f, -230f * Time.deltaTime));
		backDyn.Rotate(new Vector3(0f, 0f, 50f * Time.deltaTime));
		// Truncated to whole degrees: 0.9 becomes 0, which lies in no band.
		int pointerAngle = (int)pointer.transform.localRotation.eulerAngles.z;
		// A 20-degree band takes about 0.09 s to cross, so several frames; the alpha check stops a
		// running flash from restarting.
		if ((pointerAngle >= 1 && pointerAngle <= 20) && (flashes[0].alpha == 0f))
		{
			StartCoroutine(DoFlash(flashes[0]));
		}
		if ((pointerAngle >= 29 && pointerAngle <= 48) && (flashes[11].alpha == 0f))
		{
			StartCoroutine(DoFlash(flashes[11]));
		}
		if ((pointerAngle >= 57 && pointerAngle <= 76) && (flashes[10].alpha == 0f))
		{
			StartCoroutine(DoFlash(flashes[10]));
		}
		if ((pointerAngle >= 88 && pointerAngle <= 107) && (flashes[9].alpha == 0f))
		{
			StartCoroutine(DoFlash(flashes[9]));
		}
		if ((pointerAngle >= 116 && pointerAngle <= 135) && (flashes[8].alpha == 0f))
		{
			StartCoroutine(DoFlash(flashes[8]));
		}
		if ((pointerAngle >= 148 && pointerAngle <= 167) && (flashes[7].alpha == 0f))
		{
			StartCoroutine(DoFlash(flashes[7]));
		}
		if ((pointerAngle >= 180 && pointerAngle <= 197) && (flashes[6].alpha == 0f))
		{
			StartCoroutine(DoFlash(flashes[6]));
		}
		if ((pointerAngle >= 209 && pointerAngle <= 228) && (flashes[5].alpha == 0f))
		{
			StartCoroutine(DoFlash(flashes[5]));
		}
		if ((pointerAngle >= 240 && pointerAngle <= 259) && (flashes[4].alpha == 0f))
		{
			StartCoroutine(DoFlash(flashes[4]));
		}
		if ((pointerAngle >= 270 && pointerAngle <= 289) && (flashes[3].alpha == 0f))
		{
			StartCoroutine(DoFlash(flashes[3]));
		}
		if ((pointerAngle >= 300 && pointerAngle <= 319) && (flashes[2].alpha == 0f))
		{
			StartCoroutine(DoFlash(flashes[2]));
		}
		if ((pointerAngle >= 332 && pointerAngle <= 351) && (flashes[1].alpha == 0f))
		{
			StartCoroutine(DoFlash(flashes[1]));
		}
		// The ticker rocks at 40 degrees per second between about +16 and −10 (Euler 350); past
		// either end, Update flips tickDelta and nudges the ticker back.
		ticker.Rotate(new Vector3(0f, 0f, tickDelta * -40f * Time.deltaTime));
		int tickerAngle = (int)ticker.transform.localRotation.eulerAngles.z;
		if (tickerAngle >= 16 && tickerAngle < 300)
		{
			tickDelta *= -1f;
			ticker.Rotate(new Vector3(0f, 0f, tickDelta * -30f * Time.deltaTime));
		}
		if (tickerAngle <= 350 && tickerAngle > 300)
		{
			tickDelta *= -1f;
			ticker.Rotate(new Vector3(0f, 0f, tickDelta * -30f * Time.deltaTime));
		}
	}

	private IEnumerator DoFlash(UISprite fl)
	{
		// Set before the wait, so Update sees the flash running and starts no second one.
		fl.alpha = 1f;
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		// Nineteen frames of deltaTime fade, about 0.32 at 60 fps, leave alpha near 0.68 before
		// the snap to 0 that lets Update restart it.
		for (int i = 1; i < 20; i++)
		{
			yield return new WaitForEndOfFrame();
			fl.alpha -= Time.deltaTime;
		}
		fl.alpha = 0f;
	}
}
