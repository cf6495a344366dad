/*
 * Receives the messages DialogsController broadcasts to a shown dialog: InitPosition, InitDialog,
 * DialogOpened and DialogClosed. Unity delivers these to the private methods by name.
 */
using UnityEngine;
using System.Collections;

public class FinishLevelDialog : MonoBehaviour 
{
	[HideInInspector]
	public UISprite		starsSprite;
	[HideInInspector]
	public UILabel title;

	[HideInInspector]
	public int levelID = 0;
	[HideInInspector]
	public int stars = 0;
	[HideInInspector]
	public int points = 0;
	
	[HideInInspector]
	public Vector3 defaultLocalPosition;
	
	private bool	sizeInited = false;
	private string	titleText;

	private void InitPosition()
	{
		Debug.Log("InitPosition");
		this.defaultLocalPosition 	= this.transform.localPosition;
	}
	
	/// <summary>
	/// Runs when the opening slide ends and snaps the dialog back to the position saved by
	/// InitPosition. With 3 stars the sprite becomes level_results_3_stars, and its scale is
	/// punched by half its size over 0.6 s.
	/// </summary>
	private void DialogOpened() 
	{
		Debug.Log("DialogOpened");
		this.transform.localPosition = this.defaultLocalPosition;

		// The prefab's title is kept, so a dialog shown again gets one level number.
		if(this.titleText == null) this.titleText = this.title.text;
		this.title.text = this.titleText + " " + this.levelID;
		if(stars > 0) {
			this.starsSprite.spriteName = "level_results_" + stars + "_stars";
			
			Hashtable args = new Hashtable();
			args.Add( "amount", 	this.starsSprite.gameObject.transform.localScale / 2f);
			args.Add( "time", 		0.6f);
			iTween.PunchScale(this.starsSprite.gameObject, args);
		}
	}

	private void DialogClosed()
	{ 
		Debug.Log("DialogClosed");
		NGUITools.SetActive(this.transform.gameObject, false); 
		this.transform.localPosition = this.defaultLocalPosition;
		this.ResetDialog();
	}
	
	/// <summary>
	/// InitDialogToScreen multiplies sizes on every call, so this flag limits scaling to the first
	/// show.
	/// </summary>
	private void InitDialog()
	{
		if(!this.sizeInited) {
			DialogsController.Instance.InitDialogToScreen(this.transform.gameObject);
			this.sizeInited = true;
		}
	}
	
	private void ResetDialog()
	{

	}
}
