// The example's scenes: what the Unity editor's saved scenes hold (StartScene, Loading, MapScene,
// LevelScene, Promo, PromoNoLives), built from the project's components on the objects the code
// finds by name. No console I/O here: the tests build the same scenes.
using UnityEngine;

namespace Example
{
	public static class Scenes
	{
		/// <summary>Registers every scene's builder with the engine stand-in.</summary>
		public static void Register()
		{
			Engine.AddScene("StartScene", BuildStart);
			Engine.AddScene("Loading", BuildLoading);
			Engine.AddScene("MapScene", BuildMap);
			Engine.AddScene("LevelScene", BuildLevel);
			Engine.AddScene("Promo", BuildPromo);
			Engine.AddScene("PromoNoLives", BuildPromo);
		}

		/// <summary>The Controllers object kept across scenes, made only when it is not there.</summary>
		public static void BuildControllers()
		{
			if(GameObject.Find("Controllers") != null) return;
			GameObject c = SceneKit.Obj("Controllers");
			c.AddComponent<ControllersHolder>();
			c.AddComponent<GameController>();
			c.AddComponent<UserController>();
			c.AddComponent<ServerController>().serverAMFURL = StandInSettings.Get("serverAMFURL", "http://127.0.0.1:8765/gateway.php");
		}

		/// <summary>
		/// A scene's "UI Root": DialogsController, DialogsPanel (Dialogs with the dialog prefabs,
		/// backdrop, loader, first loader, tutorial and finish panels), music, tooltip and the top
		/// panel "TopPanel" (hidden until Loader shows it). GameController.LoadLevel keeps this root
		/// (DialogsController.SaveLoader, which drops the top panel as anchorTop) over the Loading
		/// scene, whose LoadingManager then removes it.
		/// </summary>
		public static GameObject BuildUi(bool loaderShown)
		{
			BuildControllers();
			GameObject root = SceneKit.Obj("UI Root");
			SceneKit.Obj<DialogsController>("DialogsController", root);
			Dialogs d = SceneKit.Obj<Dialogs>("DialogsPanel", root);
			d.dialogsWindows = DialogPrefabs.All();
			d.root = root;
			d.dialogsBackground = SceneKit.Obj<UIPanel>("DialogsBackground", d.gameObject).gameObject;
			d.dialogsBackground.SetActive(false);
			d.loader = BuildLoader(root);
			d.loader.SetActive(loaderShown);
			d.firstLoader = BuildFirstLoader(root);
			d.prelevelTutorial = BuildPrelevelTutorial(d.gameObject);
			d.finishLevelAnimationManager = SceneKit.Obj<FinishLevelAnimationManager>("FinishLevelAnimation", d.gameObject);
			d.finishLevelAnimationManager.board = SceneKit.Obj<FinishLevelBoardManager>("board", d.finishLevelAnimationManager.gameObject);
			SceneKit.Obj<MusicManager>("Music", root);
			TooltipManager tip = DialogPrefabs.Tooltip(root.transform, "Tooltip");
			d.anchorTop = BuildTopPanel(root, tip);
			return root;
		}

		private static GameObject BuildLoader(GameObject root)
		{
			LoaderManager lm = SceneKit.Obj<LoaderManager>("LoaderPanel", root);
			lm.flashes = new UISprite[12];
			for(int i = 0; i < lm.flashes.Length; i++) lm.flashes[i] = SceneKit.Obj<UISprite>("flash" + i, lm.gameObject);
			lm.leafs = new UITexture[4];
			for(int i = 0; i < lm.leafs.Length; i++) lm.leafs[i] = SceneKit.Obj<UITexture>("leaf" + i, lm.gameObject);
			CancelLoadingButtonManager cancel = SceneKit.Obj<CancelLoadingButtonManager>("cancelButton", lm.gameObject);
			cancel.lm = lm;
			lm.cancelButton = cancel.gameObject;
			return lm.gameObject;
		}

