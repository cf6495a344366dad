/*
 * Shows a five-slide story of full-width background images with localized captions. Show checks
 * for the cached slide-1 image. If it is missing, Show opens a loader and downloads all five
 * images; when the last one is saved, Show runs again and starts the story. Drags here or in
 * StoryBackgroundScript, and StorySlideButton through SlideBy, change slides. ShowSlide loads each
 * image from disk, sizes it to the screen, sets the caption and re-enables the collider. While the
 * collider is off, drags are ignored, which limits a drag to one slide change.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class StoryManager : MonoBehaviour {	
	
	public UITexture background;
	public UILabel description;
	public GameObject leftButton;
	public GameObject rightButton;	
	/// <summary>
	/// Off from a drag-driven slide change until ShowSlide finishes; both drag handlers return
	/// early while it is off.
	/// </summary>
	public BoxCollider collider;
	
	private string device;
	/// <summary>
	/// Set to "PersistentData" only by isResourcesReady; ShowSlide reads images from disk only when
	/// it holds that value.
	/// </summary>
	private string resource;
			
	private int currentDirection = 1;
	public int currentSlide;	
	/// <summary>
	/// Per-slide download flags. The SavePictureN callbacks set them and nothing here clears them,
	/// so a repeat DownloadStoryImages requests only the pictures not yet received.
	/// </summary>
	private bool isPic1Ready;
	private bool isPic2Ready;
	private bool isPic3Ready;				
	private bool isPic4Ready;				
	private bool isPic5Ready;				

	private bool textSizeInited;
	
	/// <summary>
	/// Public so that StoryBackgroundScript adds to the same running total.
	/// </summary>
	public Vector2 dragTotal;
	
	/// <summary>
	/// Indexed by slide number minus 1 and filled the first time each slide is shown.
	/// </summary>
	private Texture2D[] storyTextures = new Texture2D[5];
		
	/// <summary>
	/// Hides the background and caption until the first slide is ready, and scales the caption font
	/// from 22 by dialogsMulty.
	/// </summary>
	void Awake(){
		NGUITools.SetActive(background.gameObject, false);
		description.MakePixelPerfect();	
		description.fontSize = Mathf.RoundToInt(22 * GameController.Instance.dialogsMulty);		
		NGUITools.SetActive(description.gameObject, false);
		dragTotal = Vector2.zero;
	}
	
	/// <summary>
	/// device must be set first, because isResourcesReady and DownloadStoryImages build their paths
	/// from it.
	/// </summary>
	public void Show() { 
					
		device = retinaProAtlasController.realDeviceName;				
				
		if(!isResourcesReady()) {						
			DialogsController.Instance.ShowLoader("withcanceltimeout");
			DownloadStoryImages();
		} else {					
			// Turning the object off and on stops any coroutine still running on it before the
			// story restarts.
			NGUITools.SetActive(gameObject, false);			
			NGUITools.SetActive(gameObject, true);
			StartCoroutine(StartStory());
		}
	}
	
	/// <summary>
	/// Hides both arrows, waits two frames, then shows slide 1, which sets the arrows for its
	/// position.
	/// </summary>
	IEnumerator StartStory() {
		
		NGUITools.SetActive(leftButton, false);
		NGUITools.SetActive(rightButton, false);
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		StartCoroutine(ShowSlide(1));
	}	
	
	private void OnClick() {
		Debug.Log("[StoryManager] [OnClick]");
	}

	/// <summary>
	/// Example: drags of -60, -50 and -45 on slide 2 sum to -155, past -150, so slide 3 is shown.
	/// The total then resets and the collider turns off.
	/// </summary>
	private void OnDrag(Vector2 delta) {
		
		UDebug.Log("delta = " + delta + " | currentSlide = " + currentSlide + " | this.dragTotal.x = " + this.dragTotal.x);	
		
		if(!collider.enabled) {
			return;
		}
		
		if(delta.x < 0 && currentSlide < 5) {	
			dragTotal = dragTotal + delta;
		}
		
		if(delta.x > 0 && currentSlide > 1) {	
			dragTotal = dragTotal + delta;
		}		
			
		if(dragTotal.x > 150 && currentSlide > 1) {	
			SlideBy(-1);
			dragTotal = Vector2.zero;
			collider.enabled = false;
		}
		
		if(dragTotal.x < -150 && currentSlide < 5) {	
			SlideBy(1);
			dragTotal = Vector2.zero;
			collider.enabled = false;
		}		
			
		
	}
	
	/// <summary>
	/// Called last in ShowSlide, so turning the object off, which stops that coroutine, comes after
	/// its work is done.
	/// </summary>
	private void BackgroundReturned() {
		UDebug.Log(string.Empty);
		collider.enabled = true;
		NGUITools.SetActive(gameObject, false);
		NGUITools.SetActive(gameObject, true);
	}
	
	/// <summary>
	/// Callers keep the target within 1..5: the drag handlers check bounds and ShowSlide hides the
	/// arrow at each end.
	/// </summary>
	public void SlideBy (int direction) {
		StartCoroutine(ShowSlide(currentSlide + direction)); 
	}
	
	public void FinishStory() {
		NGUITools.SetActive(gameObject, false);
		NGUITools.SetActive(background.gameObject, false);
	}
	
	private IEnumerator ShowSlide(int slideNumber) {
		
		// slideNumber is 1-based and storyTextures is 0-based, so textureIndex is slideNumber minus 1.
		currentSlide = slideNumber;		
		int textureIndex = slideNumber - 1;
		
		if(resource == "PersistentData") {
			string path = Application.persistentDataPath;
			string pathTofile = Path.Combine(path, "story_backgrounds");			
			pathTofile = Path.Combine(pathTofile, device);
			pathTofile = Path.Combine(pathTofile, "story_" + slideNumber.ToString() + ".jpg");						
			// A slide not on disk reads as empty, so it is downloaded again below.
			byte[] imageBytes = File.Exists(pathTofile) ? File.ReadAllBytes (pathTofile) : new byte[0];			
			// A missing or empty file reopens the loader and starts the download, and the
			// coroutine ends without showing a slide.
			if(imageBytes.Length == 0) {
				Debug.LogError("[StoryManager] [StartStory] Error. Cannot read file [pathTofile]");
				
				DialogsController.Instance.ShowLoader("withcanceltimeout");
				DownloadStoryImages();
				yield break;
			}		
			
			// The file is read on every visit, but decoded only on the first one. LoadImage
			// replaces the 256×256 placeholder size with the image's own size.
			if(storyTextures[textureIndex] == null) {
				storyTextures[textureIndex] = new Texture2D (256, 256, TextureFormat.RGB565, false);
				storyTextures[textureIndex].filterMode = FilterMode.Bilinear;
				storyTextures[textureIndex].LoadImage(imageBytes);		
				storyTextures[textureIndex].Apply();
			} 
		} 
		
		float corrector = -1f;
		
		// Slide 1 hides the left arrow and slide 5 hides the right arrow; middle slides show both.
		if(currentSlide == 1) {
			NGUITools.SetActive(leftButton, false);		
			NGUITools.SetActive(rightButton, true);		
		} else if(currentSlide == 5) {
			NGUITools.SetActive(leftButton, true);		
			NGUITools.SetActive(rightButton, false);			
		} else {
			NGUITools.SetActive(leftButton, true);		
			NGUITools.SetActive(rightButton, true);						
		}
		
		background.mainTexture = storyTextures[textureIndex];		
		// Width and height are both multiplied by screenWidth / texture width, so the image fills
		// the screen width and keeps its aspect ratio.
		corrector = GameController.Instance.screenWidth / storyTextures[textureIndex].width; 	
		background.width = Mathf.RoundToInt(storyTextures[textureIndex].width * corrector);
		background.height = Mathf.RoundToInt(storyTextures[textureIndex].height * corrector);		
		
		NGUITools.SetActive(background.gameObject, true);		
		
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
				
		NGUITools.SetActive(description.gameObject, true);		
		UILocalize localize = description.gameObject.GetComponent<UILocalize>();		
		if(localize != null) {
			// The caption key comes from the slide number; slide 3, for example, uses
			// "sl3_bottom_caption".
			localize.key = "sl" + slideNumber.ToString() + "_bottom_caption";
			localize.Localize();
		} else {
			Debug.LogError("[StoryManager] [ShowSlide] UILocalize not found on GameObject [" + description.gameObject.name + "]");
		}
		description.width = Mathf.RoundToInt(GameController.Instance.screenWidth * 0.8f);	
		description.height = Mathf.RoundToInt(150 * GameController.Instance.dialogsMulty);
		description.transform.localPosition = new Vector3(0, 20, 0) * GameController.Instance.dialogsMulty;		
			
		BackgroundReturned();		
	}
	
	/// <summary>
	/// Only story_1.jpg is checked, as the marker for the whole set.
	/// </summary>
	private bool isResourcesReady() {
		string path = Application.persistentDataPath;
		string pathTofile = Path.Combine(path, "story_backgrounds");		
		pathTofile = Path.Combine(pathTofile, device);
		pathTofile = Path.Combine(pathTofile, "story_1.jpg");		
		if(File.Exists(pathTofile)) {
			resource = "PersistentData";
			return true;
		} 
		return false;
	}
	
	private void DownloadStoryImages() {
		// The image base URL is the server URL with "/gateway.php" swapped for the resources part,
		// then "/story/<escaped device>/". An exception while starting a request is logged and
		// that flag stays false.
		string dLink = ServerController.Instance.serverAMFURL.Replace("/gateway.php", Config.RESOURCES_PART_URL);
		dLink = dLink + "/story/" + WWW.EscapeURL(device) + "/";
		
		if(!isPic1Ready) {
			try {
				WWWSingleton.Instance.RunRequestGetTexture(dLink + "story_1.jpg", SavePicture1);
			} catch(System.Exception e) {
				isPic1Ready = false;
				Debug.Log("[StoryManager] [DownloadStoryImages] Error. Image 1 not downloaded. Error message: " + e.Message);
			}
		}
		
		if(!isPic2Ready) {
			try {
				WWWSingleton.Instance.RunRequestGetTexture(dLink + "story_2.jpg", SavePicture2);
			} catch(System.Exception e) {
				isPic2Ready = false;
				Debug.Log("[StoryManager] [DownloadStoryImages] Error. Image 2 not downloaded. Error message: " + e.Message);
			}
		}
		
		if(!isPic3Ready) {
			try {
				WWWSingleton.Instance.RunRequestGetTexture(dLink + "story_3.jpg", SavePicture3);
			} catch(System.Exception e) {
				isPic3Ready = false;
				Debug.Log("[StoryManager] [DownloadStoryImages] Error. Image 3 not downloaded. Error message: " + e.Message);
			}
		}
		
		if(!isPic4Ready) {
			try {
				WWWSingleton.Instance.RunRequestGetTexture(dLink + "story_4.jpg", SavePicture4);
			} catch(System.Exception e) {
				isPic4Ready = false;
				Debug.Log("[StoryManager] [DownloadStoryImages] Error. Image 4 not downloaded. Error message: " + e.Message);
			}
		}
		
		if(!isPic5Ready) {
			try {
				WWWSingleton.Instance.RunRequestGetTexture(dLink + "story_5.jpg", SavePicture5);
			} catch(System.Exception e) {
				isPic5Ready = false;
				Debug.Log("[StoryManager] [DownloadStoryImages] Error. Image 5 not downloaded. Error message: " + e.Message);
			}
		}
	}
	
	private void SavePicture1(Texture2D texture){
		isPic1Ready = true;
		SavePicture(1, texture);
	}
	
	private void SavePicture2(Texture2D texture){
		isPic2Ready = true;
		SavePicture(2, texture);
	}
	
	private void SavePicture3(Texture2D texture){
		isPic3Ready = true;
		SavePicture(3, texture);
	}
	
	private void SavePicture4(Texture2D texture){
		isPic4Ready = true;
		SavePicture(4, texture);
	}
	
	private void SavePicture5(Texture2D texture){
		isPic5Ready = true;
		SavePicture(5, texture);
	}
	
	/// <summary>
	/// Creates the folder one level at a time before writing. The bytes are PNG-encoded under a
	/// .jpg name, and LoadImage in ShowSlide reads them by content.
	/// </summary>
	private void SavePicture(int slideNumber, Texture2D texture) {
						
		string path = Application.persistentDataPath;
		string pathTofile = Path.Combine(path, "story_backgrounds");
		if (!Directory.Exists(pathTofile)) {
 			Directory.CreateDirectory(pathTofile);
		}		
		pathTofile = Path.Combine(pathTofile, device);
		if (!Directory.Exists(pathTofile)) {
 			Directory.CreateDirectory(pathTofile);
		}		
		pathTofile = Path.Combine(pathTofile, "story_" + slideNumber.ToString() + ".jpg");					
		
		File.WriteAllBytes (pathTofile, texture.EncodeToPNG ());
		
		// When all five flags are set, the loader closes and Show runs again; it now finds
		// story_1.jpg and starts the story.
		if(isPic1Ready && isPic2Ready && isPic3Ready && isPic4Ready && isPic5Ready) {
			DialogsController.Instance.HideLoading();			
			Show();
		}
	}	
	
}
