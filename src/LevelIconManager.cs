/*
 * Drives one level button on the map: it scales itself to the screen, shows the level number, a
 * normal or highlighted placeholder, earned stars and at most one avatar, and opens the pre-level
 * dialog when clicked. Awake scales the collider; StartNow then either hides the icon, when its
 * location is missing, or calls Init, which scales child positions once, picks the sprites from
 * the player's maxLevel and hands on to InitData for stars and avatar. InitData can run again
 * through Init, replacing the previous avatar.
 */
using UnityEngine;

public class LevelIconManager : MonoBehaviour {

    public int locationID;
    public int levelID;
    public UILabel num;
    public UISprite starsSprite;
    public UISprite iconSprite;
    public UISprite iconSpriteMaxBack;
    public UISprite iconSpriteMaxBackAnim;
    
    public GameObject leveliconFriendPrefab;
    public string avatarPosition;
    private bool inited = false;
    private GameObject avatar;

    BoxCollider bc;

    private void Awake()
    {
        bc = gameObject.GetComponent<BoxCollider>();
        // Scaled once per object here, so later calls to StartNow never grow the collider again.
        bc.size *= GameController.Instance.dialogsMulty;
    }

    public void StartNow()
    {        
        // Without its location the icon is switched off and its collider disabled so it takes no
        // clicks.
        if (GameController.Instance.GetLocation(locationID) != null)
        {
            bc.enabled = true;
            Init();
            return;

        }        
        bc.enabled = false;
        NGUITools.SetActive(gameObject, false);
    }
    
    private void Init()
    {
        // Child positions and the number's height are scaled only once, because scaling again on
        // a later call would grow them each time.
        if (inited == false)
        {
            inited = true;
            InitPositionsToScreen();
            num.height = Mathf.RoundToInt(num.height * GameController.Instance.dialogsMulty);
        }

        // Reached levels up to maxLevel get the normal placeholder; others are hidden, though
        // InitData below still runs for them.
        if (GameController.Instance.GetLevel(levelID) != null && levelID <= UserController.Instance.maxLevel)
        {
            iconSprite.enabled = true;
            iconSprite.spriteName = "level_placeholder_normal";
            iconSprite.MakePixelPerfect();
            iconSpriteMaxBack.enabled = false;
            iconSpriteMaxBackAnim.enabled = false;
        }
        else
        {
            bc.enabled = false;
            NGUITools.SetActive(gameObject, false);
        }

        // The level at maxLevel also meets the first test, so its normal sprite is overwritten
        // here by the active one with its back sprites; with maxLevel 12 only icon 12 is
        // highlighted.
        if (GameController.Instance.GetLevel(levelID) != null && levelID == UserController.Instance.maxLevel)
        {
            iconSprite.enabled = true;
            iconSprite.spriteName = "level_placeholder_active";
            iconSprite.MakePixelPerfect();
            iconSpriteMaxBack.enabled = true;
            iconSpriteMaxBack.MakePixelPerfect();
            NGUITools.SetActive(iconSpriteMaxBackAnim.gameObject, true);
            iconSpriteMaxBackAnim.enabled = true;
        }

        InitData();
    }