		private static GameObject BuildFirstLoader(GameObject root)
		{
			FirstLoaderManager fl = SceneKit.Obj<FirstLoaderManager>("FirstLoader", root);
			fl.loadingCapsule = SceneKit.Obj<LoaderCapsuleManager>("loadingCapsule", fl.gameObject);
			// The splash pictures of each device (blank, with a splash's size).
			fl.iPad = fl.iPad3 = fl.iPhone45 = fl.android1200 = fl.android800 = fl.android640 = new Texture2D(1920, 1200, TextureFormat.RGB565, false);
			return fl.gameObject;
		}

		private static PreLevelTutorialPanelManager BuildPrelevelTutorial(GameObject parent)
		{
			PreLevelTutorialPanelManager t = SceneKit.Obj<PreLevelTutorialPanelManager>("PrelevelTutorial", parent);
			t.gameObject.AddComponent<BoxCollider>();
			t.arrowBoxBooster = SceneKit.Obj<ArrowPointerAnimator>("arrowBoxBooster", t.gameObject).transform;
			t.girlPanelTablet = SceneKit.GirlPanel("girlPanelTablet", t.gameObject);
			t.girlPanelPhone = SceneKit.GirlPanel("girlPanelPhone", t.gameObject);
			t.tutorial1Boxes = SceneKit.Obj<TutorialBoxesManager>("tutorial1Boxes", t.gameObject);
			t.tutorial1Boxes.panelManager = t;
			t.tutorialCircle = SceneKit.Obj<TutorialPrelevelCircleManager>("tutorialCircle", t.gameObject);
			t.tutorialCircle.panelManager = t;
			// As in the level's tutorial, the highlights wait inactive until a tutorial places them.
			t.tutorial1Boxes.gameObject.SetActive(false);
			t.tutorialCircle.gameObject.SetActive(false);
			t.gameObject.SetActive(false);
			return t;
		}

		private static GameObject BuildTopPanel(GameObject root, TooltipManager tip)
		{
			GameObject top = SceneKit.Obj<TopPanelManager>("TopPanel", root).gameObject;
			SceneKit.Obj<CoinsButtonManager>("Coins", top).tooltip = tip;
			SceneKit.Obj<PlusIconManager>("CoinsPlus", top).type = "coins";
			SceneKit.Obj<CashButtonManager>("Cash", top);
			SceneKit.Obj<LivesManager>("Lives", top).tooltip = tip;
			SceneKit.Obj<PlusIconManager>("LivesPlus", top).type = "lives";
			SceneKit.Obj<GiftsIconManager>("Gifts", top).tooltip = tip;
			SceneKit.Obj<FacebookButtonManager>("Facebook", top);
			SceneKit.Obj<SettingsButtonManager>("Settings", top);
			SceneKit.Obj<ScoreManager>("Score", top);
			top.SetActive(false);
			return top;
		}

		/// <summary>The UI root and the scene's root named name carrying the project's Loader.</summary>
		private static GameObject BuildScene(string name, bool loaderShown, out GameObject ui)
		{
			ui = BuildUi(loaderShown);
			Loader loader = SceneKit.Obj<Loader>(name);
			loader.topPanel = ui.transform.Find("TopPanel").gameObject;
			return loader.gameObject;
		}

		private static void BuildStart()
		{
			GameObject ui;
			BuildScene("StartScene", false, out ui);
		}

		/// <summary>
		/// The loading scene: LoadingManager loads the target additively and removes the UI root
		/// the last scene kept (its loader shows meanwhile).
		/// </summary>
		private static void BuildLoading()
		{
			BuildControllers();
			SceneKit.Obj<LoadingManager>("Loading");
		}

