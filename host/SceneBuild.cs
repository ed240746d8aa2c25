// The scene's contents: services, cameras, the match objects and prefabs, and the screens under the
// paths the code finds (UI_Container/Canvas/..., UI_Container/Canvas_CharSelect/...).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public static partial class Scene
{
	/// <summary>
	/// Environment prefab names under Resources/Environments. Each name's index sets that venue's
	/// fog colour and key light below.
	/// </summary>
	static readonly string[] Venues = { "Court_BouncyStadium", "Court_Farm", "Court_Forest", "Court_OrangeGrove", "Court_SciFi", "Court_SnowPeak", "Court_Volcano" };

	/// <summary>
	/// Clears the button map and object list first, so a second build starts empty, then loads a
	/// scene whose contents come from BuildObjects.
	/// </summary>
	public static void Build()
	{
		Buttons.Clear();
		made.Clear();
		Engine.LoadScene(BuildObjects);
		// One frame, as a loaded scene runs Start; then the screens that begin hidden are hidden (the
		// coin store hides itself after half a second).
		Engine.Step();
		// Panels are matched by object name. The listed ones stay active after the first frame,
		// and every other panel is deactivated.
		foreach (GameObject go in All().Where(g => g.GetComponent<Panel>() != null && !new[] { "MainMenu", "HUD", "ScoreBoard", "Announcements", "PowerUpVignette", "Arrows", "CoinStore" }.Contains(g.name)))
		{
			go.SetActive(false);
		}
		// HUD is left active by the loop above and is hidden through its script instead.
		HUD.instance.Hide();
	}

	/// <summary>A level select's series buttons (under the handler it returns) and its back button.</summary>
	static GameObject SeriesButtons(GameObject screen, int count, bool summerSlam, Component levelScreen, Component stageScreen, Action<GameObject> onSeriesSelected, Component modeSelect)
	{
		GameObject handler = Go("Series", screen, true);
		for (int i = 0; i < count; ++i)
		{
			LevelSelectButton b = Add<LevelSelectButton>(Button(handler, "Series" + i, null));
			b.summerSlam = summerSlam;
			b.animator = Add<Animator>(b.gameObject);
			b.animator.clips["Unlock"] = (null, () => b.animator.Play("Open_Idle"));
			// b is declared inside the loop, so each lambda captures its own button rather than
			// the last one.
			OnClick(b.gameObject, Hide(levelScreen), Show(stageScreen), () => onSeriesSelected(b.gameObject));
		}
		// Back leaves the level screen for the mode select.
		Button(screen, "Back", "BACK", Hide(levelScreen), Show(modeSelect));
		return handler;
	}

	/// <summary>A stage select's five stage buttons (under the handler it returns) and its back button.</summary>
	static GameObject StageButtons(GameObject screen, Action hideWithSound, Action<GameObject> onStageSelected, Component levelScreen)
	{
		GameObject handler = Go("Stages", screen, true);
		for (int i = 0; i < 5; ++i)
		{
			StageSelectButton b = Add<StageSelectButton>(Button(handler, "Stage" + i, null));
			b.contentAnimator = Add<Animator>(b.gameObject);
			b.courtImages = Go("courtImages", b.gameObject, true);
			foreach (string word in new[] { "Bouncy", "Farm", "Forest", "Orange", "SciFi", "Snow", "Volcano" }) Go(word, b.courtImages, true);
			b.lockedNodePR = Go("lockedNodePR", b.gameObject, true);
			b.lockedNodePR.SetActive(false);
			// A stage click hides this stage screen and passes the button on; unlike a series
			// click, it shows no next screen itself.
			OnClick(b.gameObject, Hide(screen.GetComponent<Panel>()), () => onStageSelected(b.gameObject));
		}
		// Back runs the stage select script's own Hide, not a bare panel transition, before the
		// level screen is shown.
		Button(screen, "Back", "BACK", hideWithSound, Show(levelScreen));
		return handler;
	}

	/// <summary>
	/// Builds every object in dependency order: services, cameras, match objects, screens, button
	/// and reference wiring, and store prices. FillAll runs last, so only fields still unset get
	/// defaults.
	/// </summary>
	static void BuildObjects()
	{
		// ---------------------------------------------------------------- services
		GameObject services = Go("Services");
		GameData gameData = Add<GameData>(services);
		// The data files are read from a Data folder beside the executable; a missing file throws
		// during the build.
		gameData.gameDataCSV = Data("GameData.csv");
		gameData.sfxCSV = Data("SFX.csv");
		gameData.challengeModeCSV = Data("Challenge.csv");
		gameData.summerSlamCSV = Data("SummerSlam.csv");
		// Two rows keyed by PR difference, 0 and 50. Every colour's chance is higher in the second
		// row; e.g. grey goes from 0.1 to 0.3.
		gameData.chanceToMissData = new List<GameData.MissData>
		{
			new GameData.MissData { requiredPRDifference = 0, purple = 0f, grey = 0.1f, blue = 0.05f, orange = 0.02f },
			new GameData.MissData { requiredPRDifference = 50, purple = 0.05f, grey = 0.3f, blue = 0.2f, orange = 0.1f },
		};
		Add<GameData_ExpCurve>(services);
		GameData_EndlessMode endless = Add<GameData_EndlessMode>(services);
		// Quality 0 covers levels 0 to 4, and qualities 1 and 2 start at levels 3 and 6 with an
		// end of -1. Quality 0 and quality 1 both cover levels 3 and 4.
		endless.rarityRanges = new List<GameData_EndlessMode.RarityRange>
		{
			new GameData_EndlessMode.RarityRange { quality = 0, startLevel = 0, endLevel = 4, expReward = 100 },
			new GameData_EndlessMode.RarityRange { quality = 1, startLevel = 3, endLevel = -1, expReward = 150 },
			new GameData_EndlessMode.RarityRange { quality = 2, startLevel = 6, endLevel = -1, expReward = 200 },
		};
		// Only stage 3 names a racket and only stage 5 a character. The alternative coin reward
		// rises from 100 at stage 2 to 250 at stage 5.
		endless.stageRewards = new List<GameData_EndlessMode.StageRewards>
		{
			new GameData_EndlessMode.StageRewards { stage = 2, character = "", racket = "", hat = "", altCoinReward = 100 },
			new GameData_EndlessMode.StageRewards { stage = 3, character = "", racket = "Carbon", hat = "", altCoinReward = 150 },
			new GameData_EndlessMode.StageRewards { stage = 5, character = "Comet", racket = "", hat = "", altCoinReward = 250 },
		};
		Localisation localisation = Add<Localisation>(services);
		localisation.stringTable = Data("Localisation.txt");
		// Arabic is the only language marked as reversed.
		localisation.reversedLanguages = new List<Language> { Language.Arabic };
		Add<RemoteSync>(services);
		Add<TenjinHandler>(services);
		Add<GPGSManager>(services);
		Add<FacebookManager>(services);
		Add<LowEndDevice>(services);
		Add<DeviceDebugMenu>(services);
		FogColourPicker fog = Add<FogColourPicker>(services);
		KeylightColourPicker keylight = Add<KeylightColourPicker>(services);
		// The key light is its own object, referenced by the picker rather than placed under
		// Services.
		keylight.targetLight = Add<Light>(Go("KeyLight"));
		// Entry 0 has no court: fog off, with a linear end of 300.
		fog.lightData = new List<FogColourPicker.LightData> { new FogColourPicker.LightData { courtPrefab = null, fogEnabled = false, fogMode = FogMode.Linear, fogModeLinearEnd = 300f } };
		keylight.lightData = new List<KeylightColourPicker.LightData> { new KeylightColourPicker.LightData { courtPrefab = null, keyLightColour = Color.white, keyLightIntensity = 1f } };
		// For venue i of seven, the fog colour's red channel is i/7, and fog runs from 40+5i to
		// 120+10i. The key light's green is 1-0.1i and its intensity 0.8+0.05i. At i = 2 that
		// gives red 0.286, fog from 50 to 140, green 0.8 and intensity 0.9.
		for (int i = 0; i < Venues.Length; ++i)
		{
			GameObject venue = (GameObject)Resources.Load("Environments/" + Venues[i]);
			float hue = i / (float)Venues.Length;
			fog.lightData.Add(new FogColourPicker.LightData { courtPrefab = venue, fogEnabled = true, fogColour = new Color(hue, 0.6f, 0.8f), fogMode = FogMode.Linear, fogModeLinearBegin = 40f + 5f * i, fogModeLinearEnd = 120f + 10f * i });
			keylight.lightData.Add(new KeylightColourPicker.LightData { courtPrefab = venue, keyLightColour = new Color(1f, 1f - 0.1f * i, 0.8f), keyLightIntensity = 0.8f + 0.05f * i });
		}
		GameState gameState = Add<GameState>(Go("GameState"));

		// ---------------------------------------------------------------- cameras
		GameObject cameras = Go("Cameras");
		// ActionCamera sits on the Cameras root; the cameras it switches between are children
		// created below.
		ActionCamera actionCamera = Add<ActionCamera>(cameras);
		actionCamera.normalCamera = Go("NormalCamera", cameras);
		Camera normal = Add<Camera>(actionCamera.normalCamera);
		// The match camera stands 14 up and 48 along z and looks at the ground point 4 along z.
		normal.transform.position = new Vector3(0f, 14f, 48f);
		normal.transform.LookAt(new Vector3(0f, 0f, 4f));
		CameraController cameraController = Add<CameraController>(actionCamera.normalCamera);
		// Three shake settings, one per shake type. ServeHit is the strongest, at speed 3,
		// magnitude 0.15 and duration 0.25.
		cameraController.cameraShakeData = new List<CameraShake>
		{
			new CameraShake { type = CameraShakeType.OpponentHit, speed = 2f, magnitude = 0.1f, duration = 0.2f },
			new CameraShake { type = CameraShakeType.ServeHit, speed = 3f, magnitude = 0.15f, duration = 0.25f },
			new CameraShake { type = CameraShakeType.Hit, speed = 2f, magnitude = 0.1f, duration = 0.2f },
		};
		// Arguments are read as time and value pairs: 0 at time 0, a peak of 0.2 at 0.3, and back
		// to 0 at 0.8.
		cameraController.zoomCurveOnPlayerHit = Curve(0f, 0f, 0.3f, 0.2f, 0.8f, 0f);
		cameraController.interpolationCurve = Curve(0f, 0f, 1f, 1f);
		actionCamera.menuCamera = Go("MenuCamera", cameras);
		Add<Camera>(actionCamera.menuCamera);
		actionCamera.actionCameraAnimatorMenu = Add<Animator>(actionCamera.menuCamera);
		// The Title_Out clip is wired to the menu camera's responder, the way an animation event
		// would call it.
		actionCamera.actionCameraAnimatorMenu.clips["Title_Out"] = (null, Add<MainMenu_CameraResponder>(actionCamera.menuCamera).Title_Out);
		actionCamera.uiCamera = Go("UICamera", cameras);
		Add<Camera>(actionCamera.uiCamera);
		actionCamera.uiCameraCharSelect = Go("UICameraCharSelect", cameras);
		Camera charSelectCamera = Add<Camera>(actionCamera.uiCameraCharSelect);
		// Two serve cameras mirrored at x = 3 and x = -3, 4 up and 18 along z. Positive x is
		// stored as the left position and negative x as the right.
		foreach ((string name, float x) in new[] { ("ServePositionLeft", 3f), ("ServePositionRight", -3f) })
		{
			GameObject serve = Go(name, cameras);
			serve.transform.position = new Vector3(x, 4f, 18f);
			serve.transform.LookAt(new Vector3(0f, 0f, -4f));
			if (x > 0) actionCamera.servePositionLeft = serve; else actionCamera.servePositionRight = serve;
		}
		FlashTransition flash = Add<FlashTransition>(Go("Flash"));
		flash.animator = Add<Animator>(flash.gameObject);

		// ---------------------------------------------------------------- match objects
		TennisCourt court = Add<TennisCourt>(Go("TennisCourt"));
		// The court is 16 wide and 32 long.
		court.courtWidth = 16f;
		court.courtLength = 32f;
		// The prefabs are built here, and each is parented under the asset root.
		court.ballPrefab = BallPrefab();
		court.playerPrefab = PlayerPrefab();
		court.opponentPrefab = OpponentPrefab();
		// The winner spot is 1.5 to one side of the EOR object and the loser spot 1.5 to the
		// other.
		EOR eor = Add<EOR>(Go("EOR"));
		eor.winnerLocation = Go("WinnerLocation", eor.gameObject);
		eor.winnerLocation.transform.position = new Vector3(-1.5f, 0f, 0f);
		eor.loserLocation = Go("LoserLocation", eor.gameObject);
		eor.loserLocation.transform.position = new Vector3(1.5f, 0f, 0f);
		ChargeGauge chargeGauge = Add<ChargeGauge>(Go("ChargeGauge"));
		// Four gauge hit effects, GaugeHit0 to GaugeHit3.
		chargeGauge.hitPFXPrefabs = Enumerable.Range(0, 4).Select(i => Pfx("GaugeHit" + i)).ToList();
		Add<ServeGauge>(Go("ServeGauge"));
		CourtItemSpawner spawner = Add<CourtItemSpawner>(Go("CourtItemSpawner"));
		// Four spawnable items with spawn chances 0.3, 0.1, 0.15 and 0.15, which add up to 0.7.
		spawner.items = new List<CourtItemSpawner.SpawnData>
		{
			new CourtItemSpawner.SpawnData { prefab = CourtItemPrefab(CourtItem.Type.CoinSmall), chanceToSpawn = 0.3f },
			new CourtItemSpawner.SpawnData { prefab = CourtItemPrefab(CourtItem.Type.CoinLarge), chanceToSpawn = 0.1f },
			new CourtItemSpawner.SpawnData { prefab = CourtItemPrefab(CourtItem.Type.ChargeSpeedMultiplier), chanceToSpawn = 0.15f },
			new CourtItemSpawner.SpawnData { prefab = CourtItemPrefab(CourtItem.Type.MovementSpeedMultiplier), chanceToSpawn = 0.15f },
		};

		// ---------------------------------------------------------------- UI: main canvas
		GameObject container = Go("UI_Container", null, true);
		// Main canvas of 1920 by 1080, rendered through the UI camera.
		GameObject canvasGo = Go("Canvas", container, true);
		Canvas canvas = Add<Canvas>(canvasGo);
		canvas.worldCamera = actionCamera.uiCamera.GetComponent<Camera>();
		((RectTransform)canvasGo.transform).sizeDelta = new Vector2(1920f, 1080f);
		GameObject charCanvasGo = Go("Canvas_CharSelect", container, true);
		Canvas charCanvas = Add<Canvas>(charCanvasGo);
		charCanvas.worldCamera = charSelectCamera;
		// The char-select canvas fills the view of its camera: 1920 canvas units across the viewport.
		((RectTransform)charCanvasGo.transform).sizeDelta = new Vector2(1920f, 1080f);
		charCanvasGo.transform.position = new Vector3(0f, 0f, 10f);
		// Width seen at distance 10 with a 30 degree half-angle and a 1920/1080 aspect: 2 × 10 ×
		// tan 30° × 1.778 ≈ 20.5 world units. The canvas is therefore scaled by about 0.0107 per
		// canvas unit.
		float visibleWidth = 2f * 10f * Mathf.Tan(30f * Mathf.Deg2Rad) * 1920f / 1080f;
		charCanvasGo.transform.localScale = Vector3.one * (visibleWidth / 1920f);

		GameObject hud = Screen(canvasGo, "HUD");
		GameObject popups = Go("Popups", hud, true);
		ShotDisplayText shot = Add<ShotDisplayText>(popups, "ShotDisplayText");
		Add<Animator>(shot.gameObject);
		shot.canvas = canvas;
		shot.uiCamera = normal;
		// Four message types, each with one sprite prefab (ShotMessage0 to 3) and an empty
		// instance list.
		shot.messages = Enumerable.Range(0, 4).Select(i => new ShotDisplayText.MessageData { spritePrefabs = new List<GameObject> { Prefab("ShotMessage" + i) }, spriteInstances = new List<GameObject>() }).ToList();
		ChargeDisplayText chargeText = Add<ChargeDisplayText>(popups, "ChargeDisplayText");
		chargeText.canvas = canvas;
		chargeText.camera = normal;
		CoinCollectionDisplayText coinText = Add<CoinCollectionDisplayText>(popups, "CoinCollectionDisplayText");
		coinText.canvas = canvas;
		coinText.camera = normal;
		PowerUpVignette vignette = Add<PowerUpVignette>(Screen(canvasGo, "PowerUpVignette"));
		// Each overlay is stored in the PowerUpVignette field of the same name through reflection
		// and starts hidden. A name with no public field returns null from GetField, and SetValue
		// then throws.
		foreach (string overlay in new[] { "hyperMode", "chargeSpeed", "movementSpeed" })
		{
			GameObject o = Go(overlay, vignette.gameObject, true);
			o.SetActive(false);
			typeof(PowerUpVignette).GetField(overlay).SetValue(vignette, o);
		}
		HUD hudScript = Add<HUD>(hud);
		// ScoreBoard is a panel inside HUD, so the screen printer gives it its own block.
		ScoreBoard scoreBoard = Add<ScoreBoard>(Screen(hud, "ScoreBoard"));
		scoreBoard.animator = scoreBoard.GetComponent<Animator>();
		court.scoreBoard = scoreBoard;
		Score_EndOfPoint endOfPoint = Add<Score_EndOfPoint>(Go("EndOfPoint", hud, true));
		court.endOfPointDisplay = endOfPoint;
		Arrows arrows = Add<Arrows>(Screen(canvasGo, "Arrows"));
		arrows.leftArrow = Add<Animator>(Add<Image>(arrows.gameObject, "leftArrow").gameObject);
		arrows.rightArrow = Add<Animator>(Add<Image>(arrows.gameObject, "rightArrow").gameObject);

		// The title screen is one of the panels Build leaves active.
		GameObject mainMenu = Screen(canvasGo, "MainMenu");
		MainMenu mainMenuScript = Add<MainMenu>(mainMenu);
		Add<PlayAnimation>(mainMenu);
		Label(mainMenu, "Title", "TENNIS");
		GameObject modeSelect = Screen(canvasGo, "ModeSelect");
		GameObject levelSelect = Screen(canvasGo, "LevelSelect");
		GameObject stageSelect = Screen(canvasGo, "StageSelect");
		GameObject stageInfo = Screen(canvasGo, "StageInfo");
		GameObject stageInfo2D = Screen(canvasGo, "StageInfo2D");
		GameObject levelSelectSS = Screen(canvasGo, "LevelSelect_SummerSlam");
		GameObject stageSelectSS = Screen(canvasGo, "StageSelect_SummerSlam");
		GameObject endlessScreen = Screen(canvasGo, "StageInfo_Endless");
		GameObject endless2D = Screen(canvasGo, "StageInfo_Endless2D");
		GameObject results = Screen(canvasGo, "Results");
		GameObject levelUp = Screen(canvasGo, "LevelUp");
		GameObject pause = Screen(canvasGo, "PauseMenu");
		GameObject vs = Screen(canvasGo, "VS");
		GameObject settings = Screen(canvasGo, "Settings");
		GameObject fpp = Screen(canvasGo, "PopUp_FPP");
		GameObject lowPR = Screen(canvasGo, "Popup_LowPRSS");
		GameObject announcementsGo = Screen(canvasGo, "Announcements");
		// Tutorials is a plain container, not a panel; its panels are built near the end.
		GameObject tutorials = Go("Tutorials", canvasGo, true);

		// Shop, store and popup screens live on the character-select canvas.
		GameObject charSelect = Screen(charCanvasGo, "CharacterSelect");
		GameObject charSelect3D = Screen(charCanvasGo, "CharacterSelect3D");
		GameObject bitboxStore = Screen(charCanvasGo, "BitboxStore");
		GameObject bitboxOpen = Screen(charCanvasGo, "BitboxOpen");
		GameObject coinStore = Screen(charCanvasGo, "CoinStore");
		GameObject currency = Screen(charCanvasGo, "Currency");
		GameObject popupGeneric = Screen(charCanvasGo, "Popup_Generic");
		GameObject popupConnecting = Screen(charCanvasGo, "Popup_Connecting");
		GameObject popupQuit = Screen(charCanvasGo, "Popup_Quit");

		ModeSelect modeSelectScript = Add<ModeSelect>(modeSelect);
		LevelSelect levelSelectScript = Add<LevelSelect>(levelSelect);
		StageSelect stageSelectScript = Add<StageSelect>(stageSelect);
		StageInfo stageInfoScript = Add<StageInfo>(stageInfo);
		LevelSelect_SummerSlam levelSelectSSScript = Add<LevelSelect_SummerSlam>(levelSelectSS);
		StageSelect_SummerSlam stageSelectSSScript = Add<StageSelect_SummerSlam>(stageSelectSS);
		StageInfo_Endless endlessScript = Add<StageInfo_Endless>(endlessScreen);
		Results_Screen resultsScript = Add<Results_Screen>(results);
		LevelUp_Screen levelUpScript = Add<LevelUp_Screen>(levelUp);
		PauseMenu pauseScript = Add<PauseMenu>(pause);
		VS_Screen vsScript = Add<VS_Screen>(vs);
		vsScript.animator = vs.GetComponent<Animator>();
		SettingsScreen settingsScript = Add<SettingsScreen>(settings);
		PopUp_FPP fppScript = Add<PopUp_FPP>(fpp);
		Add<CanvasGroup>(fpp);
		PanelAnnouncements announcements = Add<PanelAnnouncements>(announcementsGo);
		announcements.panelAnnounceController = announcementsGo.GetComponent<Animator>();
		CharacterSelect2D charSelectScript = Add<CharacterSelect2D>(charSelect);
		CharacterSelect3D charSelect3DScript = Add<CharacterSelect3D>(charSelect3D);
		BitboxStore bitboxStoreScript = Add<BitboxStore>(bitboxStore);
		BitboxOpen bitboxOpenScript = Add<BitboxOpen>(bitboxOpen);
		CoinStore coinStoreScript = Add<CoinStore>(coinStore);
		CoinDisplay coinDisplay = Add<CoinDisplay>(currency);
		PopUp_Generic popupGenericScript = Add<PopUp_Generic>(popupGeneric);
		Add<PopUp_Connecting>(popupConnecting);
		Popup_Quit popupQuitScript = Add<Popup_Quit>(popupQuit);
		// The panel manager is on Services and is given only the low-PR popup, under
		// PanelID.LowPRSS.
		PanelManager panelManager = Add<PanelManager>(services);
		panelManager.panels.Add(new PanelManager.PanelEntry { id = PanelID.LowPRSS, panel = lowPR.GetComponent<Panel>() });

		gameState.announcements = announcements;
		gameState.resultsScreen = resultsScript;
		gameState.vsScreen = vsScript;
		gameState.endlessModeScreen = endlessScript;

		// Announcement panels with their labels, assigned by name to PanelAnnouncements fields and
		// hidden until shown.
		foreach ((string name, string text) in new[] { ("panelWin", "YOU WIN!"), ("panelLose", "YOU LOSE!"), ("panelOut", "OUT!"), ("panelSecondServe", "SECOND SERVE"), ("panelAce", "ACE!") })
		{
			GameObject p = Go(name, announcementsGo, true);
			Label(p, "Label", text);
			typeof(PanelAnnouncements).GetField(name).SetValue(announcements, p);
			p.SetActive(false);
		}

		// ---- HUD and pause
		hudScript.pauseButton = Button(hud, "PauseButton", null, () => hudScript.pauseButtonPanelNotifier.TransitionAll(), pauseScript.OnPauseButtonPressed);
		hudScript.pauseButtonPanelNotifier = Notifier(hudScript.pauseButton, (pauseScript, "On"));
		Label(pause, "Title", "PAUSED");
		// Resume unpauses before hiding the panel; Restart also unpauses before restarting.
		Button(pause, "Resume", "RESUME", pauseScript.OnUpause, Hide(pauseScript));
		Button(pause, "Restart", "RESTART", pauseScript.OnUpause, pauseScript.RestartPressed, Hide(pauseScript));
		Button(pause, "Exit", "EXIT", pauseScript.ExitPressed, Hide(pauseScript));

		// ---- title
		mainMenuScript.playButton = Button(mainMenu, "Play", "TAP TO PLAY", mainMenuScript.SplashScreen_PlayButtonPressed);
		Add<PlayAudio>(mainMenuScript.playButton);
		Add<StopAudio>(mainMenuScript.playButton);
		Notifier(mainMenuScript.playButton, (mainMenuScript, "Off"), (modeSelectScript, "On"), (coinDisplay, "On"));
		Button(mainMenu, "Quit", null, mainMenuScript.ShowExitPopup);
		Button(mainMenu, "SettingsButton", "SETTINGS", Show(settingsScript));

		// ---- mode select
		Button(modeSelect, "Challenge", "CHALLENGE", modeSelectScript.Hide, Show(levelSelectScript));
		// Created with no handlers because the check needs the notifier attached to this same
		// button; OnClick then replaces the empty list.
		GameObject ssButton = Button(modeSelect, "SummerSlam", "SUMMER SLAM");
		PanelNotifier ssNotifier = Notifier(ssButton, (modeSelectScript, "Off"), (levelSelectSSScript, "On"));
		// The button shows no screen itself; the Summer Slam screen's minimum-PR check receives
		// the notifier.
		OnClick(ssButton, () => levelSelectSSScript.CheckForMinPR(ssNotifier));
		// Locked and unlocked endless nodes sit side by side; only the unlocked one holds a
		// pressable button.
		modeSelectScript.endlessModeLocked = Go("endlessModeLocked", modeSelect, true);
		Label(modeSelectScript.endlessModeLocked, "Label", "ENDLESS");
		modeSelectScript.endlessModeUnlocked = Go("endlessModeUnlocked", modeSelect, true);
		EndlessModeButton endlessButton = Add<EndlessModeButton>(Button(modeSelectScript.endlessModeUnlocked, "Endless", "ENDLESS"));
		endlessButton.stageInfoScreen = endlessScript;
		// Replaces the empty handler list made by Button with hiding the mode select and starting
		// endless play.
		OnClick(endlessButton.gameObject, modeSelectScript.Hide, endlessButton.OnPlayPressed);
		// Shop hides the mode select, shows both character-select screens, initialises the 2D one
		// and runs the camera move, in that order.
		Button(modeSelect, "Shop", "SHOP", modeSelectScript.Hide, Show(charSelect3DScript), Show(charSelectScript), charSelectScript.Initialise, actionCamera.PlayTitleToCharacterSelect);
		Button(modeSelect, "BitBox", "BITBOX", modeSelectScript.Hide, Show(bitboxStoreScript), bitboxStoreScript.Initialise);
		Button(modeSelect, "SettingsButton", "SETTINGS", Show(settingsScript));
		Button(modeSelect, "Quit", null, modeSelectScript.ShowExitPopup);
		modeSelectScript.fppButton = Button(modeSelect, "Offer", "LIMITED OFFER", modeSelectScript.OnFppButtonPressed);
		modeSelectScript.fppCountdownText = Add<Text>(modeSelectScript.fppButton, "Countdown");
		modeSelectScript.fppDisplay = fppScript;
		ModeSelect_CharacterDisplay characterDisplay = Add<ModeSelect_CharacterDisplay>(Go("SelectedCharacter", modeSelect, true));

		// ---- settings, quit, offer, generic popups
		Label(settings, "Title", "SETTINGS");
		Label(settings, "LanguageLabel", "LANGUAGE");
		// The language value text is registered with localisation as its only language display.
		localisation.languageTexts = new[] { Add<Text>(settings, "LanguageValue") };
		Button(settings, "Language", null, settingsScript.OnLanguageSelectPressed);
		Button(settings, "Privacy", "PRIVACY POLICY", settingsScript.OnPrivacyButtonPressed);
		Button(settings, "Restore", "RESTORE PURCHASES", settingsScript.OnRestoreTransactionsPressed);
		Button(settings, "Back", "BACK", Hide(settingsScript));
		Label(popupQuit, "Title", "QUIT GAME?");
		Button(popupQuit, "Yes", "YES", popupQuitScript.Quit);
		Button(popupQuit, "No", "NO", popupQuitScript.Close);
		Label(fpp, "Title", "LIMITED OFFER");
		fppScript.countdownText = Add<Text>(fpp, "Countdown");
		Button(fpp, "Buy", "BUY", fppScript.OnBuyButtonPressed);
		Button(fpp, "Exit", "EXIT", fppScript.OnExitButtonPressed);
		// The OK button is built without a label, so its Text is added here and kept as
		// buttonText.
		popupGenericScript.buttonText = Add<Text>(Button(popupGeneric, "OK", null, popupGenericScript.Close), "Label");
		Label(popupConnecting, "Label", "...");
		Label(lowPR, "Label", "PR TOO LOW");
		Button(lowPR, "OK", "OK", Hide(lowPR.GetComponent<Panel>()));

		// ---- level, stage and stage info (challenge and Summer Slam)
		levelSelectScript.seriesHandler = SeriesButtons(levelSelect, 3, false, levelSelectScript, stageSelectScript, levelSelectScript.OnSeriesSelected, modeSelectScript);
		levelSelectScript.stageSelect = stageSelectScript;
		levelSelectSSScript.seriesHandler = SeriesButtons(levelSelectSS, 2, true, levelSelectSSScript, stageSelectSSScript, levelSelectSSScript.OnSeriesSelected, modeSelectScript);
		levelSelectSSScript.stageSelect = stageSelectSSScript;
		stageSelectScript.stageHandler = StageButtons(stageSelect, stageSelectScript.Hide, stageSelectScript.OnStageSelected, levelSelectScript);
		stageSelectSSScript.stageHandler = StageButtons(stageSelectSS, stageSelectSSScript.Hide, stageSelectSSScript.OnStageSelected, levelSelectSSScript);
		// Both stage selects share one stage info screen, one endless screen and one offer popup.
		stageSelectScript.stageInfoScreen = stageSelectSSScript.stageInfoScreen = stageInfoScript;
		stageSelectScript.endlessMode = stageSelectSSScript.endlessMode = endlessScript;
		stageSelectScript.fpp = stageSelectSSScript.fpp = fppScript;
		stageInfoScript.stageInfo2D = stageInfo2D;
		stageInfoScript.playButton = Button(stageInfo2D, "Play", "PLAY", stageInfoScript.OnPlayPressed);
		Add<PlayAudio>(stageInfoScript.playButton);
		Add<StopAudio>(stageInfoScript.playButton);
		// The play notifier turns off the stage info panels and the coin display; the button's
		// handler starts play.
		Notifier(stageInfoScript.playButton, (stageInfoScript, "Off"), (stageInfo2D.GetComponent<Panel>(), "Off"), (coinDisplay, "Off"));
		// isSummerSlam is read at click time, so Back uses whichever mode the info screen last
		// showed.
		Button(stageInfo2D, "Back", "BACK", () => stageInfoScript.OnBackPressed(stageInfoScript.isSummerSlam));

		// ---- endless ladder
		endlessScript.stageInfo2D = endless2D;
		endlessScript.characterSelect2D = charSelectScript;
		endlessScript.characterSelect3D = charSelect3DScript;
		endlessScript.coinStore = coinStoreScript;
		endlessScript.coinDisplay = coinDisplay;
		endlessScript.fpp = fppScript;
		// The ladder scrolls vertically only; entries are built from the LadderEntry prefab into
		// its Content node.
		ScrollRect ladder = Add<ScrollRect>(endlessScreen, "Ladder");
		ladder.horizontal = false;
		ladder.content = Go("Content", ladder.gameObject, true).GetComponent<RectTransform>();
		endlessScript.scrollViewContentNode = ladder.content.gameObject;
		endlessScript.matchInfoPrefab = Prefab("LadderEntry");
		endlessScript.matchInfoPrefab.AddComponent<RectTransform>();
		Add<StageInfo_Endless_ScrollViewEntry>(endlessScript.matchInfoPrefab);
		endlessScript.playButton = Button(endless2D, "Play", "PLAY", endlessScript.OnPlayButtonPressed);
		endlessScript.backButton = Button(endless2D, "Back", "BACK", endlessScript.OnBackButtonPressed);
		endlessScript.retryButton = Button(endless2D, "Retry", "RETRY", endlessScript.OnRetryButtonPressed);
		// The retry cost Text sits inside the retry button.
		endlessScript.retryButtonCostText = Add<Text>(endlessScript.retryButton, "Cost");
		endlessScript.exitButton = Button(endless2D, "Exit", "EXIT", endlessScript.OnExitButtonPressed);
		endlessScript.watchAdButton = Button(endless2D, "WatchVideo", "WATCH VIDEO", endlessScript.OnWatchAdButtonPressed);
		Button(endless2D, "ChangeCharacter", "CHARACTERS", endlessScript.OnChangeCharacterButtonPressed);

		// ---- match screens
		vsScript.playerName = Add<Text>(vs, "playerName");
		Label(vs, "Label", "VS");
		resultsScript.bitboxOpen = bitboxOpenScript;
		resultsScript.characterSelect = charSelectScript;
		resultsScript.characterSelect3D = charSelect3DScript;
		resultsScript.levelUpScreen = levelUpScript;
		// The win and lose parts the results animator shows by turns (each Text field is in one of them).
		GameObject winPart = Go("Win", results, true), losePart = Go("Lose", results, true);
		// Every public Text field of Results_Screen gets a child Text named after the field: under
		// Win if the name starts with 'win', otherwise under Lose.
		foreach (FieldInfo f in typeof(Results_Screen).GetFields().Where(f => f.FieldType == typeof(Text))) f.SetValue(resultsScript, Add<Text>(f.Name.StartsWith("win") ? winPart : losePart, f.Name));
		Animator resultsAnimator = results.GetComponent<Animator>();
		// Win and Lose each show their part and hide the other, through the first action of the
		// clip entry.
		resultsAnimator.clips["Win"] = (() => { winPart.SetActive(true); losePart.SetActive(false); }, null);
		resultsAnimator.clips["Lose"] = (() => { winPart.SetActive(false); losePart.SetActive(true); }, null);
		resultsAnimator.clips["Win_Off"] = (() => winPart.SetActive(false), null);
		// Off_Idle deactivates the whole results screen.
		resultsAnimator.clips["Off_Idle"] = (() => results.SetActive(false), null);
		// Next plays Win_Off, which hides the win part, before the results script moves on.
		resultsScript.nextButton = Button(winPart, "Next", "NEXT", () => resultsAnimator.Play("Win_Off"), resultsScript.NextPressed);
		resultsScript.continueButton = Button(results, "Continue", "CONTINUE", resultsScript.ExitPressed);
		resultsScript.loseButtonRestart = Button(losePart, "Restart", "RESTART", resultsScript.RestartPressed, Hide(resultsScript));
		resultsScript.loseButtonExit = Button(losePart, "Exit", "EXIT", resultsScript.ExitPressed_LoseScreen);
		resultsScript.loseButtonContinue = Button(losePart, "ContinueEndless", "CONTINUE", resultsScript.ExitPressed);
		resultsScript.claimPrizeNode = Go("claimPrizeNode", results, true);
		Add<Animator>(resultsScript.claimPrizeNode);
		Button(resultsScript.claimPrizeNode, "ClaimPrize", "CLAIM PRIZE", resultsScript.ClaimPrizePressed);
		resultsScript.claimPrizeNode.SetActive(false);
		LevelUp_ProgressBar expBar = Add<LevelUp_ProgressBar>(results, "ExpBar");
		resultsScript.progressBarExp = expBar;
		BitBox_ProgressBar coinBar = Add<BitBox_ProgressBar>(results, "CoinBar");
		// The three costs are ints copied from the bitbox store at build time, in common, rare,
		// epic order, so later changes to the store's fields do not reach this list.
		coinBar.bitboxUnlockCosts = new List<int> { bitboxStoreScript.commonPurchaseCost, bitboxStoreScript.rarePurchaseCost, bitboxStoreScript.epicPurchaseCost };
		// Three bars, each with a fill image and a text.
		coinBar.barData = Enumerable.Range(0, 3).Select(i => { GameObject bar = Go("Bar" + i, coinBar.gameObject, true); return new BitBox_ProgressBar.BarData { parentNode = bar, fillImage = Add<Image>(bar, "fillImage"), barText = Add<Text>(bar, "barText") }; }).ToList();
		resultsScript.progressBarCoins = coinBar;
		BitBox_UnlockPanel unlockPanel = Add<BitBox_UnlockPanel>(results, "BitboxUnlock");
		unlockPanel.bitBoxOpen = bitboxOpenScript;
		unlockPanel.bitBoxStore = bitboxStoreScript;
		unlockPanel.resultsScreen = resultsScript;
		// One node per quality, each holding an OpenBitBox button; all three call the same
		// UnlockPressed.
		unlockPanel.qualityNodes = new[] { "Common", "Rare", "Epic" }.Select(q => { GameObject n = Go(q, unlockPanel.gameObject, true); Button(n, "OpenBitBox", q.ToUpperInvariant() + " BITBOX", unlockPanel.UnlockPressed); return n; }).ToList();
		resultsScript.bitboxUnlockPanel = unlockPanel;
		resultsScript.watchVideoUnlocked = Go("watchVideoUnlocked", results, true);
		Button(resultsScript.watchVideoUnlocked, "WatchVideo", "WATCH VIDEO", resultsScript.WatchAdvertisement);
		resultsScript.watchVideoLocked = Go("watchVideoLocked", results, true);
		resultsScript.bitboxUnlockPanelLocked = Go("bitboxUnlockPanelLocked", results, true);
		resultsScript.loseButtonRestartCoins = Go("loseButtonRestartCoins", losePart, true);
		// Shown by the results code when their turn comes.
		foreach (GameObject go in new[] { resultsScript.loseButtonRestart, resultsScript.loseButtonExit, resultsScript.loseButtonContinue, resultsScript.loseButtonRestartCoins, unlockPanel.gameObject, resultsScript.bitboxUnlockPanelLocked, resultsScript.watchVideoUnlocked, resultsScript.watchVideoLocked }) go.SetActive(false);
		levelUpScript.characterHolder = Go("characterHolder", levelUp, true);
		Label(levelUp, "Title", "LEVEL UP!");
		Button(levelUp, "Continue", "CONTINUE", levelUpScript.Close);

		// ---- shop
		charSelectScript.characterSelect3D = charSelect3DScript;
		charSelectScript.modeSelect = modeSelectScript;
		charSelectScript.stageInfoEndless = endlessScript;
		charSelectScript.resultsScreen = resultsScript;
		charSelectScript.coinStore = coinStoreScript;
		charSelectScript.coinDisplay = coinDisplay;
		charSelectScript.canvas = charCanvas;
		// Tile size runs from 0.6 at time 0 to 1 at time 1.
		charSelectScript.carouselItemSize = Curve(0f, 0.6f, 1f, 1f);
		ScrollRect carousel = Add<ScrollRect>(charSelect, "Carousel");
		((RectTransform)carousel.transform).sizeDelta = new Vector2(1920f, 400f);
		carousel.vertical = false;
		// The padding is half the carousel's 1920 width.
		carousel.padding = 960f;
		carousel.content = Go("carouselNode", carousel.gameObject, true).GetComponent<RectTransform>();
		charSelectScript.scrollRect = carousel;
		charSelectScript.carouselNode = carousel.content.gameObject;
		charSelectScript.carouselCharacterItemPrefab = CarouselItemPrefab("CharacterTile");
		charSelectScript.carouselRacketItemPrefab = CarouselItemPrefab("RacketTile");
		charSelectScript.carouselHatItemPrefab = CarouselItemPrefab("HatTile");
		charSelectScript.carouselNullItemPrefab = CarouselItemPrefab("NoHatTile");
		// Each tab has an on button and an off button, and both call the same handler.
		charSelectScript.buttonOnCharacter = Button(charSelect, "Characters", "CHARACTERS", charSelectScript.OnCharacterButtonPressed);
		charSelectScript.buttonOffCharacter = Button(charSelect, "CharactersTab", "CHARACTERS", charSelectScript.OnCharacterButtonPressed);
		charSelectScript.buttonOnRacket = Button(charSelect, "Rackets", "RACKETS", charSelectScript.OnRacketButtonPressed);
		charSelectScript.buttonOffRacket = Button(charSelect, "RacketsTab", "RACKETS", charSelectScript.OnRacketButtonPressed);
		charSelectScript.buttonOnHat = Button(charSelect, "Hats", "HATS", charSelectScript.OnHatButtonPressed);
		charSelectScript.buttonOffHat = Button(charSelect, "HatsTab", "HATS", charSelectScript.OnHatButtonPressed);
		charSelectScript.buyButton = Button(charSelect, "Buy", null, charSelectScript.OnBuyPressed);
		charSelectScript.buyButtonText = Add<Text>(charSelectScript.buyButton, "Price");
		charSelectScript.equipButton = Button(charSelect, "Equip", "EQUIP", charSelectScript.OnEquipPressed);
		// Equipped is given no handlers, so pressing it runs nothing.
		charSelectScript.isEquippedButton = Button(charSelect, "Equipped", "EQUIPPED");
		Button(charSelect, "Back", "BACK", charSelectScript.OnBackButtonPressed);
		// Quality label nodes are assigned to CharacterSelect2D fields of the same names through
		// reflection.
		foreach ((string field, string text) in new[] { ("qualityCommon", "COMMON"), ("qualityRare", "RARE"), ("qualityEpic", "EPIC") })
		{
			GameObject q = Go(field, charSelect, true);
			Label(q, "Label", text);
			typeof(CharacterSelect2D).GetField(field).SetValue(charSelectScript, q);
		}
		bitboxStoreScript.bitboxOpen = bitboxOpenScript;
		bitboxStoreScript.coinStore = coinStoreScript;
		bitboxStoreScript.coinDisplay = coinDisplay;
		// The store keeps the Button components rather than their objects; the price texts are
		// added inside each button.
		bitboxStoreScript.commonButton = Button(bitboxStore, "Common", "COMMON", bitboxStoreScript.BuyCommon).GetComponent<Button>();
		bitboxStoreScript.rareButton = Button(bitboxStore, "Rare", "RARE", bitboxStoreScript.BuyRare).GetComponent<Button>();
		bitboxStoreScript.epicButton = Button(bitboxStore, "Epic", "EPIC", bitboxStoreScript.BuyEpic).GetComponent<Button>();
		bitboxStoreScript.commonButtonText = Add<Text>(bitboxStoreScript.commonButton.gameObject, "Price");
		bitboxStoreScript.rareButtonText = Add<Text>(bitboxStoreScript.rareButton.gameObject, "Price");
		bitboxStoreScript.epicButtonText = Add<Text>(bitboxStoreScript.epicButton.gameObject, "Price");
		Button(bitboxStore, "Back", "BACK", Hide(bitboxStoreScript), Show(modeSelectScript));
		// One logo camera is shared by the bitbox opening screen and the action camera.
		bitboxOpenScript.logoCamera = actionCamera.logoCamera = Go("LogoCamera", cameras);
		// The On clip's second action deactivates the opening screen and then calls Sweet.
		bitboxOpen.GetComponent<Animator>().clips["On"] = (null, () => { bitboxOpen.SetActive(false); bitboxOpenScript.Sweet(); });
		Add<Camera>(actionCamera.logoCamera);
		coinStoreScript.coinDisplay = coinDisplay;
		coinStoreScript.characterSelect = charSelectScript;
		coinStoreScript.watchAdButton = Button(coinStore, "WatchVideo", "WATCH VIDEO", coinStoreScript.WatchAdButtonPressed);
		coinStoreScript.buttons = new List<CoinStore.IAPButton>();
		// index is a fresh local on each pass, so pack k calls OnIAPButtonPressed(k). Its id and
		// coin count go in entry k of the buttons list.
		foreach ((string id, int coins) in new[] { ("Coin_800", 800), ("Coins_5000", 5000), ("Coins_12000", 12000), ("Coins_25000", 25000), ("Coins_65000", 65000) })
		{
			int index = coinStoreScript.buttons.Count;
			GameObject pack = Button(coinStore, "Pack" + index, null, () => coinStoreScript.OnIAPButtonPressed(index));
			coinStoreScript.buttons.Add(new CoinStore.IAPButton { iapPurchaseID = id, coinsAwarded = coins, textPurchasePrice = Add<Text>(pack, "Price"), textCoinsAwarded = Add<Text>(pack, "Coins") });
		}
		Button(coinStore, "Close", "BACK", coinStoreScript.OnExitCoinStore, Hide(coinStoreScript));
		coinDisplay.characterSelect2D = charSelectScript;
		// The coin button enters the store through the coin display, then shows the coin store
		// panel.
		coinDisplay.button = Button(currency, "CoinButton", null, coinDisplay.OnEnterCoinStore, Show(coinStoreScript)).GetComponent<Button>();

		// ---- tutorials
		TutorialScreens tutorialScript = Add<TutorialScreens>(tutorials);
		tutorialScript.stageSelect = stageSelectScript;
		tutorialScript.endless = endlessScript;
		// One panel per public GameObject field of TutorialScreens except characterHolder, named
		// after its field. Every panel but popup gets a label and an OK button, and rateUs also
		// gets a Rate button.
		foreach (FieldInfo f in typeof(TutorialScreens).GetFields().Where(f => f.FieldType == typeof(GameObject) && f.Name != "characterHolder"))
		{
			GameObject panel = Screen(tutorials, f.Name);
			f.SetValue(tutorialScript, panel);
			if (f.Name == "popup") continue;
			Add<Text>(panel, "Label").text = f.Name;
			Button(panel, "OK", "OK", Hide(panel.GetComponent<Panel>()), tutorialScript.OnOkayButtonPressed);
			if (f.Name == "rateUs") Button(panel, "Rate", "RATE US", Add<RateUs>(panel).OpenAppStore, Hide(panel.GetComponent<Panel>()));
		}
		// Depends on the loop above having filled the popup and endlessOpponent fields.
		tutorialScript.popupText = Add<Text>(tutorialScript.popup, "Text");
		Add<LocalisationStringFinder>(tutorialScript.popupText.gameObject);
		tutorialScript.characterHolder = Go("characterHolder", tutorialScript.endlessOpponent, true);

		// ---------------------------------------------------------------- the store, last
		StandInStore.Prices = new Dictionary<string, decimal>
		{
			{ "coin_800", 0.99m }, { "coins_5000", 4.99m }, { "coins_12000", 9.99m }, { "coins_25000", 19.99m }, { "coins_65000", 49.99m }, { "fpp", 2.99m },
		};
		// The purchase handler is added after the price table is set.
		Add<PurchaseHandler>(services);

		// Runs after all wiring, so only fields still unset get defaults. It keeps passing over
		// the objects until no new game component turns up, because placeholders can add objects
		// and components.
		FillAll();
		// The default light and fog entries are for no court (None in the inspector), not a placeholder.
		fog.lightData[0].courtPrefab = keylight.lightData[0].courtPrefab = null;
	}
}
