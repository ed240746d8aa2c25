/*
 * Drives a carousel-based shop and equip screen for characters, rackets and hats, with a 3D
 * preview kept in step. The screen builds every carousel item once, keeps unused ones under a
 * hidden inactive container, and reparents one category at a time into the scrolling carousel
 * node. Each frame, every visible item scales its model by its distance from the viewport centre.
 * The item straddling the centre pushes its data into the screen, which updates the preview, the
 * stored selection, the texts and the buy buttons. Awake must run before Initialise, and the
 * one-time build is guarded by hasLoaded so reopening the screen reuses the same items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PigeonCoopToolkit.Effects.Trails;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One carousel entry. Items built by the screen carry exactly one of character, racket or hat
/// data; the "no hat" entry carries none and is flagged with isNullItem.
/// </summary>
public class CharacterSelect_CarouselItem : MonoBehaviour
{
	public GameObject characterHolder;
	public GameObject notificationIcon;

	[HideInInspector]
	public GameData.CharacterData currentCharacter;
	[HideInInspector]
	public GameData.RacketData currentRacket;
	[HideInInspector]
	public GameData.HatData currentHat;
	[HideInInspector]
	public CharacterSelect2D characterSelectScreen;
	[HideInInspector]
	public bool isNullItem = false;

	private RectTransform rectTransform;
	/// <summary>
	/// Holder scale captured at Start. Each frame multiplies this baseline rather than the current
	/// scale, so scaling never compounds.
	/// </summary>
	private Vector3 localScale;

	/// <summary>
	/// Original materials of the spawned model, passed by ref so the helper may assign them.
	/// SetLockedState needs them to swap to the locked look and back.
	/// </summary>
	private Dictionary<MeshRenderer, Material[]> originalMaterials;
	private Dictionary<SkinnedMeshRenderer, Material[]> originalMaterialsSkinned;

	// Use this for initialization
	void Start()
	{
		rectTransform = GetComponent<RectTransform>();
		// Starts hidden; the screen's snap coroutines decide later whether each item shows its
		// unlock notification.
		if (notificationIcon != null) notificationIcon.SetActive(false);
		if (characterHolder != null) localScale = characterHolder.transform.localScale;
	}

	// Update is called once per frame
	void Update()
	{
		// Corners come back as bottom-left, top-left, top-right, bottom-right, so indices 0 and 3
		// give the item's left and right edges. These are mapped to viewport x, which runs from 0
		// to 1.
		var worldCorners = new Vector3[4];
		rectTransform.GetWorldCorners(worldCorners);
		var canvasPositionLeft = characterSelectScreen.canvas.worldCamera.WorldToViewportPoint(worldCorners[0]);
		var canvasPositionRight = characterSelectScreen.canvas.worldCamera.WorldToViewportPoint(worldCorners[3]);
		var canvasPositionMiddle = 0.5f * (canvasPositionLeft + canvasPositionRight);
		var distanceFromMiddle = Mathf.Abs(canvasPositionMiddle.x - 0.5f);
		float maxDistance = characterSelectScreen.carouselItemMaxDistanceFromCentre;
		// Example: edges at 0.6 and 0.8 give a middle of 0.7 and a distance of 0.2. With
		// maxDistance 0.5 this becomes 1 - 0.2/0.5 = 0.6. The value is 1 at dead centre and 0 at
		// or beyond maxDistance, and the curve then maps it to the actual scale.
		float normalisedCarouselScale = 1 - Mathf.Clamp(distanceFromMiddle, 0, maxDistance) / maxDistance;
		float actualScale = characterSelectScreen.carouselItemSize.Evaluate(normalisedCarouselScale);
		if (characterHolder != null)
		{
			characterHolder.transform.localScale = localScale * actualScale;
		}

		// if this item is in the middle
		if (canvasPositionLeft.x <= 0.5f && canvasPositionRight.x >= 0.5f)
		{
			// Runs every frame while the item covers the centre line, so the setters on the screen
			// are re-applied each frame; SetCurrentCarouselItem does its own change detection.
			if (currentCharacter != null) characterSelectScreen.SetCharacter(currentCharacter);
			if (currentRacket != null) characterSelectScreen.SetRacket(currentRacket);
			if (currentHat != null) characterSelectScreen.SetHat(currentHat);
			// The null entry stands for "no hat", so centring it clears the hat and selects the
			// none identifier.
			if (isNullItem) characterSelectScreen.SetHat(null);
			characterSelectScreen.SetCurrentCarouselItem(this);
		}
	}

	/// <summary>
	/// A null argument returns early, which lets AddCarouselItem call all three setters and leave
	/// the two irrelevant ones as no-ops. The object name becomes the identifier and is later sent
	/// in the analytics events.
	/// </summary>
	public void SetCharacterData(GameData.CharacterData data)
	{
		if (data == null) return;
		currentCharacter = data;
		name = data.identifier;
		GameObject newCharacter = AddItem(data.prefab);
		CacheMaterials(newCharacter);
	}

	public void SetRacketData(GameData.RacketData data)
	{
		if (data == null) return;
		currentRacket = data;
		name = data.identifier;
		GameObject newRacket = AddItem(data.prefab);
		CacheMaterials(newRacket);
	}

	public void SetHatData(GameData.HatData data)
	{
		if (data == null) return;
		currentHat = data;
		name = data.identifier;
		// Hats are placed through the hat UI helper rather than AddItem, but their materials are
		// still cached so they can be shown locked.
		GameObject newRacket = TennisUtils.AddHatToUI(data, characterHolder, true);
		CacheMaterials(newRacket);
	}

	/// <summary>
	/// Parents the copy with worldPositionStays false so it takes the holder's local space, and
	/// copies the holder's layer. It then turns off all trails and hides all particle objects,
	/// including inactive children, so the preview stays static.
	/// </summary>
	private GameObject AddItem(GameObject prefab)
	{
		GameObject newItem = GameObject.Instantiate(prefab);
		newItem.transform.SetParent(characterHolder.transform, false);
		UnityUtil.SetLayerRecursive(newItem, characterHolder);

		var trailRenderers = newItem.GetComponentsInChildren<TrailRenderer_Base>(true);
		foreach (var trailRenderer in trailRenderers)
		{
			trailRenderer.enabled = false;
		}

		var particleEffects = newItem.GetComponentsInChildren<ParticleSystem>(true);
		foreach (var particle in particleEffects)
		{
			particle.gameObject.SetActive(false);
		}

		return newItem;
	}

	/// <summary>
	/// Relies on CacheMaterials having run during the Set*Data call, because the cached originals
	/// are what get restored on unlock.
	/// </summary>
	public void SetLockedState(bool locked)
	{
		TennisUtils.SetLockedMaterials(locked, originalMaterials, originalMaterialsSkinned, characterSelectScreen.lockedCharacterMaterial, characterSelectScreen.lockedCharacterShader_Texture);
	}

	/// <summary>
	/// Checks character, then racket, then hat. The null item has none of them and so is never
	/// locked.
	/// </summary>
	public bool IsLocked()
	{
		if (currentCharacter != null) return !GameData.IsCharacterUnlocked(currentCharacter.identifier);
		if (currentRacket != null) return !GameData.IsRacketUnlocked(currentRacket.identifier);
		if (currentHat != null) return !GameData.IsHatUnlocked(currentHat.identifier);
		return false;
	}

	private void CacheMaterials(GameObject go)
	{
		TennisUtils.CacheMaterials(go, ref originalMaterials, ref originalMaterialsSkinned);
	}
}

/// <summary>
/// Screen controller that owns the carousel lists, the current selection display, the purchase flow
/// and the navigation back to whichever screen opened it.
/// </summary>
public class CharacterSelect2D : MonoBehaviour
{
	public bool autoEquipItems = true;
	public Material lockedCharacterMaterial;
	public Shader lockedCharacterShader_Texture;
	public Canvas canvas;

	[Header("UI Screens")]
	public CharacterSelect3D characterSelect3D;
	public ModeSelect modeSelect;
	public StageInfo_Endless stageInfoEndless;
	public Results_Screen resultsScreen;
	public CoinStore coinStore;
	public CoinDisplay coinDisplay;

	[Header("Carousel")]
	public Scrollbar scrollbar;
	public ScrollRect scrollRect;
	public float maxScrollVelocityForCharacterSFXPlayback;
	public GameObject carouselCharacterItemPrefab;
	public GameObject carouselRacketItemPrefab;
	public GameObject carouselHatItemPrefab;
	public GameObject carouselNullItemPrefab;
	public GameObject tutorialArrow;
	public Sprite hatSprite;
	public Sprite charSprite;
	public Sprite racketSprite;
	public Image PRspriteholder;
	public GameObject carouselNode;
	public AnimationCurve carouselItemSize;
	public float carouselItemMaxDistanceFromCentre = 0.5f;

	[Header("UI Elements")]
	public Text nameText;
	public Text prTextTotal;
	public Text prTextItem;
	public Text prTextItemChange;
	public Image prArrowItem;
	public Text expText;
	public Text levelText;
	public GameObject qualityCommon;
	public GameObject qualityRare;
	public GameObject qualityEpic;

	[Header("Category Buttons")]
	public GameObject buttonOnCharacter;
	public GameObject buttonOffCharacter;
	public GameObject buttonOnRacket;
	public GameObject buttonOffRacket;
	public GameObject buttonOnHat;
	public GameObject buttonOffHat;
	public GameObject categoryNotificationCharacter;
	public GameObject categoryNotificationRacket;
	public GameObject categoryNotificationHat;

	[Header("Purchase Buttons")]
	public GameObject buyButton;
	public GameObject equipButton;
	public GameObject isEquippedButton;
	public Text buyButtonText;

	private List<CharacterSelect_CarouselItem> characterCarouselItems;
	private List<CharacterSelect_CarouselItem> racketCarouselItems;
	private List<CharacterSelect_CarouselItem> hatCarouselItems;
	private CharacterSelect_CarouselItem nullCarouselItem;
	/// <summary>
	/// Refers to one of the three item lists itself, not a copy. Initialise compares it by
	/// reference to decide whether the null hat entry belongs in the carousel.
	/// </summary>
	private List<CharacterSelect_CarouselItem> lastItemsSelected;
	private GameObject carouselItemContainer;
	/// <summary>
	/// The item last reported as centred, which the PR text, the buy buttons, Buy and Equip all act
	/// on. One-time init seeds it with the first character.
	/// </summary>
	private CharacterSelect_CarouselItem currentCarouselItem;
	/// <summary>
	/// Set when the centred item changes to a character. It is cleared once that character's voice
	/// clip has played at a slow enough scroll speed.
	/// </summary>
	private bool needsCharacterSelectionSFXPlayback = false;
	[HideInInspector]
	public bool shouldReturnToEndlessMode = false;
	[HideInInspector]
	public bool shouldReturnToResultsScreen = false;
	private bool hasLoaded;

	/// <summary>
	/// Clears whatever sits under the carousel node and creates the parking container. Because the
	/// container is inactive, parked items keep their state but stop updating.
	/// </summary>
	public void Awake()
	{
		UnityUtil.DestroyAllChildren(carouselNode);
		carouselItemContainer = new GameObject("carousel_container");
		carouselItemContainer.transform.SetParent(transform, false);
		carouselItemContainer.SetActive(false);

		characterCarouselItems = new List<CharacterSelect_CarouselItem>();
		racketCarouselItems = new List<CharacterSelect_CarouselItem>();
		hatCarouselItems = new List<CharacterSelect_CarouselItem>();
	}

	/// <summary>
	/// The three lists must be filled before characterCarouselItems[0] is read, so at least one
	/// character must exist. The null item is parked like the others until the hat category adds
	/// it.
	/// </summary>
	void PerformOneTimeInitialisation()
	{
		if (hasLoaded) return;

		InitialiseCharacterCarouselItems();
		InitialiseRacketCarouselItems();
		InitialiseHatCarouselItems();
		var nullCarouselItemGO = (GameObject)Instantiate(carouselNullItemPrefab);
		nullCarouselItem = nullCarouselItemGO.GetComponent<CharacterSelect_CarouselItem>();
		nullCarouselItem.transform.SetParent(carouselItemContainer.transform, false);
		nullCarouselItem.characterSelectScreen = this;
		nullCarouselItem.isNullItem = true;

		// this sets the placement order for the carousel
		lastItemsSelected = characterCarouselItems;
		currentCarouselItem = characterCarouselItems[0];

		characterSelect3D.PerformOneTimeInitialisation();

		hasLoaded = true;
	}

	public void Initialise()
	{
		PerformOneTimeInitialisation();

		this.gameObject.SetActive(true);
		carouselNode.SetActive(true);
		PRspriteholder.sprite = charSprite;

		var character = GameData.SelectedCharacter();
		nameText.text = character.name.ToUpper();
		SetQualityText(character.quality);
		SetPRText();
		SetLevelText();

		// Restores the previously shown category and refreshes lock states. The call to
		// OnCharacterButtonPressed below then switches the view to characters.
		SetCarouselItems(lastItemsSelected, lastItemsSelected == hatCarouselItems);
		UpdateBuyButtons();

		characterSelect3D.SetCharacter(GameData.SelectedCharacter(), false);
		characterSelect3D.SetRacket(GameData.SelectedRacket(), false);
		characterSelect3D.SetHat(GameData.SelectedHat(), false);

		categoryNotificationCharacter.SetActive(GameData.ShouldShowNotificationForCharacterCategory());
		categoryNotificationRacket.SetActive(GameData.ShouldShowNotificationForRacketCategory());
		categoryNotificationHat.SetActive(GameData.ShouldShowNotificationForHatCategory());

		OnCharacterButtonPressed();

		shouldReturnToEndlessMode = false;
	}

	/// <summary>
	/// 0, 1 and 2 show common, rare and epic. Any other value, such as the -1 used for "no hat",
	/// hides all three.
	/// </summary>
	void SetQualityText(int quality)
	{
		qualityCommon.SetActive(quality == 0);
		qualityRare.SetActive(quality == 1);
		qualityEpic.SetActive(quality == 2);
	}

	/// <summary>
	/// Compares what is equipped against the centred item. A character's value is exp level plus
	/// base power; racket and hat values are their bonus power. The final branch also covers the
	/// null item and an empty hat selection, counting either as 0.
	/// </summary>
	void SetPRText()
	{
		prTextTotal.text = PlayerStats.CalcCurrentPlayerPR().ToString();

		if (currentCarouselItem.currentCharacter != null)
		{
			var character = GameData.SelectedCharacter();
			var characterToUnlock = currentCarouselItem.currentCharacter;

			SetPRItemText(GameData.GetExpLevel(character) + character.basePower, GameData.GetExpLevel(characterToUnlock) + characterToUnlock.basePower);
		}
		else if (currentCarouselItem.currentRacket != null)
		{
			SetPRItemText(GameData.SelectedRacket().bonusPower, currentCarouselItem.currentRacket.bonusPower);
		}
		else
		{
			SetPRItemText(GameData.SelectedHat() == null ? 0 : GameData.SelectedHat().bonusPower, currentCarouselItem.currentHat == null ? 0 : currentCarouselItem.currentHat.bonusPower);
		}
	}

	/// <summary>
	/// Both values are shown times ten. Example: equipped 3 and candidate 5 show "30" and "50" in
	/// green; equal values are white and a lower candidate is red.
	/// </summary>
	void SetPRItemText(int currentItemPR, int newItemPR)
	{
		currentItemPR *= 10;
		newItemPR *= 10;
		prTextItem.text = currentItemPR.ToString();
		prTextItemChange.text = newItemPR.ToString();

		prTextItemChange.color = currentItemPR == newItemPR ? Color.white : currentItemPR < newItemPR ? Color.green : Color.red;
		prArrowItem.color = currentItemPR == newItemPR ? Color.white : currentItemPR < newItemPR ? Color.green : Color.red;
	}

	/// <summary>
	/// Reads the character from the 3D preview, so callers set the preview first. The text reads
	/// "MAX" once exp reaches the quality's cap; otherwise it shows exp over the requirement for
	/// the next level.
	/// </summary>
	void SetLevelText()
	{
		var character = characterSelect3D.currentCharacter;
		var level = GameData.GetExpLevel(character);
		var exp = GameData.GetExpPoints(character);
		var expForNextLevel = GameData_ExpCurve.ExpRequiredForLevel(level + 1);
		var maxExp = GameData_ExpCurve.MaxExp(character.quality);

		expText.text = maxExp <= exp ? "MAX" : exp.ToString() + "/" + expForNextLevel;
		levelText.text = "Lvl. " + level;
	}

	/// <summary>
	/// Sends every item back to the container, including the null item, and then re-adds the wanted
	/// ones. SetParent appends each item as the last child, so the null item lands leftmost and the
	/// rest follow list order. Lock states are refreshed because purchases may have changed them.
	/// </summary>
	void SetCarouselItems(List<CharacterSelect_CarouselItem> newItems, bool addNullItem)
	{
		var oldItems = carouselNode.GetComponentsInChildren<CharacterSelect_CarouselItem>(true);
		foreach (var item in oldItems)
		{
			item.transform.SetParent(carouselItemContainer.transform, false);
		}

		if (addNullItem) nullCarouselItem.transform.SetParent(carouselNode.transform, false);

		foreach (var item in newItems)
		{
			item.transform.SetParent(carouselNode.transform, false);
			item.SetLockedState(item.IsLocked());
		}

		lastItemsSelected = newItems;
	}

	public void OnCharacterButtonPressed()
	{
		PRspriteholder.sprite = charSprite;
		SetButtonStates(true, false, false);
		SetCarouselItems(characterCarouselItems, false);
		StartCoroutine(SnapCarouselToCharacter());
	}

	/// <summary>
	/// Waits for the end of the frame so the items reparented in the same frame are in place before
	/// the scroll position is set.
	/// </summary>
	IEnumerator SnapCarouselToCharacter()
	{
		yield return new WaitForEndOfFrame();
		for (int i = 0; i < characterCarouselItems.Count; i++)
		{
			if (characterCarouselItems[i].currentCharacter == characterSelect3D.currentCharacter)
			{
				// With n items of equal width, item i is centred at (i + 0.5) / n. Example: 4
				// items and i = 1 give 0.375. Velocity is zeroed so inertia doesn't carry the
				// carousel away from the snap.
				scrollRect.normalizedPosition = new Vector2((i + 0.5f) / characterCarouselItems.Count, 0);
				scrollRect.velocity = Vector2.zero;
				currentCarouselItem = characterCarouselItems[i];
				SetCharacter(characterSelect3D.currentCharacter);
			}
			// Runs for every item, not only the matched one, so all notification icons are
			// refreshed.
			bool showUnlockNotification = GameData.ShouldShowUnlockNotificationForCharacter(characterCarouselItems[i].currentCharacter);
			characterCarouselItems[i].notificationIcon.SetActive(showUnlockNotification);
		}
	}

	public void OnRacketButtonPressed()
	{
		PRspriteholder.sprite = racketSprite;
		SetButtonStates(false, true, false);
		SetCarouselItems(racketCarouselItems, false);
		StartCoroutine(SnapCarouselToRacket());
	}

	IEnumerator SnapCarouselToRacket()
	{
		yield return new WaitForEndOfFrame();
		for (int i = 0; i < racketCarouselItems.Count; i++)
		{
			if (racketCarouselItems[i].currentRacket == characterSelect3D.currentRacket)
			{
				scrollRect.normalizedPosition = new Vector2((i + 0.5f) / racketCarouselItems.Count, 0);
				scrollRect.velocity = Vector2.zero;
				currentCarouselItem = racketCarouselItems[i];
				SetRacket(characterSelect3D.currentRacket);
			}
			bool showUnlockNotification = GameData.ShouldShowUnlockNotificationForRacket(racketCarouselItems[i].currentRacket);
			racketCarouselItems[i].notificationIcon.SetActive(showUnlockNotification);
		}
	}

	public void OnHatButtonPressed()
	{
		PRspriteholder.sprite = hatSprite;
		SetButtonStates(false, false, true);
		SetCarouselItems(hatCarouselItems, true);
		StartCoroutine(SnapCarouselToHat());
	}

	IEnumerator SnapCarouselToHat()
	{
		yield return new WaitForEndOfFrame();
		// The null entry occupies slot 0, so there are n + 1 slots. "No hat" sits at 0.5 / (n + 1)
		// and hat i at (i + 1.5) / (n + 1). Example: 3 hats and i = 0 give 1.5 / 4 = 0.375.
		if (characterSelect3D.currentHat == null)
		{
			scrollRect.normalizedPosition = new Vector2(0.5f / (hatCarouselItems.Count + 1), 0);
			scrollRect.velocity = Vector2.zero;
			currentCarouselItem = nullCarouselItem;
		}
		for (int i = 0; i < hatCarouselItems.Count; i++)
		{
			if (hatCarouselItems[i].currentHat == characterSelect3D.currentHat)
			{
				scrollRect.normalizedPosition = new Vector2((i + 1.5f) / (hatCarouselItems.Count + 1), 0);
				scrollRect.velocity = Vector2.zero;
				currentCarouselItem = hatCarouselItems[i];
				SetHat(characterSelect3D.currentHat);
			}
			// Unlike character and racket items, hat items may have no notification icon, so it is
			// checked before use.
			if (hatCarouselItems[i].notificationIcon != null)
			{
				bool showUnlockNotification = GameData.ShouldShowUnlockNotificationForHat(hatCarouselItems[i].currentHat);
				hatCarouselItems[i].notificationIcon.SetActive(showUnlockNotification);
			}
		}
	}

	/// <summary>
	/// Previews the hat at index 1, so at least two hats must exist. The snap coroutine then
	/// centres whichever hat the 3D preview reports as current.
	/// </summary>
	public void LaunchHatTutorial()
	{
		tutorialArrow.SetActive(true);
		PRspriteholder.sprite = hatSprite;
		SetButtonStates(false, false, true);
		SetCarouselItems(hatCarouselItems, true);
		characterSelect3D.SetHat(hatCarouselItems[1].currentHat, true);
		StartCoroutine(SnapCarouselToHat());
	}

	/// <summary>
	/// Hides both panels and goes back to one of three destinations, with endless mode taking
	/// priority over the results screen. In every case it then clears all unlock notifications,
	/// both stored and shown.
	/// </summary>
	public void OnBackButtonPressed()
	{
		GetComponent<Panel>().Transition(GetComponent<Panel>().defaultOffTransition);
		characterSelect3D.GetComponent<Panel>().Transition(characterSelect3D.GetComponent<Panel>().defaultOffTransition);

		if (shouldReturnToEndlessMode)
		{
			stageInfoEndless.OnCharacterChanged();
		}
		else if (shouldReturnToResultsScreen)
		{
			this.gameObject.SetActive(false);
			resultsScreen.OnReturnFromCharacterSelectScreen();
			AudioController.Stop("Music_EOR");
		}
		else
		{
			modeSelect.GetComponent<Panel>().Transition(modeSelect.GetComponent<Panel>().defaultOnTransition);

			ActionCamera.instance.PlayCharacterSelectToTitle();
			ModeSelect_CharacterDisplay.instance.Refresh();
		}

		GameData.ClearUnlockItemNotifications();
		foreach (var item in characterCarouselItems)
		{
			item.notificationIcon.SetActive(false);
		}
		foreach (var item in racketCarouselItems)
		{
			item.notificationIcon.SetActive(false);
		}
		foreach (var item in hatCarouselItems)
		{
			if (item.notificationIcon != null) item.notificationIcon.SetActive(false);
		}
		categoryNotificationCharacter.SetActive(false);
		categoryNotificationRacket.SetActive(false);
		categoryNotificationHat.SetActive(false);
	}

	/// <summary>
	/// Locked characters are only previewed; the selection is stored only when auto-equip is on and
	/// the character is unlocked. The 3D preview is updated before SetLevelText, which reads from
	/// it.
	/// </summary>
	public void SetCharacter(GameData.CharacterData character)
	{
		if (autoEquipItems && GameData.IsCharacterUnlocked(character.identifier))
			GameData.SelectCharacter(character.identifier);
		characterSelect3D.SetCharacter(character, false);
		UpdateBuyButtons();
		nameText.text = character.name.ToUpper();
		SetQualityText(character.quality);
		SetPRText();
		SetLevelText();
	}

	public void SetRacket(GameData.RacketData racket)
	{
		if (autoEquipItems && GameData.IsRacketUnlocked(racket.identifier))
			GameData.SelectRacket(racket.identifier);
		characterSelect3D.SetRacket(racket, false);
		nameText.text = racket.name.ToUpper();
		SetPRText();
		SetQualityText(racket.quality);
		UpdateBuyButtons();
	}

	/// <summary>
	/// The preview is updated first in both branches. For "no hat" the buttons are driven directly
	/// as owned with an empty price, because the parameterless UpdateBuyButtons finds no data on
	/// the null item.
	/// </summary>
	public void SetHat(GameData.HatData hat)
	{
		characterSelect3D.SetHat(hat, false);
		if (hat == null)
		{
			if (autoEquipItems)
				GameData.SelectHat("__none__");
			SetQualityText(-1);
			nameText.text = string.Empty;
			SetPRText();

			UpdateBuyButtons(true, hat == GameData.SelectedHat(), string.Empty);
		}
		else
		{
			if (autoEquipItems && GameData.IsHatUnlocked(hat.identifier))
				GameData.SelectHat(hat.identifier);
			SetQualityText(hat.quality);
			nameText.text = hat.name.ToUpper();
			SetPRText();
			UpdateBuyButtons();
		}
	}

	/// <summary>
	/// Plays a tick sound once per change of centred item. Because this runs every frame, the
	/// character's voice clip keeps being retried until the horizontal scroll speed drops below the
	/// threshold, and then it plays once.
	/// </summary>
	public void SetCurrentCarouselItem(CharacterSelect_CarouselItem item)
	{
		if (item != currentCarouselItem)
		{
			currentCarouselItem = item;
			needsCharacterSelectionSFXPlayback = item.currentCharacter != null;
			AudioController.Play("UI_Tick");
		}

		if (item.currentCharacter != null && needsCharacterSelectionSFXPlayback)
		{
			float currentScrollSpeed = Mathf.Abs(scrollRect.velocity.x);
			if (currentScrollSpeed < maxScrollVelocityForCharacterSFXPlayback)
			{
				AudioUtil.Play(item.currentCharacter.sfxSelected);
				needsCharacterSelectionSFXPlayback = false;
			}
		}
	}

	void SetButtonStates(bool characterOn, bool racketOn, bool hatOn)
	{
		buttonOnCharacter.SetActive(characterOn);
		buttonOffCharacter.SetActive(!characterOn);

		buttonOnRacket.SetActive(racketOn);
		buttonOffRacket.SetActive(!racketOn);

		buttonOnHat.SetActive(hatOn);
		buttonOffHat.SetActive(!hatOn);
	}

	/// <summary>
	/// Items follow GameData's ordered list, and their lock look is set at creation.
	/// </summary>
	void InitialiseCharacterCarouselItems()
	{
		var list = GameData.instance.orderedCharacters;
		for (int i = 0; i < list.Count; i++)
		{
			var newItem = AddCarouselItem(carouselCharacterItemPrefab, list[i].prefab, list[i], null, null, characterCarouselItems);
			newItem.SetLockedState(!GameData.IsCharacterUnlocked(list[i].identifier));
		}
	}

	void InitialiseRacketCarouselItems()
	{
		var list = GameData.instance.orderedRackets;
		for (int i = 0; i < list.Count; i++)
		{
			var newItem = AddCarouselItem(carouselRacketItemPrefab, list[i].prefab, null, list[i], null, racketCarouselItems);
			newItem.SetLockedState(!GameData.IsRacketUnlocked(list[i].identifier));
		}
	}

	void InitialiseHatCarouselItems()
	{
		var list = GameData.instance.orderedHats;
		for (int i = 0; i < list.Count; i++)
		{
			var newItem = AddCarouselItem(carouselHatItemPrefab, list[i].prefab, null, null, list[i], hatCarouselItems);
			newItem.SetLockedState(!GameData.IsHatUnlocked(list[i].identifier));
		}
	}

	/// <summary>
	/// Parks the new item under the inactive container and sets the screen reference before the
	/// data setters run. Only the non-null data argument creates a model.
	/// </summary>
	CharacterSelect_CarouselItem AddCarouselItem(GameObject carouselPrefab, GameObject itemPrefab, GameData.CharacterData characterData, GameData.RacketData racketData, GameData.HatData hatData, List<CharacterSelect_CarouselItem> destinationList)
	{
		var newCarouselItemGO = (GameObject)Instantiate(carouselPrefab);
		var newItem = newCarouselItemGO.GetComponent<CharacterSelect_CarouselItem>();
		newItem.transform.SetParent(carouselItemContainer.transform, false);
		newItem.characterSelectScreen = this;
		newItem.SetCharacterData(characterData);
		newItem.SetRacketData(racketData);
		newItem.SetHatData(hatData);
		destinationList.Add(newItem);

		return newItem;
	}

	/// <summary>
	/// When the centred item has no data, as with the null hat entry, none of the branches run and
	/// the buttons keep their last state.
	/// </summary>
	void UpdateBuyButtons()
	{
		if (currentCarouselItem == null)
		{
			UpdateBuyButtons(false, false, string.Empty);
			return;
		}

		var itemCharacter = currentCarouselItem.currentCharacter;
		var itemRacket = currentCarouselItem.currentRacket;
		var itemHat = currentCarouselItem.currentHat;

		if (itemCharacter != null)
		{
			UpdateBuyButtons(GameData.IsCharacterUnlocked(itemCharacter.identifier), GameData.SelectedCharacter() == itemCharacter, itemCharacter.cost.ToString());
		}
		if (itemRacket != null)
		{
			UpdateBuyButtons(GameData.IsRacketUnlocked(itemRacket.identifier), GameData.SelectedRacket() == itemRacket, itemRacket.cost.ToString());
		}
		if (itemHat != null)
		{
			UpdateBuyButtons(GameData.IsHatUnlocked(itemHat == null ? string.Empty : itemHat.identifier), GameData.SelectedHat() == itemHat, itemHat.cost.ToString());
		}
	}

	/// <summary>
	/// With auto-equip on, the equip and equipped buttons never show. Buy shows only for unowned
	/// items, and an empty price leaves it visible but not clickable.
	/// </summary>
	void UpdateBuyButtons(bool owned, bool isEquipped, string price)
	{
		equipButton.SetActive(owned && !isEquipped && !autoEquipItems);
		isEquippedButton.SetActive(owned && isEquipped && !autoEquipItems);
		buyButton.SetActive(!owned);
		buyButtonText.text = price;
		buyButton.GetComponent<Button>().interactable = price != string.Empty;
	}

	/// <summary>
	/// The cost comes from the first non-null data, checked in the order character, racket, hat.
	/// With enough coins the item is unlocked, equipped, previewed and paid for, then the buttons
	/// and PR are refreshed. Otherwise the coin store opens and is flagged to return here.
	/// </summary>
	public void OnBuyPressed()
	{
		if (currentCarouselItem == null || currentCarouselItem.isNullItem) return;
		int cost = currentCarouselItem.currentCharacter != null ? currentCarouselItem.currentCharacter.cost :
					   currentCarouselItem.currentRacket != null ? currentCarouselItem.currentRacket.cost :
					   currentCarouselItem.currentHat.cost;

		if (GameData.GetCoins() >= cost)
		{
			currentCarouselItem.SetLockedState(false);
			if (currentCarouselItem.currentCharacter != null)
			{
				GameData.UnlockCharacter(currentCarouselItem.currentCharacter.identifier);
				GameData.SelectCharacter(currentCarouselItem.currentCharacter.identifier);
				characterSelect3D.SetCharacter(currentCarouselItem.currentCharacter, true);
			}
			if (currentCarouselItem.currentRacket != null)
			{
				GameData.UnlockRacket(currentCarouselItem.currentRacket.identifier);
				GameData.SelectRacket(currentCarouselItem.currentRacket.identifier);
				characterSelect3D.SetRacket(currentCarouselItem.currentRacket, true);
			}
			if (currentCarouselItem.currentHat != null)
			{
				GameData.UnlockHat(currentCarouselItem.currentHat.identifier);
				GameData.SelectHat(currentCarouselItem.currentHat.identifier);
				characterSelect3D.SetHat(currentCarouselItem.currentHat, true);
			}
			UnityEngine.Analytics.Analytics.CustomEvent("CharacterSelect", new Dictionary<string, object>
			{
				{ "Buy", currentCarouselItem.name }
			});
			GameData.AdjustCoinCount(-cost);
			UpdateBuyButtons();
			SetPRText();
		}
		else
		{
			UnityEngine.Analytics.Analytics.CustomEvent("CharacterSelect", new Dictionary<string, object>
			{
				{ "Buy", "NOT ENOUGH COINS" }
			});
			coinDisplay.OnEnterCoinStore();
			coinStore.gameObject.SetActive(true);
			coinStore.GetComponent<Panel>().Transition("On");
			// The carousel is hidden while the store is open; OnReturnFromCoinStore shows it again
			// after a delay.
			carouselNode.SetActive(false);
			coinStore.shouldReturnToCharacterSelectScreen = true;
		}
	}

	public void OnEnterCoinStore()
	{
		carouselNode.gameObject.SetActive(false);
	}

	/// <summary>
	/// Only starts the coroutine while this component is active and enabled, and shows the carousel
	/// again after half a second.
	/// </summary>
	public void OnReturnFromCoinStore()
	{
		if (isActiveAndEnabled) StartCoroutine(ShowCarousel(0.5f));
	}

	IEnumerator ShowCarousel(float delay)
	{
		yield return new WaitForSeconds(delay);
		carouselNode.gameObject.SetActive(true);
	}

	public void PopUpDismissed()
	{
		Initialise();
	}

	public void ShowConnectionPopUp()
	{
		PopUp_Connecting.Show();
		this.gameObject.SetActive(false);
		characterSelect3D.gameObject.SetActive(false);
	}

	/// <summary>
	/// Stores the centred item's selection and clears its category notification. For the null entry
	/// it selects "no hat" and leaves the notification icon untouched; any other item has its icon
	/// hidden.
	/// </summary>
	public void OnEquipPressed()
	{
		if (currentCarouselItem == null) return;

		UnityEngine.Analytics.Analytics.CustomEvent("CharacterSelect", new Dictionary<string, object>
		{
			{ "Equip", currentCarouselItem.name }
		});

		if (currentCarouselItem.currentCharacter != null)
		{
			GameData.SelectCharacter(currentCarouselItem.currentCharacter.identifier);
			categoryNotificationCharacter.SetActive(false);
			AudioController.Play("UI_Select");
		}
		if (currentCarouselItem.currentRacket != null)
		{
			GameData.SelectRacket(currentCarouselItem.currentRacket.identifier);
			categoryNotificationRacket.SetActive(false);
			AudioController.Play("UI_Select");
		}
		if (currentCarouselItem.currentHat != null)
		{
			GameData.SelectHat(currentCarouselItem.currentHat.identifier);
			categoryNotificationHat.SetActive(false);
			AudioController.Play("UI_Select");
			tutorialArrow.SetActive(false);
		}
		if (currentCarouselItem.isNullItem)
		{
			GameData.SelectHat("__none__");
		}
		else
		{
			currentCarouselItem.notificationIcon.SetActive(false);
		}
		UpdateBuyButtons();
	}
}
