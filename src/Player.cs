/*
 * Shows one row in a level's friend list: a rank, a first name, a score or invite label, an action
 * button, and an avatar that grows in with a sine ease. Init waits 0.1 s, then InitInSec fills the
 * labels from friend and asks for the picture through a callback. The callback shows the picture
 * under a new material. ResetLine restores the default avatar and detaches the callback before the
 * row is reused. DoAction handles button clicks and blocks further clicks for three seconds
 * through a flag on the dialog.
 */
using UnityEngine;
using System.Collections;

public class Player : MonoBehaviour 
{
	public LevelDialog dialog;
	public Material defMaterial;
	public Texture defTexture;
	public UILabel number;
	public UILabel nameText;
	public UILabel score;
	public UITexture avatar;
	public PlayerLineButtonManager button;
	
	[HideInInspector]
	public FriendPoints	friend;
	[HideInInspector]
	public bool	inviteIt;
	[HideInInspector]
	public PicSize	PictureSize = PicSize.Normal;
	
	private bool	initialized;
	private bool 	animationEnded;
	/// <summary>
	/// Base avatar size, which Update scales by the GameController factors and the ease.
	/// </summary>
	private Vector3 avatarSize = new Vector3(49, 49, 0);
	
	//коэффициент уменьшения размера текстуры для iPhone
	private float 	phoneAvatarFix = 0.92f;
	
	/// <summary>
	/// Stays -1 until InitInSec sets it, and Update skips resizing while it is not positive.
	/// </summary>
	private float startTime = -1f;
	private float showTime = 1.2f;
	/// <summary>
	/// The avatar grows along this shorter ease, but the animation counts as done only when the
	/// longer showTime ease also reaches 1.
	/// </summary>
	private float pictureShowTime = 0.8f;
	
	private EventHandlerFriend	avatarCallback;
	
	private bool friendDataExists;
	
	private void Start() 
	{
		// Scales the inspector size by dialogsMulty, then by phoneAvatarFix again for phone
		// dialogs.
		avatar.width = Mathf.RoundToInt(avatar.width 	* GameController.Instance.dialogsMulty);
		avatar.height = Mathf.RoundToInt(avatar.height	* GameController.Instance.dialogsMulty);
		
		if(dialog.isForPhone)
		{
			avatar.width = Mathf.RoundToInt(avatar.width 	* phoneAvatarFix);
			avatar.height = Mathf.RoundToInt(avatar.height	* phoneAvatarFix);
		}
		
		avatar.enabled = false;
		avatar.material.mainTexture = defTexture;
		
		StartCoroutine(InitDefAvatar());
	}
	
	private IEnumerator InitDefAvatar()
	{
		//по-хорошему тут нет перерисовки, но без нее не будет видна текстура, как только она появится
		//т.е. если не перерисовать, то аватара не будет видно вообще
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		avatar.enabled = true;
	}
	
	public void Init()
	{
		// Invoke delays setup by 0.1 s. Calling Init again before that queues a second run.
		Invoke("InitInSec", 0.1f);
	}
	
	private void InitInSec()
	{
		
		if(friend != null && friend.friend != null)
		{
			// Name and invite text below are shown only when a friend record is attached.
			friendDataExists = true;
		}
		else
		{
			friendDataExists = false;
		}
		
		
		initialized = true;
		animationEnded = false;
		// Restarts the grow animation from the current time.
		startTime = Time.time;
		
		//отобразить номер
		//отобразить имя
		//отобразить очки
		//загрузить аватар
		
		if(number)
		{
			if(friend != null)
			{
				//если 0, то не показываем
				if(friend.number > 0)
				{
					// A number of 3 reads "#3". Negative numbers are hidden the same way as zero.
					number.text = "#" + friend.number + "";
				}
				else
				{
					number.text = string.Empty;
				}
			}
			else
			{
				number.text = string.Empty;
			}
			
			
		}
		
		if(score)
		{
			// The invite label and button appear only when inviting and friend data exists.
			// Otherwise the label is cleared here and refilled with points further down when not
			// inviting.
			if(inviteIt && friendDataExists)
			{
				score.text = "INVITE";
				
				button.SetType("invite");
				button.transform.localPosition = new Vector3(25, -20, 0) * GameController.Instance.dialogsMulty;
			}
			else
			{
				score.text = string.Empty;
			}
		}
		
		if(nameText && friendDataExists && !string.IsNullOrEmpty(friend.friend.firstName))
		{
			UDebug.Log(Common.StringMaxLength(friend.friend.firstName, 11)); 
			// The first name goes through Common.StringMaxLength with a limit of 11.
			nameText.text = Common.StringMaxLength(friend.friend.firstName, 11);
		}
		else if(nameText)
		{
			nameText.text = string.Empty;
		}

		if(friend != null)
		{
			if(friend.friend != null)
			{
				// alreadyPlaying needs a row that is not the player's own, a friend who has
				// installed the game, and no invite. The life button also requires
				// friend.friend.me to be false.
				bool alreadyPlaying = !friend.me && friend.friend.installed && !inviteIt;
				
				if(!string.IsNullOrEmpty(friend.friend.fid))
				{
					if(avatarCallback == null)
					{
						// Created once and kept, so that the same delegate can later be passed to
						// RemoveListener.
						avatarCallback = new EventHandlerFriend(OnPlayerInitialized);
					}

					friend.friend.GetFriendsTexture(avatarCallback);
					friend.friend.Refresh();
				}
				
				
				if(alreadyPlaying && !friend.friend.me)
				{
					button.SetType("life");
				}
				
				if(alreadyPlaying)
				{
					button.transform.localPosition = new Vector3(25, -20, 0) * GameController.Instance.dialogsMulty;
				}
			}
		}
		else
		{
			avatar.material = null;
		}
		
		if(score && !inviteIt && friend != null)
		{
			// Replaces the empty score text set above whenever a friend is present and not being
			// invited.
			score.text = Common.PointsToFormatString(friend.points, false);
		}
	}
	
