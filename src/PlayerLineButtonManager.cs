/*
 * Sets up an action button on a player row by type: "invite", "life" and "topstars" each get a
 * sprite, and "invite" and "life" also get a dialogsMulty-scaled size and collider. Any other type
 * deactivates the object and disables the panel. For known types, the panel is enabled again after
 * one second. A click, when the player's dialog allows it, passes the type to player.DoAction and
 * hides the button unless the type is invite.
 */
using System.Collections;
using UnityEngine;

public class PlayerLineButtonManager : MonoBehaviour
{
	public Player player;

	public UISprite sprite;

	public UIPanel panel;

	private string type;

	private BoxCollider bc;

	public void SetType(string type)
	{
		NGUITools.SetActive(sprite.gameObject, true);
		this.type = type;
		sprite.enabled = true;
		bc = base.gameObject.GetComponent<BoxCollider>();
		bc.enabled = true;
		if (this.type == "invite")
		{
			sprite.spriteName = "friend_invite";
			sprite.enabled = true;
			sprite.width = Mathf.RoundToInt(35f * GameController.Instance.dialogsMulty);
			sprite.height = Mathf.RoundToInt(35f * GameController.Instance.dialogsMulty);
			bc.size = new Vector3(80f, 80f, 0f) * GameController.Instance.dialogsMulty;
			base.transform.localPosition = Vector3.zero;
			if (panel != null && base.gameObject != null)
			{
				StartCoroutine(PanelEnableDelay());
			}
		}
		else if (this.type == "life")
		{
			sprite.spriteName = "friend_life";
			sprite.enabled = true;
			sprite.width = Mathf.RoundToInt(35f * GameController.Instance.dialogsMulty);
			sprite.height = Mathf.RoundToInt(35f * GameController.Instance.dialogsMulty);
			// The collider is 1.5 times the sprite: at dialogsMulty 2 the sprite is 70 px, giving
			// a 105×105 box.
			bc.size = new Vector3(sprite.width, sprite.height, 0f) * 1.5f;
			if (panel != null && base.gameObject != null)
			{
				StartCoroutine(PanelEnableDelay());
			}
		}
		else if (this.type == "topstars")
		{
			sprite.spriteName = "top_friends_stars";
			sprite.enabled = true;
			if (panel != null && base.gameObject != null)
			{
				StartCoroutine(PanelEnableDelay());
			}
		}
		else
		{
			NGUITools.SetActive(base.gameObject, false);
			if (panel != null)
			{
				panel.enabled = false;
			}
		}
		// The collider centre's z is set to -1 for every type, including unknown ones.
		Vector3 center = bc.center;
		center.z = -1f;
		bc.center = center;
		// A sprite narrower than 5 px gets a fixed 40×40 collider scaled by dialogsMulty and is
		// moved to its parent's origin.
		if (sprite.width < 5)
		{
			bc.size = new Vector3(40f, 40f, 0f) * GameController.Instance.dialogsMulty;
			base.transform.localPosition = Vector3.zero;
		}
	}

	private IEnumerator PanelEnableDelay()
	{
		yield return new WaitForSeconds(1f);
		if (panel != null)
		{
			panel.enabled = true;
		}
	}

	private void OnClick()
	{
		if (player.dialog.playerClickable)
		{
			if (type != "invite" && panel != null)
			{
				NGUITools.SetActive(sprite.gameObject, false);
			}
			player.DoAction(type);
			if (type != "invite")
			{
				NGUITools.SetActive(base.gameObject, false);
			}
		}
	}
}