    private void InitData()
    {
        num.text = levelID.ToString();

        if (GameController.Instance.GetLevel(levelID) != null && GameController.Instance.GetLevel(levelID).isOpen == true && GameController.Instance.GetLevel(levelID).userStars > 0)
        {
            starsSprite.enabled = true;
            // The sprite name comes from the star count, so 3 stars gives stars_3; only open
            // levels with at least one star show it.
            starsSprite.spriteName = "stars_" + GameController.Instance.GetLevel(levelID).userStars.ToString();
            starsSprite.MakePixelPerfect();
            
        }
        else
        {
            starsSprite.enabled = false;
        }

        Friend leveliconFriend = null;
        // A missing level stops here, before any avatar work.
        if (GameController.Instance.GetLevel(levelID) == null)
        {
            Debug.LogError("[LevelIconManager] [init Data] ERROR! GameController.Instance.GetLevel(this.levelID) is NULL");
            return;
        }
        if (GameController.Instance.GetLevel(levelID).friendsOnLevel != null)
        {                        
            foreach(Friend fnd in GameController.Instance.GetLevel(levelID).friendsOnLevel)
            {                
                // Takes the first listed friend whose maxLevel is one past this icon, so icon 7
                // shows a friend at maxLevel 8.
                if (GameController.Instance.friends.ContainsKey(fnd.fid) && GameController.Instance.friends[fnd.fid].maxLevel == this.levelID + 1)
                {                   
                    leveliconFriend = GameController.Instance.friends[fnd.fid];
                    break;
                }
            }
        }

        // An icon set up again drops the avatar of its last setup first; the avatar moves itself
        // onto the map, so it is kept here rather than found among the children.
        if (avatar != null)
        {
            Destroy(avatar);
        }
        GameObject instance = null;
        // In level-finished mode the player's own marker sits at finishedLevel instead of
        // maxLevel.
        int playerLevel = UserController.Instance.maxLevel;
        if (GameController.Instance.mapBackground.leveFinishedMode == true)
        {
            playerLevel = UserController.Instance.finishedLevel;
        }
        // For a Facebook user at their own level, their own entry in friends takes precedence over
        // any friend found above; without that entry the avatar is created and no friend data is
        // assigned.
        if (UserController.Instance.isFB && playerLevel == levelID)
        {            
            instance = Instantiate(leveliconFriendPrefab) as GameObject;            
            instance.transform.parent = this.transform;
            instance.transform.localScale = Vector3.one;
            LeveliconFriendManager manager = instance.GetComponent<LeveliconFriendManager>();            
            if (GameController.Instance.friends != null && GameController.Instance.friends.ContainsKey(UserController.Instance.fbID))
            {                
                leveliconFriend = GameController.Instance.friends[UserController.Instance.fbID];
                manager.friendData = leveliconFriend;
            }
        }
        else if (leveliconFriend != null)
        {
            instance = Instantiate(leveliconFriendPrefab) as GameObject;
            instance.transform.parent = this.transform;
            instance.transform.localScale = Vector3.one;
            LeveliconFriendManager manager = instance.GetComponent<LeveliconFriendManager>();
            manager.friendData = leveliconFriend;
        }        
                                  
        if (instance != null)
        {
            avatar = instance;
            float avatarShiftK = GameController.Instance.dialogsMulty;
            // A multiplier of exactly 1 is reduced to 0.9, so the default offset below the icon is
            // -58.5 at 1 but -130 at 2.
            if (avatarShiftK == 1)
            {
                avatarShiftK = 0.9f;
            }
            instance.transform.localPosition = new Vector3(0, -65 * avatarShiftK, -1);            
            // "l" and "r" move the avatar 95 scaled units to the side instead of below.
            if (this.avatarPosition == "l")
            {
                instance.transform.localPosition = new Vector3(-95 * avatarShiftK, 0, -1);
            }
            if (this.avatarPosition == "r")
            {
                instance.transform.localPosition = new Vector3(95 * avatarShiftK, 0, -1);
            }
        }
    }

    void InitPositionsToScreen()
    {        
        Vector3 emptyShift = new Vector3(0, 0, 0);
        Transform[] transforms = this.gameObject.GetComponentsInChildren<Transform>();
        foreach (Transform tfm in transforms)
        {
            if (tfm.gameObject.name != "Levelicon(Clone)")
            {
                // Only transforms away from the local origin are moved; x and y are scaled and
                // rounded while z is kept, so (40, -20) at 1.5 becomes (60, -30).
                if (tfm.transform.localPosition.magnitude != emptyShift.magnitude)
                {
                    Vector3 currPos = tfm.transform.localPosition;
                    currPos.x =  Mathf.Round(currPos.x*GameController.Instance.dialogsMulty);
                    currPos.y = Mathf.Round(currPos.y * GameController.Instance.dialogsMulty);
                    tfm.transform.localPosition = currPos;
                    NGUITools.MakePixelPerfect(tfm.transform);
                }
            }
        }        
    }

    void OnClick()
    {
        SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_select);
        LevelDialog dialog = DialogsController.Instance.GetLevelDialog();
        // The dialog is filled in before Show, including a reference back to this icon.
        dialog.levelID = levelID;
        dialog.mode = "prelevel";
        dialog.levelIcon = this;
        DialogsController.Instance.Show(dialog.gameObject, false, true);
        return;
    }

}
