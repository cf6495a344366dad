/*
 * Picks the background picture for the player's current group of twenty levels and sizes it to the
 * screen height. A coroutine waits for the screen size, then tries bundled resources and then
 * local storage, falling back first to the previous group and then to group 1. A missing picture
 * triggers a download from the game server, and the picture for the next group is also fetched
 * when the start level ends a group. Download callbacks write the bytes to the same local path
 * that later loads check.
 */
using System;
using System.IO;
using System.Collections;
using UnityEngine;
using Ucss;

public class LevelBackgroundInit : MonoBehaviour
{
    public GameObject backgroundSprite;
    
    /// <summary>
    /// Guards the setup so it runs only once per component.
    /// </summary>
    private bool inited = false;
	/// <summary>
	/// Shared by both download triggers, so this component sends at most one download request in
	/// its life.
	/// </summary>
	private bool downloadRequested = false;
	
	/// <summary>
	/// Set by DownloadLevelBackground and read by SaveBackground to build the save path.
	/// </summary>
	private string downloadSourceType;
	private string downloadSourceName;
    
    #region Init
    private void Start()
    {
        StartCoroutine(Init());
    }

    private IEnumerator Init()
    {
        #region Wait screen size
        // Waits at least one frame and keeps waiting while screenHeight is 0, because the resize
        // below divides by it.
        do
        {yield return new WaitForEndOfFrame();}while(GameController.Instance.screenHeight==0);
        #endregion

        if (!inited)
        {
            inited = true;
            InitPositionsToScreen();
        }
    }

