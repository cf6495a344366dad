/*
 * Declares an arrow's direction, sprite and collider plus private map-related state; it defines no
 * methods.
 */
using UnityEngine;

public class MapArrowManager : MonoBehaviour
{
	public int direction;

	public UISprite sprite;

	public BoxCollider collider;

	private UIDragScrollView mapDrPanel;

	private float backgroundTextureSize;

	private int maxZone = 18;

	private int lastActiveZone = 0;

	private bool colliderAllowed;

	private bool mapAvaiable;
}
