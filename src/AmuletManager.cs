/*
 * Shows the level's key parts inside an amulet frame. Init loads and scales the background and
 * computes corrector, which later part sprites reuse. Parts are numbered from 1, and part n uses
 * slot amuletParts[n-1]. EnablePart shows a part in place. AnimateAmulet also attaches an
 * AmuletAnimator that flies the part in from startPosition.
 */
using UnityEngine;

public class AmuletManager : MonoBehaviour {
	
	public UISprite amuletHolder;
	public UISprite amuletBack;
	public UISprite[] amuletParts;

	private UISprite currentSprite;
	private Vector3 finalScale;
	private float corrector = 1.0f;

	// Use this for initialization
	void Start () {
		// All part slots start hidden until a part is enabled or animated.
		for (int i=0; i<amuletParts.Length; i++) {
			amuletParts[i].enabled = false;
		}
	}
	
	public void Init () {
		amuletBack.spriteName = "key"+GameLevelController.Instance.keyType.ToString()+"_background";
		amuletBack.MakePixelPerfect();
		// Fits the background height to the holder minus a 25×dialogsMulty margin. Example: a
		// holder of 225, multy 1 and a background of 100 give 2.0. Before Init runs, corrector
		// stays 1.0.
		corrector = (amuletHolder.height-25.0f*GameController.Instance.dialogsMulty)/amuletBack.height;
		if (retinaProAtlasController.realDeviceName == "iPhone@2x") {
			corrector = corrector*0.9f;
		}
		amuletBack.width = Mathf.RoundToInt(amuletBack.width*corrector);
		amuletBack.height = Mathf.RoundToInt(amuletBack.height*corrector);
	}
	
	public void EnablePart (int n) {
		amuletParts[n-1].spriteName = "key"+GameLevelController.Instance.keyType.ToString()+"_p"+n.ToString();
		amuletParts[n-1].MakePixelPerfect();
		amuletParts[n-1].enabled = true;
		amuletParts[n-1].width = Mathf.RoundToInt(amuletParts[n-1].width*corrector);
		amuletParts[n-1].height = Mathf.RoundToInt(amuletParts[n-1].height*corrector);
	}

	public void AnimateAmulet (int partN, Vector3 startPosition) {
		string spriteName = "key"+GameLevelController.Instance.keyType.ToString();
		// A key with fewer than two parts shows its "_full" sprite instead of a part sprite.
		if (GameLevelController.Instance.keyParts < 2) {
				spriteName = spriteName+"_full";
		} else {
				spriteName = spriteName+"_p"+partN.ToString();
		}
		UISprite currentSlot = amuletParts[partN-1];
		currentSlot.spriteName = spriteName;
		currentSlot.enabled = true;
		currentSlot.MakePixelPerfect();
		currentSlot.width = Mathf.RoundToInt(currentSlot.width*corrector);
		currentSlot.height = Mathf.RoundToInt(currentSlot.height*corrector);

		AmuletAnimator anim = currentSlot.gameObject.AddComponent<AmuletAnimator>();
		anim.sprite = currentSlot;
		anim.AnimateAmulet(startPosition);
	}

}