		private static void BuildMap()
		{
			GameObject ui;
			GameObject root = BuildScene("MapScene", true, out ui);
			TooltipManager tip = ui.transform.Find("Tooltip").GetComponent<TooltipManager>();

			MapBackgroundInit map = SceneKit.Obj<MapBackgroundInit>("Map", root);
			map.mapBackgroundHolder = SceneKit.Obj("Backgrounds", map.gameObject);
			// The map drags itself; its collider is sized to the map by the code.
			map.mapCollider = map.gameObject.AddComponent<BoxCollider>();
			map.mapBackgroundUIDrag = map.gameObject.AddComponent<UIDragObject>();
			map.mapBackgroundUIDrag.target = map.transform;
			GameObject levels = SceneKit.Obj("Levels", map.gameObject);
			map.levelsHolder = levels.transform;
			map.levelsAreas = new GameObject[50];
			for(int i = 0; i < map.levelsAreas.Length; i++) map.levelsAreas[i] = SceneKit.Obj("Area" + (i + 1), levels);
			map.levelIconPrefab = LevelIconPrefab();

			CampStoryTrophiesTooltips tips = SceneKit.Obj<CampStoryTrophiesTooltips>("StoryTrophiesTooltips", root);
			tips.tooltip = tip;
			StoryManager story = SceneKit.Obj<StoryManager>("Story", root);
			story.description = SceneKit.Obj<UILabel>("description", story.gameObject);
			story.description.gameObject.AddComponent<UILocalize>();
			// The slide's picture takes swipes too.
			story.background = SceneKit.Obj<UITexture>("background", story.gameObject);
			story.background.gameObject.AddComponent<BoxCollider>();
			story.background.gameObject.AddComponent<StoryBackgroundScript>().sManager = story;
			story.leftButton = SlideButton("leftButton", story, -1);
			story.rightButton = SlideButton("rightButton", story, 1);
			SceneKit.Obj<CloseStoryButtonManager>("CloseStory", story.gameObject).storyManager = story;
			story.gameObject.SetActive(false);
			StoryIconManager storyIcon = SceneKit.Obj<StoryIconManager>("ButtonStory", root);
			storyIcon.story = story;
			storyIcon.tooltipManager = tips;
			SceneKit.Obj<TrophiesIconManager>("ButtonTrophies", root).tooltipManager = tips;
			SceneKit.Obj<MoreGamesButtonManager>("ButtonMoreGames", root).tooltip = tip;
			SceneKit.Obj<RateButtonManager>("ButtonRate", root);
			SceneKit.Obj<LikeButtonManager>("ButtonLike", root);
			// Debug: the log console (off until its button) and the buttons that switch it and log out of Facebook.
			root.AddComponent<Console>().enabled = false;
			SceneKit.Obj<DebugConsoleButton>("DebugConsoleButton", root);
			SceneKit.Obj<DebugFBlogoutButton>("DebugFBlogoutButton", root);
		}

		private static GameObject SlideButton(string name, StoryManager story, int direction)
		{
			StorySlideButton b = SceneKit.Obj<StorySlideButton>(name, story.gameObject);
			b.sm = story;
			b.direction = direction;
			return b.gameObject;
		}

		/// <summary>The map's level icon (spawned per level) with the friend avatar it adds.</summary>
		private static LevelIconManager LevelIconPrefab()
		{
			GameObject friend = SceneKit.Prefab("LeveliconFriend");
			LeveliconFriendManager fm = friend.AddComponent<LeveliconFriendManager>();
			fm.defMaterial = new Material(Shader.Find("Unlit/Transparent Colored"));
			// The picture, its frame and the button's sprite show once the picture is in.
			fm.avatar = SceneKit.Obj<UITexture>("avatar", friend);
			fm.avatarHolder = SceneKit.Obj<UISprite>("avatarHolder", friend);
			fm.button = SceneKit.Obj<FriendIconButtonManager>("button", friend);
			fm.button.sprite = SceneKit.Obj<UISprite>("sprite", fm.button.gameObject);
			fm.avatar.enabled = fm.avatarHolder.enabled = fm.button.sprite.enabled = false;

			GameObject icon = SceneKit.Prefab("Levelicon");
			icon.AddComponent<BoxCollider>();
			LevelIconManager m = icon.AddComponent<LevelIconManager>();
			m.leveliconFriendPrefab = friend;
			return m;
		}

		private static void BuildLevel()
		{
			LevelScene.Build(BuildUi(true));
		}

		/// <summary>The promo screen: the code has no promo components, only a way back to the start.</summary>
		private static void BuildPromo()
		{
			GameObject ui;
			GameObject root = BuildScene("PromoScene", false, out ui);
			SceneKit.Obj<ReloadButtonManager>("ButtonBack", root);
		}
	}
}
