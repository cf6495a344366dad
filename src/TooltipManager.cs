/*
 * Shows a localized tooltip beside a point. SetText fills the label. Show activates the tooltip,
 * places it by orientation, fades it in, and optionally starts a timer that Update counts down to
 * hide it. Hide cancels the timer and turns everything off. Init fills the booster fields with a
 * title, a description, and either the owned count or the coin price.
 */
using UnityEngine;
using System.Collections;
 
public class TooltipManager : MonoBehaviour {
	
	public UIPanel panel;
	public UISprite background;
	public UILocalize text;	
	
	//Tech vars for Special tooltip
	public UILocalize title;
	public UILocalize description;	
	public UILabel price;	
	public UISprite icon;
	
	[HideInInspector]
	public Boosters boosterName;
	
	private float timer;
	/// <summary>
	/// Gap between the point and the tooltip edge, in units, multiplied by dialogsMulty.
	/// </summary>
	private float pointerSize = 32;

	public void SetText(string key, string[] values, string postFixKey = "", string postFixValue = "") {
		text.key = key;
		text.postFixKey = postFixKey;
		text.postFixValue = postFixValue;
		text.values = values;
		text.Localize();
	}
	
	public void Init() {
		InitSpecialTooltip();
	}
	
	/// <summary>
	/// A timeToShow of zero or less leaves timer unchanged, so the tooltip stays up until Hide
	/// unless a countdown is already running.
	/// </summary>
	public void Show(Vector3 clickPosition, string orientation = "top", float timeToShow = 0) {
        NGUITools.SetActive(gameObject, true);
		if(timeToShow > 0) {
			timer = timeToShow;
		}
		SetPosition(clickPosition, orientation);
		StartCoroutine(ShowWithAlpha());
	}
	
	public void Hide () {
		timer = 0;
		this.panel.enabled = false;
		NGUITools.SetActive(gameObject, false);
	}
	
	/// <summary>
	/// The panel is enabled at once, which SettingsPanelSwitcher.Update reads as shown. Alpha then
	/// rises by 0.1 per frame and reaches 1 after ten frames.
	/// </summary>
	private IEnumerator ShowWithAlpha() {
		this.panel.enabled = true;
		panel.alpha = 0;
		for(int i = 1; i <= 10; i++) {
			yield return new WaitForEndOfFrame();
			
			panel.alpha = i / 10f;
		}
	}		
	
	/// <summary>
	/// Example: "left" with a width of 200 and dialogsMulty 1 puts x at click.x - 100 - 32 =
	/// click.x - 132. "top" and "bottom" use 0.6 of the height, and an unknown orientation leaves
	/// the position unchanged.
	/// </summary>
	private void SetPosition(Vector3 clickPosition, string orientation) {
		float width = background.width;
		float height = background.height;
		if(orientation == "top") {			
			float y = clickPosition.y + height * 0.6f + pointerSize * GameController.Instance.dialogsMulty;			
			this.transform.localPosition = new Vector3(clickPosition.x, y, this.transform.localPosition.z);
		} else if(orientation == "bottom") {			
			float y = clickPosition.y - height * 0.6f - pointerSize * GameController.Instance.dialogsMulty;				
			this.transform.localPosition = new Vector3(clickPosition.x, y, this.transform.localPosition.z);
		} else if(orientation == "left") {		
			float x = clickPosition.x - width * 0.5f - pointerSize * GameController.Instance.dialogsMulty;			
			this.transform.localPosition = new Vector3(x, clickPosition.y, this.transform.localPosition.z);			
		} else if(orientation == "right") {			
			float x = clickPosition.x + width * 0.5f + pointerSize * GameController.Instance.dialogsMulty;			
			this.transform.localPosition = new Vector3(x, clickPosition.y, this.transform.localPosition.z);			
		}				
	}

	void Start () {
		
	}	
	
	// Update is called once per frame
	void Update () {
		// Counts down only while positive, then turns the tooltip off.
		if(timer > 0) {
			timer -= Time.deltaTime;
			if(timer <= 0) {
				this.panel.enabled = false;
				NGUITools.SetActive(gameObject, false);
			}
		}
	}
	
    /// <summary>
    /// Does nothing when boosterName has no entry in GameController.boosters.
    /// </summary>
    private void InitSpecialTooltip()
    {
        if (GameController.Instance.boosters.ContainsKey(this.boosterName.ToString()))
        {
            Booster b = GameController.Instance.boosters[this.boosterName.ToString()];

            string title_k = b.name;
            // "breakice" takes the "destroy" keys, giving "tooltip_destroy" and
            // "destroy_description".
            if(title_k == "breakice") {
                title_k = "destroy";
            }
            title.key = "tooltip_" + title_k;
            description.key = title_k + "_description";

            title.Localize();
            description.Localize();

            // An owned count shows as, for example, "3x" with the gift icon; otherwise the coin
            // price shows with the coin icon.
            if (b.userCount > 0)
            {
                price.text = b.userCount.ToString() + "x";
                icon.spriteName = "gift_icon";
                icon.MakePixelPerfect();
            }
            else
            {
                price.text = b.coinsPrice.ToString();
                icon.spriteName = "coin_price_icon";
                icon.MakePixelPerfect();
            }
        }
    }
}