	public void ResetLine()
	{
		Shader newShader = Shader.Find("Unlit/Transparent Colored");
		if(newShader == null)
		{
			Debug.LogError("[Player] [Reset] Shader not found");
			avatar.enabled = false;
		}
		
		Material newMaterial = new Material(newShader);
		
		newMaterial.name = "DefAvatar";
		
		avatar.material = newMaterial;
		avatar.material.mainTexture = defTexture;
		
		// The last friend's picture may still be on its way: its handler is detached so it
		// cannot land on this row once the row shows another friend.
		if(avatarCallback != null && friend != null && friend.friend != null)
		{
			friend.friend.RemoveListener(avatarCallback);
		}
		//говорим что обработчик не нужен
		avatarCallback = null;

		// Sets the button type to "none". Init sets "invite" or "life" again only when its
		// conditions hold.
		button.SetType("none");
	}
	
	public void DoAction(string type)
	{
		// Clicks are ignored while the dialog's playerClickable is off. Each accepted click turns
		// it off for three seconds.
		if(dialog.playerClickable)
		{
			if(type == "invite")
			{
				SelectFriendsDialog d = DialogsController.Instance.GetSelectFriendsDialog();
				d.forGift = "invite";
				DialogsController.Instance.Show(d.gameObject, true);
			}
			else if(type == "life")
			{
				// Sends one life to this friend's fid through FacebookController.
				FacebookController.Instance.SendGiftToUser(
					friend.friend.fid,  "lives", 1);
			}
			
			StartCoroutine(EnablePlayerClickable());
		}
	}
	
	private IEnumerator EnablePlayerClickable()
	{
		dialog.playerClickable = false;
		
		yield return new WaitForSeconds(3);
		
		dialog.playerClickable = true;
	}
	
	private void OnPlayerInitialized(Friend fr)
	{
		//перед тем как получить спрайт, убеждаемся, что все включено
		if(!this.gameObject.activeInHierarchy)
		{
			NGUITools.SetActive(this.gameObject, true);
		}
		
		//соответственно, если все еще выключено, значит удалили при закрытии
		//и текстуру запрашивать не нужно
		if(!this.gameObject.activeInHierarchy)
		{
			return;
		}
		
		if(avatar)
		{
			StartCoroutine(InitAvatar(fr));
		}
		
		// Detaches the handler once the picture has arrived. The field keeps its value until
		// ResetLine.
		if(avatarCallback != null)
		{

			friend.friend.RemoveListener(avatarCallback);
		}
	}
	
	private IEnumerator InitAvatar(Friend fr)
	{
		Shader newShader = Shader.Find("Unlit/Transparent Colored");
		if(newShader == null)
		{
			Debug.LogError("[Player] [InitAvatar] Shader not found");
			avatar.enabled = false;
		}
		
		//empty prev material
		Material newMaterial = new Material(newShader);
		
		// Each material is named after the friend's fid.
		newMaterial.name = "ForAvatar" + fr.fid;
		
		avatar.enabled = false;
		avatar.material = newMaterial;
		// Fetches the texture again from the friend at PictureSize, rather than taking it from the
		// callback.
		avatar.mainTexture = fr.GetFriendsTexture(PictureSize);
		
		
		avatar.enabled = true;
		
		yield break;
	}

	private void Update()
	{
		if(!initialized) 
		{
			return;
		}
		
		if(!animationEnded)
		{
			// Both eases are sin(90° × progress clamped to 0..1). At 0.4 s the picture ease is
			// sin(45°) ≈ 0.71 and the overall ease is sin(30°) = 0.5.
			float t = Mathf.Sin(Mathf.Clamp01((Time.time - startTime) / showTime) * 90f * Mathf.Deg2Rad);
			float p = Mathf.Sin(Mathf.Clamp01((Time.time - startTime) / pictureShowTime) * 90f * Mathf.Deg2Rad);
			
			if(startTime > 0)
			{
				if(avatar)
				{
					// The floor of 0.01 stops the first frame from setting a zero size.
					if(p < 0.01f) p = 0.01f;
					// For example, multy 2, dialogsResolution 2 and pixelSize 1 give a factor of
					// 1. At p = 1 the avatar is then 49×49, or 45×45 on phone.
					float sizeFactor = GameController.Instance.multy / GameController.Instance.dialogsResolution * GameController.Instance.pixelSize;
					avatar.width = Mathf.RoundToInt(avatarSize.x * sizeFactor * p); 
					avatar.height = Mathf.RoundToInt(avatarSize.y * sizeFactor * p);
					
					if(dialog.isForPhone)
					{
						avatar.width = Mathf.RoundToInt(avatar.width * phoneAvatarFix);
						avatar.height = Mathf.RoundToInt(avatar.height * phoneAvatarFix);
					}
				}
				
				// Resizing stops only after both eases have reached 1, which is after showTime.
				if(t == 1 && p == 1)
				{
					animationEnded = true;
				}
			}
		}
	}
	
	private void OnDestroy()
	{
	}
}
