// The level scene: what the editor's saved LevelScene holds (board, counters, booster bar, settings
// wheel, tutorial overlay) and the prefabs the board is made from.
using UnityEngine;

namespace Example
{
	public static class LevelScene
	{
		/// <summary>Builds the level's objects beside uiRoot, the scene's UI root (dialogs, finish board, top panel).</summary>
		public static void Build(GameObject uiRoot)
		{
			Loader loader = SceneKit.Obj<Loader>("LevelScene");
			GameObject root = loader.gameObject;
			SceneKit.Obj<LevelBackgroundInit>("Background", root).backgroundSprite = SceneKit.Obj<UITexture>("Texture", root).gameObject;

			// Counters, amulet frame, pause button and the settings wheel with the exit button.
			loader.topPanel = uiRoot.transform.Find("TopPanel").gameObject;
			GameObject hud = SceneKit.Obj("LevelPanel", root);
			MovesCounterManager moves = SceneKit.Obj<MovesCounterManager>("Moves", hud);
			moves.movesPrompt = SceneKit.Obj<MovesPromptManager>("MovesPrompt", hud);
			moves.movesPrompt.gameObject.AddComponent<BoxCollider>();
			moves.movesPrompt.gameObject.SetActive(false);
			PointsCounterManager points = SceneKit.Obj<PointsCounterManager>("Points", hud);
			points.lights = new UISprite[0];
			points.stars = new GameObject[] { SceneKit.Obj("Star1", points.gameObject), SceneKit.Obj("Star2", points.gameObject), SceneKit.Obj("Star3", points.gameObject) };
			AmuletManager amulet = SceneKit.Obj<AmuletManager>("Amulet", hud);
			amulet.amuletParts = new UISprite[6];
			for(int i = 0; i < amulet.amuletParts.Length; i++) amulet.amuletParts[i] = SceneKit.Obj<UISprite>("Part" + (i + 1), amulet.gameObject);
			SceneKit.Obj<PauseButtonManager>("PauseButton", hud);
			SettingsPanelSwitcher settings = SceneKit.Obj<SettingsPanelSwitcher>("SettingsButton", hud);
			settings.gameObject.AddComponent<BoxCollider>();
			settings.tooltip = DialogPrefabs.Tooltip(hud.transform, "SettingsTooltip");
			settings.settingsPanel = SceneKit.Obj("SettingsPanel", settings.gameObject);
			SceneKit.Obj<EndLevelButtonManager>("ButtonClose", settings.settingsPanel).settingsButton = settings;
			// The wheel's other buttons: sound, music, language (flag per language), contact us, and the debug console switch.
			foreach(string type in new string[] { "sound", "music" })
			{
				SoundAndMusicButtonsManager b = SceneKit.Obj<SoundAndMusicButtonsManager>(type == "sound" ? "ButtonSound" : "ButtonMusic", settings.settingsPanel);
				b.type = type;
				b.settingsButton = settings;
			}
			settings.languageButton = SceneKit.Obj<LanguageButtonManager>("ButtonLanguage", settings.settingsPanel);
			settings.languageButton.settingsButton = settings;
			System.Collections.Generic.List<Material> flags = new System.Collections.Generic.List<Material>();
			foreach(string language in GameController.languages.Values) flags.Add(new Material(Shader.Find("Unlit/Transparent Colored")) { name = language });
			settings.languageButton.flagMaterials = flags.ToArray();
			SceneKit.Obj<ContactUsButtonManager>("ButtonContactUs", settings.settingsPanel).settingsButton = settings;
			SceneKit.Obj<ConsoleButtonManager>("ButtonConsole", settings.settingsPanel).settingsButton = settings;

			// The in-game booster bar, in the order the tutorials index it.
			OnDemandBoostersManager onDemand = SceneKit.Obj<OnDemandBoostersManager>("OnDemandBoosters", SceneKit.Obj("Boosters", root));
			TooltipManager tooltip = DialogPrefabs.Tooltip(onDemand, "BoosterTooltip"), tooltipHover = DialogPrefabs.Tooltip(onDemand, "BoosterTooltipHover");
			Boosters[] kinds = { Boosters.bomb, Boosters.breakice, Boosters.steal, Boosters.swap, Boosters.unlock };
			onDemand.boosters = new BoosterIngameIconManager[kinds.Length];
			for(int i = 0; i < kinds.Length; i++)
			{
				BoosterIngameIconManager icon = SceneKit.Obj<BoosterIngameIconManager>(kinds[i].ToString(), onDemand.gameObject);
				icon.boosterName = kinds[i];
				icon.tooltip = tooltip;
				icon.tooltipHover = tooltipHover;
				icon.infoManager = SceneKit.Obj<CountInformerManager>("Count", icon.gameObject);
				icon.infoManager.gameObject.SetActive(false);
				onDemand.boosters[i] = icon;
			}

			// The board: fields and jewels are made from the prefabs when the level starts.
			GameObject board = SceneKit.Obj("Board", root);
			PlayArea area = SceneKit.Obj<PlayArea>("PlayArea", board);
			area.fieldsHolder = SceneKit.Obj("Fields", board).transform;
			area.fieldPrefab = SceneKit.Prefab("Field").AddComponent<FieldManager>();
			area.jewelPrefab = SceneKit.Prefab("Jewel").AddComponent<JewelManager>();
			area.jewelPrefab.jCollider = area.jewelPrefab.gameObject.AddComponent<BoxCollider>();
			// The lightning overlay is off until a colour box lights it.
			area.jewelPrefab.spriteOver2 = SceneKit.Obj<UISprite>("spriteOver2", area.jewelPrefab.gameObject);
			area.jewelPrefab.spriteOver2.enabled = false;
			area.scorePrefab = SceneKit.Prefab("FlyScore").AddComponent<FlyScoreManager>();
			area.weaponBombPrefab = SceneKit.Prefab("WeaponBomb").AddComponent<WeaponBombManager>();
			area.starBombPartManager = SceneKit.Prefab("StarBombPart").AddComponent<StarBombPartManager>();
			area.amuletManager = amulet;
			area.weaponManager = SceneKit.Obj<WeaponManager>("Weapon", root);
			area.monkeyManager = SceneKit.Obj<MonkeyManager>("Monkey", area.weaponManager.gameObject);
			area.weaponSprite = SceneKit.Obj<UISprite>("WeaponSprite", board);
			area.weaponSpriteAnim = area.weaponSprite.gameObject.AddComponent<UISpriteAnimation>();
			area.tutorialsManager = Tutorial(board);
		}

