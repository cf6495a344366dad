/*
 * Sets up one board cell's look when it starts. It finds the cell's data by fieldId in the jewel
 * controller's level map and swaps in the blocked sprite for blocked cells. For each of the four
 * sides it either destroys the border or moves it just outside the cell: the offset is half the
 * cell size plus 5 percent, so a size of 80 gives 40 + 4 = 44 units from the centre.
 */
using UnityEngine;

public class FieldManager : MonoBehaviour
{
	public UISprite background;
	public UISprite border_top;
	public UISprite border_bottom;
	public UISprite border_left;
	public UISprite border_right;


	public int fieldId;

	private Transform _tr;
	public Transform tr
	{get{if(_tr == null) _tr = transform;return _tr;}}
	
	private void Start ()
	{	
		// Start reads fieldId only once, so it must be set to a valid index into fields before the
		// first frame.
		Field curField = JewelsController.Instance.levelMap.fields [fieldId];

		if(curField.blocked) background.spriteName = "blocked_field";
		background.MakePixelPerfect();

		if(curField.openTop)
		{
			Destroy(border_top.gameObject);
		}
		else
		{
			Vector3 tmpCoord = border_top.transform.localPosition;
			tmpCoord.y = GameController.Instance.fieldSize/2f + GameController.Instance.fieldSize * 0.05f ;
			border_top.transform.localPosition = tmpCoord ;
			border_top.MakePixelPerfect();
		}

		if(curField.openBottom)
		{
			Destroy(border_bottom.gameObject);
		}
		else
		{
			Vector3 tmpCoord = border_bottom.transform.localPosition;
			tmpCoord.y = -GameController.Instance.fieldSize/2f - GameController.Instance.fieldSize * 0.05f ;
			border_bottom.transform.localPosition = tmpCoord ;
			border_bottom.MakePixelPerfect();
		}

		if(curField.openLeft)
		{
			Destroy(border_left.gameObject);
		}
		else
		{
			Vector3 tmpCoord = border_left.transform.localPosition;
			tmpCoord.x = -GameController.Instance.fieldSize/2f - GameController.Instance.fieldSize * 0.05f ;
			border_left.transform.localPosition = tmpCoord ;
			border_left.MakePixelPerfect();
		}

		if(curField.openRight)
		{
			Destroy(border_right.gameObject);
		}
		else
		{
			Vector3 tmpCoord = border_right.transform.localPosition;
			tmpCoord.x = GameController.Instance.fieldSize/2f + GameController.Instance.fieldSize * 0.05f ;
			border_right.transform.localPosition = tmpCoord ;
			border_right.MakePixelPerfect();
		}
	}
}
