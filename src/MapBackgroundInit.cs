/*
 * Lays out a horizontal strip of background slices and pooled level icons for a scrollable map,
 * then loads and frees slice textures as the map is dragged. Start registers the instance with
 * GameController and starts Init, which waits until the screen height is known and then runs
 * InitPositionsToScreen. That coroutine sizes each slice to the screen, starts InitLevelIcons and
 * creates one UITexture per slice key. Update does nothing until inited is set after that layout;
 * from then on it enables only slices near the view, fills their textures through GetMapBackground
 * and periodically destroys the textures of distant ones. When a visible slice has no file yet, it
 * pins dragging to a three-slice band and shows the map loading dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MapBackgroundInit : MonoBehaviour
{
    public UIPanel panel;

    public GameObject mapBackgroundHolder;

    public UIDragObject mapBackgroundUIDrag;

    public Transform levelsHolder;

    public LevelIconManager levelIconPrefab;

    public GameObject[] levelsAreas;

    public BoxCollider mapCollider;

    public UISprite moreLevels;

    private int[] backgroundZones;

    private bool allowSlide;

    private float slideLastX;

    [HideInInspector]
    public Dictionary<int, LevelIconManager> iconsManagers;

    [HideInInspector]
    public bool mapSceneLoaded;

    [HideInInspector]
    public Transform tr;

    [HideInInspector]
    public bool inited;

    /// <summary>
    /// Number of slices across the map; slice keys run from 1 up to this value, and mapWidth is
    /// derived from it.
    /// </summary>
    private int _background_parts_quantity = 50;

    /// <summary>
    /// Slices with a key up to this value load from Resources; higher keys are read from JPG files
    /// under the persistent data path.
    /// </summary>
    private int _background_parts_inresourses = 1;

    private float _last_pic_multy = 1f;

    private string device;

    [HideInInspector]
    public float topPanelHeight;

    /// <summary>
    /// InitPositionsToScreen sets this to true, so every slice from 1 to 50 is created and each key
    /// equals its position; when false, AddMapBackground numbers slices in the order they are
    /// added.
    /// </summary>
    private bool fullMode;

    /// <summary>
    /// Factor from level coordinates in the positions JSON to map units, computed as map_tex_height
    /// / pixelSize / 1050 and halved on the same device names as corrector.
    /// </summary>
    private float mapMulty;

    private int currentZone;

    /// <summary>
    /// 0.5 for the iPhone@2x, iPad@2x and android1200 device names, otherwise 1; it scales slice
    /// width and height.
    /// </summary>
    private float corrector;

    /// <summary>
    /// Width of one slice in map units after scaling and truncation to a whole number; it is also
    /// the step between slice positions and between level blocks.
    /// </summary>
    [HideInInspector]
    public float map_tex_width;

    [HideInInspector]
    public float map_tex_height;

    /// <summary>
    /// Full strip width, equal to the right edge of slice 50, which AddMapBackground places at 49 *
    /// w - 50; with w = 1000 the strip is 49950 wide.
    /// </summary>
    [HideInInspector]
    public float mapWidth;

    [HideInInspector]
    public float mapWidthReal;

    private float mapNotLoadedWidth;

    /// <summary>
    /// Slice key of the active zone, at least 1; GetMapBackground only loads slices in a window
    /// around it unless limits are ignored.
    /// </summary>
    private int start_slices_loaded_index;

    /// <summary>
    /// Widens that window on both sides; Start adds one when a finished level is being shown.
    /// </summary>
    private int max_slices_loaded_delta;

    private int textureSize;

    private bool onDragAllowed;

    /// <summary>
    /// Maps a slice key to its UITexture widget; a slice can exist with no texture until it is
    /// loaded.
    /// </summary>
    private Dictionary<int, UITexture> _map_backgrounds;

    private List<Transform> _map_backgrounds_tr;

    private Shader mapShader;

    /// <summary>
    /// Map position that Update last handled; while it matches the current position, Update returns
    /// at once.
    /// </summary>
    private Vector3 _oldMapPosition;

    /// <summary>
    /// Set one second after InitLevelIcons places the icons; until then Update turns level areas on
    /// but never turns them off.
    /// </summary>
    private bool _levelsInited;

    private int mapPartsAdded;

    /// <summary>
    /// Drag limits on the map's x, where 0 means no limit. They are set when a visible slice has no
    /// texture and cleared once the map_backgrounds_ready preference is positive.
    /// </summary>
    private float map_x_left_limit;

    private float map_x_right_limit;

    [HideInInspector]
    public bool leveFinishedMode;

    /// <summary>
    /// Together with texturesTestDelta, this lets the texture freeing pass in Update run at most
    /// once per second of real time.
    /// </summary>
    private float texturesLastTest;

    private float texturesTestDelta = 1f;

    /// <summary>
    /// Releases the references to the slice widgets and their transforms without destroying the
    /// widgets.
    /// </summary>
    public void Clean()
    {
        _map_backgrounds = null;
        _map_backgrounds_tr = null;
    }

    private void Start()
    {
        // A positive levelFinished is copied to UserController and widens the slice loading window
        // by one.
        if (GameController.Instance.levelFinished > 0)
        {
            UserController.Instance.finishedLevel = GameController.Instance.levelFinished;
            leveFinishedMode = true;
            max_slices_loaded_delta++;
        }
        mapBackgroundUIDrag.panelRegion = panel;
        iconsManagers = new Dictionary<int, LevelIconManager>();
        tr = base.transform;
        GameController.Instance.InitZoneNum();
        // Integer division runs before rounding, so two zones share one value: activeZone 5 and
        // activeZone 6 both give 3.
        currentZone = Mathf.RoundToInt((GameController.Instance.activeZone + 1) / 2);
        levelIconPrefab.CreatePool(30);
        // Init waits at least a frame before any layout, so mapBackground and mapShader below are
        // set before any slice is made.
        StartCoroutine(Init());
        GameController.Instance.mapBackground = this;
        // AddMapBackground builds a new material from this shader for each slice.
        mapShader = Shader.Find("Unlit/Texture");
    }

    private void Update()
    {
        // Nothing runs until the layout has finished, or while the map has not moved since the
        // last handled frame.
        if (!inited || _oldMapPosition == tr.localPosition)
        {
            return;
        }
        GameController.Instance.UserActive();
        Vector3 localPosition = tr.localPosition;
        // Dragging right to or past the left limit stops the drag and puts the map 50 units,
        // scaled by dialogsMulty, back inside the limit.
        if (map_x_left_limit != 0f && localPosition.x >= map_x_left_limit)
        {
            mapBackgroundUIDrag.CancelMovement();
            localPosition.x = map_x_left_limit;
            localPosition.x -= 50f * GameController.Instance.dialogsMulty;
            tr.localPosition = localPosition;
            _oldMapPosition = localPosition;
            // Once the map_backgrounds_ready preference is positive, both limits are cleared and
            // the normal pass continues. Otherwise the loading dialog is shown if no dialog is
            // open, and the frame ends here.
            if (PlayerPrefs.HasKey("map_backgrounds_ready") && PlayerPrefs.GetInt("map_backgrounds_ready") > 0)
            {
                map_x_left_limit = 0f;
                map_x_right_limit = 0f;
            }
            else
            {
                if (DialogsController.Instance.openedDialogs.Count == 0)
                {
                    MapLoadingDialog dialog = DialogsController.Instance.GetDialog("MapLoadingDialog") as MapLoadingDialog;
                    DialogsController.Instance.Show(dialog.gameObject, false, true);
                }
                return;
            }
        }
        // Same handling as the left limit, for dragging left past the right limit.
        if (map_x_right_limit != 0f && localPosition.x <= map_x_right_limit)
        {
            mapBackgroundUIDrag.CancelMovement();
            localPosition.x = map_x_right_limit;
            localPosition.x += 50f * GameController.Instance.dialogsMulty;
            tr.localPosition = localPosition;
            _oldMapPosition = localPosition;
            if (PlayerPrefs.HasKey("map_backgrounds_ready") && PlayerPrefs.GetInt("map_backgrounds_ready") > 0)
            {
                map_x_left_limit = 0f;
                map_x_right_limit = 0f;
            }
            else
            {
                if (DialogsController.Instance.openedDialogs.Count == 0)
                {
                    MapLoadingDialog dialog = DialogsController.Instance.GetDialog("MapLoadingDialog") as MapLoadingDialog;
                    DialogsController.Instance.Show(dialog.gameObject, false, true);
                }
                return;
            }
        }
        // Positive when the map moved left since the last frame, toward higher slice keys;
        // negative when it moved toward lower keys.
        float deltaX = _oldMapPosition.x - localPosition.x;
        int loadedCount = 0;
        int visibleKey = -1;
        foreach (KeyValuePair<int, UITexture> entry in _map_backgrounds)
        {
            // A slice counts as visible when its x lies within 1.5 slice widths of the negated map
            // x. With width 1000 and map x -5000 that range is 3500 to 6500, which holds the
            // slices at about 4000, 5000 and 6000.
            float backgroundX = entry.Value.transform.localPosition.x * tr.localScale.x;
            float rightBound = 1.5f * map_tex_width - tr.localPosition.x;
            float leftBound = -1.5f * map_tex_width - tr.localPosition.x;
            if (backgroundX < rightBound && backgroundX > leftBound)
            {
                if (!entry.Value.enabled)
                {
                    // A slice coming back into view gets its texture here; if GetMapBackground
                    // still returns null, its file is not on disk.
                    if (entry.Value.mainTexture == null)
                    {
                        entry.Value.mainTexture = GetMapBackground(entry.Key);
                    }
                    if (entry.Value.mainTexture == null)
                    {
                        MapLoadingDialog dialog = DialogsController.Instance.GetDialog("MapLoadingDialog") as MapLoadingDialog;
                        DialogsController.Instance.Show(dialog.gameObject, false, true);
                        mapBackgroundUIDrag.CancelMovement();
                        // When deltaX is below zero (moving toward lower keys), the map may go no
                        // further right than now and at most three slice widths left; moving
                        // toward higher keys sets the opposite limits.
                        if (deltaX < 0f)
                        {
                            map_x_left_limit = tr.localPosition.x;
                            map_x_right_limit = tr.localPosition.x - map_tex_width * 3f;
                        }
                        else
                        {
                            map_x_right_limit = tr.localPosition.x;
                            map_x_left_limit = tr.localPosition.x + map_tex_width * 3f;
                        }
                    }
                    entry.Value.enabled = true;
                }
                // Visible slices retry loading on every frame that moves the map, so a file that
                // arrives later shows up without any other call.
                if (entry.Value.mainTexture == null)
                {
                    entry.Value.mainTexture = GetMapBackground(entry.Key);
                }
                // Slice key k shows level area k - 1, which holds levels 20(k-1)+1 to 20k, so
                // levelsAreas needs at least as many entries as there are slices.
                if (!levelsAreas[entry.Key - 1].activeInHierarchy)
                {
                    levelsAreas[entry.Key - 1].SetActive(true);
                }
                // Ends as the key of the last visible slice in enumeration order; the freeing pass
                // keeps slices within two keys of it.
                visibleKey = entry.Key;
            }
            else
            {
                if (entry.Value.enabled)
                {
                    entry.Value.enabled = false;
                }
                if (_levelsInited && levelsAreas[entry.Key - 1].activeInHierarchy)
                {
                    levelsAreas[entry.Key - 1].SetActive(false);
                }
            }
            if (entry.Value.mainTexture != null)
            {
                loadedCount++;
            }
        }
        _oldMapPosition = localPosition;
        if (Time.realtimeSinceStartup - texturesLastTest > texturesTestDelta)
        {
            texturesLastTest = Time.realtimeSinceStartup;
            // Freeing starts only when more than 9 slices hold a texture.
            if (loadedCount > 9)
            {
                List<Texture> list = new List<Texture>();
                int checkedCount = 0;
                foreach (KeyValuePair<int, UITexture> entry in _map_backgrounds)
                {
                    // Keys 1 and 2 are never freed, so DestroyImmediate below never gets the
                    // Resources texture of slice 1.
                    if (entry.Key < 3)
                    {
                        continue;
                    }
                    if (!(entry.Value.mainTexture != null))
                    {
                        continue;
                    }
                    // Counts every loaded slice from key 3 on, including the ones that are then
                    // kept for being near visibleKey.
                    checkedCount++;
                    if (entry.Key > visibleKey - 3 && entry.Key < visibleKey + 3)
                    {
                        continue;
                    }
                    // Moving toward higher keys frees the earliest counted slices while more than
                    // 9 would remain. With loadedCount 14, the slices counted first to fourth
                    // qualify (14 - 4 = 10 > 9), except those near visibleKey. Moving toward lower
                    // keys, or not at all, frees every slice counted after the eighth.
                    if (deltaX > 0f)
                    {
                        if (loadedCount - checkedCount > 9)
                        {
                            list.Add(_map_backgrounds[entry.Key].mainTexture);
                            _map_backgrounds[entry.Key].mainTexture = null;
                        }
                        continue;
                    }
                    if (checkedCount > 8)
                    {
                        list.Add(_map_backgrounds[entry.Key].mainTexture);
                        _map_backgrounds[entry.Key].mainTexture = null;
                    }
                }
                if (list.Count > 0)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        // DestroyImmediate frees each texture at once, and passing true lets it
                        // destroy asset objects too. The widgets remain without a texture and
                        // reload when they are visible again.
                        UnityEngine.Object.DestroyImmediate(list[i], true);
                    }
                    list = new List<Texture>();
                }
            }
        }
    }

    private IEnumerator Init()
    {
        // Waits frame by frame until GameController reports a non-zero screen height, since the
        // layout scales slices to it.
        do
        {
            yield return new WaitForEndOfFrame();
        }
        while (GameController.Instance.screenHeight == 0);
        // On the first run, this creates the slice collections and starts the layout.
        // mapSceneLoaded is set one frame later without waiting for that layout to finish.
        if (!inited)
        {
            _map_backgrounds = new Dictionary<int, UITexture>();
            _map_backgrounds_tr = new List<Transform>();
            StartCoroutine(InitPositionsToScreen());
        }
        yield return new WaitForEndOfFrame();
        mapSceneLoaded = true;
    }

    private IEnumerator InitPositionsToScreen()
    {
        device = retinaProAtlasController.realDeviceName;
        corrector = 1f;
        if (device == "iPhone@2x" || device == "iPad@2x")
        {
            corrector = 0.5f;
        }
        if (device == "android1200")
        {
            corrector = 0.5f;
        }
        fullMode = true;
        // Resources slices load first because slice 1 supplies the pixel size that every slice is
        // scaled from; slice 1 must load, or assetPics[0] below is null.
        Texture2D[] assetPics = new Texture2D[_background_parts_inresourses];
        for (int j = 1; j <= _background_parts_inresourses; j++)
        {
            assetPics[j - 1] = GetMapBackground(j);
        }
        map_tex_width = assetPics[0].width * GameController.Instance.pixelSize;
        map_tex_height = assetPics[0].height * GameController.Instance.pixelSize;
        // activeZone 7 gives (8 / 2) - 1 = 3; any value below 1 becomes 1.
        start_slices_loaded_index = Mathf.RoundToInt((GameController.Instance.activeZone + 1) / 2) - 1;
        if (start_slices_loaded_index < 1)
        {
            start_slices_loaded_index = 1;
        }
        // Without fullMode, five slices from the start index would be made; full mode always runs
        // to the last slice.
        int endIndex = start_slices_loaded_index + 4;
        if (fullMode)
        {
            endIndex = _background_parts_quantity;
        }
        if (endIndex > _background_parts_quantity)
        {
            endIndex = _background_parts_quantity;
        }
        topPanelHeight = 70f * GameController.Instance.dialogsMulty;
        levelsHolder.localPosition = new Vector3(0f, topPanelHeight * 0.5f, 0f);
        float secondCorrector = 1f;
        // secondCorrector fits slice height to the screen minus the top panel. With a 768-high
        // screen, a 70-high panel and a 1024-high slice it is 698 / 1024, about 0.68, and it is
        // applied to the width too.
        float fixedScreenHeight = Screen.height - topPanelHeight;
        if (map_tex_height != fixedScreenHeight)
        {
            secondCorrector = fixedScreenHeight / map_tex_height;
        }
        // Both sizes are truncated to whole units.
        map_tex_width = (int)(map_tex_width * corrector * secondCorrector);
        map_tex_height = (int)(map_tex_height * corrector * secondCorrector);
        mapWidth = _background_parts_quantity * map_tex_width - _background_parts_quantity;
        mapWidthReal = mapWidth;
        // The collider covers the whole strip; its center sits at half the width because slices
        // start at x 0 with a left pivot.
        mapCollider.size = new Vector3(mapWidth, map_tex_height, 0f);
        mapCollider.center = new Vector3(mapWidth * 0.5f, 0f, 0f);
        mapMulty = map_tex_height / GameController.Instance.pixelSize / 1050f;
        if (device == "iPhone@2x" || device == "iPad@2x")
        {
            mapMulty *= 0.5f;
        }
        if (device == "android1200")
        {
            mapMulty *= 0.5f;
        }
        Vector3 localPosition = base.transform.localPosition;
        localPosition.y = Mathf.Round(topPanelHeight * -0.5f);
        base.transform.localPosition = localPosition;
        // InitLevelIcons runs up to its first wait right here, so every icon in the active range
        // is placed before any slice widget exists.
        StartCoroutine(InitLevelIcons());
        // Slices outside GetMapBackground's window around start_slices_loaded_index get a widget
        // with no texture; Update loads them when they come into view.
        for (int j = start_slices_loaded_index; j <= endIndex; j++)
        {
            if (j <= _background_parts_inresourses)
            {
                AddMapBackground(assetPics[j - 1], j);
                continue;
            }
            Texture2D asset = GetMapBackground(j, start_slices_loaded_index);
            AddMapBackground(asset, j);
        }
        yield return new WaitForEndOfFrame();
        // Update starts working from here, one frame after the first slices exist.
        inited = true;
        DialogsController.Instance.HideLoadingSmooth();
        if (fullMode)
        {
            yield return new WaitForEndOfFrame();
            // Slices left of the start index are added a frame later, so the view around the
            // active zone appears first.
            if (start_slices_loaded_index > 1)
            {
                for (int j = 1; j < start_slices_loaded_index; j++)
                {
                    if (j <= _background_parts_inresourses)
                    {
                        AddMapBackground(assetPics[j - 1], j);
                        continue;
                    }
                    Texture2D asset = GetMapBackground(j, start_slices_loaded_index);
                    AddMapBackground(asset, j);
                }
            }
        }
        // Backgrounds are requested from the server unless a download is already under way.
        if (!ServerController.Instance.mapBackgroundDownloadInProcess)
        {
            ServerController.Instance.GetBackgroundIfNeeded(0, 0);
        }
        yield return new WaitForEndOfFrame();
        // The start dialogs come last, after the layout and that request.
        StartCoroutine(DialogsController.Instance.ShowMapStartDialogs());
    }

    private void AddMapBackground(Texture2D asset, int num)
    {
        // Outside full mode, the given number is ignored and slices are keyed 1, 2, 3 in the order
        // they are added.
        if (!fullMode)
        {
            mapPartsAdded++;
            num = mapPartsAdded;
        }
        float width = map_tex_width;
        float height = map_tex_height;
        // With a zero height nothing is created, so the key stays missing from _map_backgrounds.
        if (!(height == 0f))
        {
            float gap = 1f;
            Vector3 position = new Vector3(0f, 0f, 0f);
            position.x = (num - 1) * map_tex_width;
            // Each slice after the first moves left by its own number. With width 1000, slice 3
            // goes to 2000 - 3 = 1997 and overlaps slice 2, which spans 998 to 1998, by one unit.
            if (num > 1)
            {
                position.x -= (float)num * gap;
            }
            // Integer division by 10 drops the fraction: 1996.74 becomes 19967 and then 1996.
            int scaledX = Mathf.RoundToInt(position.x * 10f);
            int wholeX = Mathf.RoundToInt((float)(scaledX / 10));
            position.x = wholeX;
            UITexture backgroundTexture = NGUITools.AddWidget<UITexture>(mapBackgroundHolder);
            // Each slice gets its own material instance built from mapShader.
            backgroundTexture.material = new Material(mapShader);
            backgroundTexture.material.mainTexture = asset;
            // Depth is the key, reduced by 20 for keys above 20, so keys 21 to 40 reuse depths 1
            // to 20 and keys 41 to 50 take 21 to 30.
            backgroundTexture.depth = num;
            if (num > 20)
            {
                backgroundTexture.depth = num - 20;
            }
            backgroundTexture.pivot = UIWidget.Pivot.Left;
            backgroundTexture.transform.localScale = new Vector3(1f, 1f, 0f);
            backgroundTexture.transform.localPosition = position;
            backgroundTexture.width = Mathf.RoundToInt(width);
            backgroundTexture.height = Mathf.RoundToInt(height);
            backgroundTexture.name = "Background" + num;
            // Add throws on a key already present, which is why UpdateMap clears the collection
            // before laying out again.
            _map_backgrounds.Add(num, backgroundTexture);
            _map_backgrounds_tr.Add(backgroundTexture.transform);
        }
    }

    public IEnumerator InitLevelIcons()
    {
        // startZone is two below the active zone, moved down to an odd number and kept at least 1.
        // activeZone 6 gives 4, then 3, so icons start at level 21 and the active block ends at
        // level 40.
        int startZone = GameController.Instance.activeZone - 2;
        if (startZone % 2 == 0)
        {
            startZone--;
        }
        if (startZone < 1)
        {
            startZone = 1;
        }
        int zoneFirstLevel = (startZone - 1) * 10 + 1;
        int endActiveZoneLevel = (startZone + 1) * 10;
        // maxLevel rounded up to a multiple of ten: 57 gives 60.
        int endZoneLevel = Mathf.RoundToInt(Mathf.Ceil((float)UserController.Instance.maxLevel / 10f) * 10f);
        iconsManagers = new Dictionary<int, LevelIconManager>();
        Vector3 positionStart = Vector3.zero;
        Vector3 positionAdd = new Vector3(map_tex_width, 0f, 0f);
        int positionMulty = 0;
        if (fullMode)
        {
            // The first placed level sits this many slice widths along: startZone 3 gives (4 / 2)
            // - 1 = 1 width.
            positionStart = positionAdd * (float)(Mathf.RoundToInt((startZone + 1) / 2) - 1);
        }
        for (int i = zoneFirstLevel; i <= endZoneLevel; i++)
        {
            // Past the active block, each new run of twenty levels moves one more slice width.
            // With the block ending at 40, levels 41 to 60 get one extra width and levels 61 to 80
            // get two.
            if (i > endActiveZoneLevel && i % 20 == 1)
            {
                positionMulty++;
            }
            AddLevel(i, positionStart, positionAdd, positionMulty, endActiveZoneLevel);
        }
        int currentLevel = UserController.Instance.maxLevel;
        if (UserController.Instance.currentLevel > 0)
        {
            currentLevel = UserController.Instance.currentLevel;
        }
        // A backMapPosition other than 1 is a stored map x to return to. Otherwise the map centers
        // on the current level when its number falls in this range; with neither case, dragging is
        // allowed at once.
        if (GameController.Instance.backMapPosition != 1f)
        {
            StartCoroutine(RepositionBackgroundToPosition(GameController.Instance.backMapPosition));
        }
        else if (currentLevel >= zoneFirstLevel && currentLevel <= endZoneLevel)
        {
            StartCoroutine(RepositionBackgroundTocurrentLevelIcon(currentLevel));
        }
        else
        {
            onDragAllowed = true;
        }
        if (fullMode)
        {
            // In full mode, the levels before this range are added later in the background.
            StartCoroutine(InitLeftLevelsInBackground(zoneFirstLevel, positionAdd));
        }
        yield return new WaitForSeconds(1f);
        _levelsInited = true;
    }

    private IEnumerator InitLeftLevelsInBackground(int startZoneLevel, Vector3 positionAdd)
    {
        // Starts half a second after the active range has been placed.
        yield return new WaitForSeconds(0.5f);
        int positionMulty = 0;
        Vector3 positionStart = Vector3.zero;
        if (startZoneLevel > 1)
        {
            for (int i = 1; i < startZoneLevel; i++)
            {
                // Levels 1 to 20 get no extra offset; each later block of twenty, from level 21,
                // adds one slice width, and a frame passes between blocks to spread the work.
                if (i > 10 && i % 20 == 1)
                {
                    positionMulty++;
                    yield return new WaitForEndOfFrame();
                }
                AddLevel(i, positionStart, positionAdd, positionMulty, 10);
            }
        }
        yield return new WaitForSeconds(0.1f);
        // Level areas left of the start slice are then switched off, one per frame.
        for (int j = 0; j < start_slices_loaded_index - 1; j++)
        {
            NGUITools.SetActive(levelsAreas[j], false);
            yield return new WaitForEndOfFrame();
        }
    }

    private void AddLevel(int i, Vector3 positionStart, Vector3 positionAdd, int positionMulty, int endActiveZoneLevel)
    {
        // Level i needs entry i - 1 in the levels list of levelsPositions; without it, nothing is
        // placed.
        if (GameController.Instance.levelsPositions["levels"] != null && GameController.Instance.levelsPositions["levels"].list.Count > i - 1)
        {
            JSONObject levelEntry = GameController.Instance.levelsPositions["levels"].list[i - 1] as JSONObject;
            int levelNum = (int)levelEntry["num"].n;
            float levelX = (float)levelEntry["x"].n;
            float levelY = (float)levelEntry["y"].n;
            string avatarPosition = "b";
            if (levelEntry.HasField("a") && levelEntry["a"].type == JSONObject.Type.STRING)
            {
                avatarPosition = levelEntry["a"].str;
            }
            Vector3 position = Vector3.zero;
            // Icons are made only for levels up to maxLevel, and the entry's num, not i, decides
            // where the icon goes.
            if (levelNum <= UserController.Instance.maxLevel)
            {
                LevelIconManager levelIconManager = levelIconPrefab.Spawn();
                Transform iconTransform = levelIconManager.transform;
                // Twenty levels per area: level 41 gives ceil(2.05) - 1 = 2 and level 40 gives 1.
                // The coordinates are local to that area.
                int areaIndex = Mathf.RoundToInt(Mathf.Ceil((float)levelNum / 20f)) - 1;
                iconTransform.parent = levelsAreas[areaIndex].transform;
                iconTransform.localScale = Vector3.one;
                // Levels 461 to 800 use their JSON coordinates at 0.7 scale.
                float positionScale = (levelNum < 461 || levelNum > 800) ? 1f : 0.7f;
                position = new Vector3(levelX, levelY, 0f) * mapMulty * positionScale;
                position.y -= topPanelHeight * 0.5f * GameController.Instance.pixelSize;
                if (Screen.width >= 1000)
                {
                    position.y -= 20f * GameController.Instance.dialogsMulty;
                }
                if (retinaProAtlasController.realDeviceName == "iPhone@2x")
                {
                    position.x -= (float)areaIndex * 0.61f;
                    position.y -= 8f;
                }
                iconTransform.localPosition = position;
                // Levels past the active block also move positionMulty slice widths, and every
                // icon then moves by positionStart.
                if (levelNum > endActiveZoneLevel)
                {
                    iconTransform.localPosition += positionAdd * positionMulty;
                }
                if (levelNum > 620 && levelNum <= 800)
                {
                    iconTransform.localPosition += new Vector3(-15f, 35f, 0f) * GameController.Instance.dialogsMulty;
                }
                iconTransform.localPosition += positionStart;
                // locationID counts blocks of ten levels: level 57 gives 6.
                levelIconManager.locationID = Mathf.RoundToInt(Mathf.Ceil((float)levelNum / 10f));
                levelIconManager.levelID = levelNum;
                levelIconManager.avatarPosition = avatarPosition;
                levelIconManager.StartNow();
                // Add throws on a level already present; the two callers place disjoint ranges,
                // one below zoneFirstLevel and one from it onward.
                iconsManagers.Add(levelNum, levelIconManager);
                // From level 1000 on, the more-levels sprite is shown 240 units (scaled by
                // dialogsMulty) above the icon.
                if (levelNum >= 1000)
                {
                    moreLevels.transform.localPosition = iconTransform.localPosition + new Vector3(0f, 240f, 0f) * GameController.Instance.dialogsMulty;
                    moreLevels.enabled = true;
                }
            }
        }
    }

    /// <summary>
    /// Sends every icon back to the pool, removes the slices and lays the map out again for the
    /// current screen.
    /// </summary>
    public void UpdateMap()
    {
        if (iconsManagers.Count > 0)
        {
            foreach (KeyValuePair<int, LevelIconManager> iconsManager in iconsManagers)
            {
                // The dictionary itself is not cleared here; InitLevelIcons, which the layout
                // starts again, replaces it.
                iconsManager.Value.Recycle();
            }
        }
        foreach (UITexture slice in _map_backgrounds.Values)
        {
            // Destroy takes effect at the end of the frame, while Clear below empties the
            // collections at once so AddMapBackground can reuse the keys.
            Destroy(slice.gameObject);
        }
        _map_backgrounds.Clear();
        _map_backgrounds_tr.Clear();
        StartCoroutine(InitPositionsToScreen());
    }

    private IEnumerator RepositionBackgroundTocurrentLevelIcon(int id)
    {
        // The id is held between 1 and 1000.
        if (id < 1)
        {
            id = 1;
        }
        if (id > 1000)
        {
            id = 1000;
        }
        Vector3 background = GameController.Instance.mapBackground.transform.localPosition;
        LevelIconManager levelIcon = GameController.Instance.GetLevelIcon(id);
        // With no icon for the id, the coroutine ends before moving the map.
        if (levelIcon == null)
        {
            UDebug.LogError("Cannot find level by ID = " + id);
            yield break;
        }
        yield return new WaitForSeconds(0.2f);
        Vector3 icon = levelIcon.transform.localPosition;
        // Moves the map so that the icon's x lands at the screen center. An icon x of 3000 on a
        // 1024-wide screen with pixelSize 1 gives a map x of -(3000 - 512) = -2488.
        float deltaX = icon.x - GameController.Instance.screenWidth * GameController.Instance.pixelSize * 0.5f;
        float deltaY = GameController.Instance.screenHeight * GameController.Instance.pixelSize * 0.5f - icon.y;
        Vector3 map_pos = tr.localPosition;
        map_pos.x = 0f - deltaX;
        tr.localPosition = map_pos;
        mapBackgroundUIDrag.CheckBounds();
        // Dragging is allowed only half a second after the move.
        yield return new WaitForSeconds(0.5f);
        onDragAllowed = true;
    }

    private IEnumerator RepositionBackgroundToPosition(float x)
    {
        Vector3 background = GameController.Instance.mapBackground.transform.localPosition;
        yield return new WaitForSeconds(0.2f);
        float deltaX = x;
        float deltaY = 0f;
        tr.localPosition = new Vector3(deltaX, deltaY, 0f);
        // Resetting backMapPosition to 1 marks the stored position as used, so the next layout
        // centers on the current level instead.
        GameController.Instance.backMapPosition = 1f;
        mapBackgroundUIDrag.CheckBounds();
        yield return new WaitForSeconds(0.5f);
        onDragAllowed = true;
    }

    public void LoadNextSlices()
    {
        int loadedCount = 0;
        // Walks down from just below the window and loads the first missing slice that has a file,
        // then stops. Every key read must exist in _map_backgrounds, which holds in full mode.
        for (int index = start_slices_loaded_index - max_slices_loaded_delta; index >= 1; index--)
        {
            if (!(_map_backgrounds[index].mainTexture != null))
            {
                Texture mapBackground = GetMapBackground(index, start_slices_loaded_index, ignore_limits: true);
                if (mapBackground != null)
                {
                    _map_backgrounds[index].mainTexture = mapBackground;
                    loadedCount++;
                    if (loadedCount >= 1)
                    {
                        break;
                    }
                }
            }
        }
        // Walks up from above the window and stops once both loops together have loaded two
        // slices.
        for (int i = start_slices_loaded_index + max_slices_loaded_delta + 2; i <= _background_parts_quantity; i++)
        {
            if (!(_map_backgrounds[i].mainTexture != null))
            {
                Texture mapBackground = GetMapBackground(i, start_slices_loaded_index, ignore_limits: true);
                if (mapBackground != null)
                {
                    _map_backgrounds[i].mainTexture = mapBackground;
                    loadedCount++;
                    if (loadedCount >= 2)
                    {
                        break;
                    }
                }
            }
        }
        if (loadedCount >= 4)
        {
            start_slices_loaded_index += 2;
        }
    }

    private Texture2D GetMapBackground(int pic_id, int start = 0, bool ignore_limits = false)
    {
        Texture2D result = null;
        int lowerDelta = 0;
        int upperDelta = 2;
        // The window runs from start - delta to start + 2 + delta. With start 3 it allows keys 3
        // to 5 when delta is 0, and keys 2 to 6 when delta is 1.
        if (max_slices_loaded_delta > 0)
        {
            lowerDelta += max_slices_loaded_delta;
            upperDelta += max_slices_loaded_delta;
        }
        // A start of 0, or ignore_limits, turns the window off; outside the window, null is
        // returned without touching the disk.
        if (start != 0 && (pic_id < start - lowerDelta || pic_id > start + upperDelta) && !ignore_limits)
        {
            return result;
        }
        if (pic_id <= _background_parts_inresourses)
        {
            // Slices in Resources are found under map_backgrounds/<device>/map_<key>.
            result = (Resources.Load("map_backgrounds/" + device + "/map_" + pic_id) as Texture2D);
        }
        else
        {
            string deviceName = retinaProAtlasController.realDeviceName;
            string persistentDataPath = Application.persistentDataPath;
            string path = System.IO.Path.Combine(persistentDataPath, "MapBackgrounds");
            path = System.IO.Path.Combine(path, deviceName);
            path = System.IO.Path.Combine(path, "map_" + pic_id + ".jpg");
            // Other keys come from MapBackgrounds/<device>/map_<key>.jpg under the persistent data
            // path. A missing file logs a warning and returns null, which Update answers with the
            // loading dialog.
            if (!System.IO.File.Exists(path))
            {
                UDebug.LogWarning("Warning. Cannot load map background from persistent data by link [" + path + "]");
            }
            else
            {
                // LoadImage resizes the texture to the image, so the 256 by 256 DXT1 start values
                // don't fix its size.
                result = new Texture2D(256, 256, TextureFormat.DXT1, false);
                // Reads the downloaded file at once into this texture.
                result.LoadImage(System.IO.File.ReadAllBytes(path));
            }
        }
        return result;
    }
}