		/// <summary>The tutorial overlay (inactive until GameLevelController.Tutorials opens it).</summary>
		static TutorialPanelManager Tutorial(GameObject parent)
		{
			TutorialPanelManager tutorial = SceneKit.Obj<TutorialPanelManager>("TutorialPanel", parent);
			GameObject go = tutorial.gameObject;
			tutorial.panel = go.AddComponent<UIPanel>();
			go.AddComponent<BoxCollider>().enabled = false;
			tutorial.background = SceneKit.Obj<UISprite>("Background", go);
			tutorial.background.gameObject.AddComponent<BoxCollider>();
			tutorial.girlPanelTablet = SceneKit.GirlPanel("GirlPanelTablet", go);
			tutorial.girlPanelTablet.mode = "tablet";
			tutorial.girlPanelPhone = SceneKit.GirlPanel("GirlPanelPhone", go);
			tutorial.girlPanelPhone.mode = "phone";
			tutorial.tutorialCircle = Circle("TutorialCircle", tutorial);
			tutorial.tutorialCircle2 = Circle("TutorialCircle2", tutorial);
			tutorial.tutorial1Boxes = Boxes("Tutorial1Boxes", tutorial);
			tutorial.tutorial2Boxes = Boxes("Tutorial2Boxes", tutorial);
			tutorial.tutorial3Boxes = Boxes("Tutorial3Boxes", tutorial);
			tutorial.tutorial21Boxes = Boxes("Tutorial21Boxes", tutorial);
			tutorial.tutorial21IceTetrisBoxes = Boxes("Tutorial21IceTetrisBoxes", tutorial);
			tutorial.tutorial11Manager = SceneKit.Obj<Tutorial11Manager>("Tutorial11", go);
			tutorial.tutorial11Manager.tutorialManager = tutorial;
			tutorial.tutorial41Manager = SceneKit.Obj<Tutorial41Manager>("Tutorial41", go);
			tutorial.tutorial41Manager.tutorialManager = tutorial;
			go.SetActive(false);
			return tutorial;
		}

		/// <summary>Hidden tutorial highlights that report taps and drags to the panel.</summary>
		static TutorialCircleManager Circle(string name, TutorialPanelManager tutorial)
		{
			TutorialCircleManager circle = SceneKit.Obj<TutorialCircleManager>(name, tutorial.gameObject);
			circle.panelManager = tutorial;
			circle.gameObject.SetActive(false);
			return circle;
		}

		static TutorialIngameBoxesManager Boxes(string name, TutorialPanelManager tutorial)
		{
			TutorialIngameBoxesManager boxes = SceneKit.Obj<TutorialIngameBoxesManager>(name, tutorial.gameObject);
			boxes.panelManager = tutorial;
			boxes.gameObject.SetActive(false);
			return boxes;
		}
	}
}