    private void InitPositionsToScreen(int attempt = 1)
    {
        string device = retinaProAtlasController.realDeviceName;
        
		#region Calculate level zone background for device
        // Groups of twenty levels: startLevel 45 gives 45/20 = 2.25, so group 3.
        int level = Mathf.CeilToInt((float)GameController.Instance.startLevel/20);
		// Attempt 2 falls back to the previous group and attempt 3 falls back to group 1.
		if (attempt == 2)
		{
			level--;
		}
		if (attempt == 3)
		{
			level = 1;
		}
		// Group numbers above 31 reuse lower group pictures as this table maps them; numbers above
		// 40 are left unchanged.
		if (level > 31) {
			switch (level)
			{
				case 32: level = 12; break;
				case 33: level = 14; break;
				case 34: level = 16; break;
				case 35: level = 18; break;
				case 36: level = 20; break;
				case 37: level = 22; break;
				case 38: level = 24; break;
				case 39: level = 26; break;
				case 40: level = 8; break;
			}
		}
		
        UITexture tx = backgroundSprite.GetComponent<UITexture>();
        
		Texture2D texture2d_back = Resources.Load("level_backgrounds/"+device+"/"+level) as Texture2D;
		
		string path = Application.persistentDataPath;
		string pathFile = Path.Combine(path, "level_backgrounds");
		pathFile = Path.Combine (pathFile, device);
		pathFile = Path.Combine (pathFile, level + ".jpg");
		// The order is bundled resource, then the file in persistentDataPath, then a download
		// request.
		if (texture2d_back == null) {
			UDebug.LogWarning("Warning. Cannot load level background from resources");
			if (File.Exists(pathFile)) {
				// Load level background from persistentDataPath
				texture2d_back = new Texture2D(256,256, TextureFormat.DXT1, false);
				texture2d_back.LoadImage(File.ReadAllBytes(pathFile));
			} else {
				Debug.LogWarning ("[BackgroundImg] [SetBackground] Error. Cannot load level background from persistent data by link [" + pathFile + "]");
				if (!downloadRequested) {
					downloadRequested = true;
					DownloadLevelBackground(device, level);
				}
			}
		}
		// Retries with the next fallback and ends this call, so only the innermost call sizes the
		// widget and sets the flags.
		if (texture2d_back == null && attempt < 3)
		{
			attempt++;
			InitPositionsToScreen(attempt);
			return;
		}
        tx.mainTexture = texture2d_back;
        #endregion
        #region Resize widget to screen size
        float k = 1f;
        // Scales so the height fits the screen: a 1536x1024 texture on a 768-pixel screen gives k
        // = 1.333, so the widget is 1152x768.
        k = (float)tx.mainTexture.height / GameController.Instance.screenHeight;
        tx.width = Mathf.RoundToInt(tx.mainTexture.width / k);
        tx.height = Mathf.RoundToInt(tx.mainTexture.height / k);
        #endregion
		tx.transform.localScale = Vector3.one;
		
		// On iPads or screens with a height-to-width ratio under 1.4, the widget is enlarged by
		// 1/0.85, about 1.18.
		if (retinaProAtlasController.realDeviceName == "iPad" || retinaProAtlasController.realDeviceName == "iPad@2x" || (float)Screen.height/Screen.width<1.4f)
		{	
			tx.transform.localScale/=0.85f;
		}

        #region Start download the background for next zone
        int nowLevelZone = Mathf.CeilToInt((float)GameController.Instance.startLevel/20);

        // True only when startLevel is a multiple of 20: for 40, 41/20 rounds up to 3, which is
        // group 2 + 1.
        if (Mathf.CeilToInt((float)(GameController.Instance.startLevel+1) / 20)==nowLevelZone+1)
		{
            pathFile = Path.Combine(path, "level_backgrounds");
            pathFile = Path.Combine(pathFile, device);
            pathFile = Path.Combine(pathFile, (nowLevelZone+1) + ".jpg");
			if (!File.Exists(pathFile))
			{
				if (!downloadRequested) {	
                    downloadRequested = true;
					DownloadLevelBackground(device, nowLevelZone+1);
				}
			}
		}
        #endregion
		GameLevelController.Instance.backgroundInited = true;
    }
    #endregion
    #region Download on remote server
    private void DownloadLevelBackground(string device, int zone)
    {
        downloadSourceType = "level_backgrounds";
        downloadSourceName = zone.ToString() + ".jpg";

        // Builds the resource base by replacing "/gateway.php" in the server URL with
        // Config.RESOURCES_PART_URL.
        string downloadLink = ServerController.Instance.serverAMFURL.Replace("/gateway.php", Config.RESOURCES_PART_URL)
			+ "/" + downloadSourceType + "/" + WWW.EscapeURL(device) + "/";
		

        string downloadUrl = downloadLink + downloadSourceName;
		UDebug.Log("downloadUrl = "+downloadUrl);
		try{
            Ucss.UCSS.HTTP.GetBytes(downloadUrl, SaveBackground, DownloadBackgroundError, DownloadBackgroundTimeout, 120);
		} catch(Exception e) {
			UDebug.LogWarning("Error. Image ["+downloadUrl+"] not downloaded. Error message: " + e.Message);
		}
	}
	
	private void SaveBackground(byte[] bytes, string transactionId)
	{
		UDebug.Log ("downloaded " + bytes.Length + " bytes");
		string path = Application.persistentDataPath;

		string device = retinaProAtlasController.realDeviceName;

		// Creates each missing folder level so the file lands at
		// persistentDataPath/level_backgrounds/device/zone.jpg, which is the path
		// InitPositionsToScreen checks.
		path = Path.Combine(path, downloadSourceType);
		if(!Directory.Exists(path)) Directory.CreateDirectory(path);
		path = Path.Combine(path, device);
		if(!Directory.Exists(path)) Directory.CreateDirectory (path);
		path = Path.Combine(path, downloadSourceName);
		UDebug.Log ("Save level background to [" + path + "]");
		File.WriteAllBytes(path, bytes);
		// Releases the UCSS transaction once the file is written.
		Ucss.UCSS.HTTP.RemoveTransaction(transactionId);
	}
	
	public void DownloadBackgroundError(string error, string transactionId) {
		UDebug.LogError(error + " - " + transactionId);
	}
	
	public void DownloadBackgroundTimeout(string transactionId) {
		UDebug.LogError ("Timeout " + transactionId);
	}
    #endregion
}
