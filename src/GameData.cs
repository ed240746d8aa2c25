/*
 * Loads character, court, hat, racket, AI, sound and two event-ladder tables from CSV text assets
 * into dictionaries and ordered lists on one scene instance. It also wraps PlayerPrefs for saved
 * state: unlocks, selections, experience, coins, event progress, notification flags, tutorials, ad
 * cooldowns and a timed first-play offer. Awake sets the static instance and loads the main table
 * first, because the sound and event loaders look up characters, rackets, hats and courts by
 * identifier. Free items are unlocked last, from the ordered lists. Most static methods reach
 * loaded data through the instance, and the two event ladders share logic but read and write
 * separate key sets.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Globalization;

/**
 * this singleton class holds typed game data in:
 * 	character 
 *	court
 *	hat
 *	racket
 *	series
 *
 * the data is loaded in from csv files
 */
public class GameData : MonoBehaviour {
	#region Singleton Instance
	/// <summary>
	/// Static handle set in Awake and cleared in OnDestroy. Every static method that touches the
	/// loaded tables or inspector values goes through it, so those methods need Awake to have run
	/// first.
	/// </summary>
	public static GameData instance;
	#endregion

	#region Inspector Properties
	/// <summary>
	/// Main table, split into sections by lines whose first column begins with '#': characters,
	/// courts, hats and rackets, with any other header selecting per-character AI rows.
	/// LoadGameData parses it.
	/// </summary>
	public TextAsset gameDataCSV; 
	public TextAsset endlessModeCSV; 
	/// <summary>
	/// Rows for the challenge event ladder, parsed by LoadChallengeModeData.
	/// </summary>
	public TextAsset challengeModeCSV; 
	/// <summary>
	/// Rows for the second event ladder, in the same layout, parsed by LoadSummerSlamData into the
	/// SS collections.
	/// </summary>
	public TextAsset summerSlamCSV;
	/// <summary>
	/// Sound names per character and per racket, parsed by LoadSFXData onto objects that
	/// LoadGameData has already created.
	/// </summary>
	public TextAsset sfxCSV;

	public float minMovementSpeed = 5f;
	public float maxMovementSpeed = 20f;
	public int powerRequiredForMaxSpeed = 100;

	/// <summary>
	/// How many entries from the front of each ordered list UnlockFreeItems unlocks. The count is
	/// clamped to the list length, so 3 with only 2 loaded characters unlocks 2.
	/// </summary>
	public int freeCharacters = 3;
	public int freeRackets = 1;
	public int freeHats = 1;

	/// <summary>
	/// CompleteEvent treats eventNumber + 1 &gt;= this as the last event of a series, so with 5 the
	/// event at index 4 finishes the series.
	/// </summary>
	public int stagesPerSeries = 5;
	public int coinsAwardedForWatchingVideo = 100;

	public float minTimeBetweenInterstitials = 90f;
	public float initialInterstitialDelay = 180f;
	/// <summary>
	/// Starts at initialInterstitialDelay in Awake and counts down by frame time in Update.
	/// </summary>
	private float interstitialsTimer;

	/// <summary>
	/// When true, ShowAds returns false.
	/// </summary>
	public bool DISABLE_ADS;

	/// <summary>
	/// 24 * 60 * 60 = 86400 seconds, a one-day window that UpdateFpp and GetFppCountdownText
	/// measure from the stored start time.
	/// </summary>
	public int fppDurationInSeconds = 24 * 60 * 60;
	#endregion

	#region Awake
	/// <summary>
	/// Order matters here. The sound and event loaders index the dictionaries filled by
	/// LoadGameData, and UnlockFreeItems walks the ordered lists, so each must run after the main
	/// table is loaded.
	/// </summary>
	void Awake() {
		Application.targetFrameRate = 60;
		instance = this;

		interstitialsTimer = initialInterstitialDelay;

		LoadGameData ();
		LoadSFXData ();
		LoadChallengeModeData ();
		LoadSummerSlamData ();
		UnlockFreeItems ();
	}

	/// <summary>
	/// Clears the static handle so it does not keep pointing at this destroyed object.
	/// </summary>
	void OnDestroy() {
		instance = null;
	}
	#endregion

	#region Update
	public void Update() {
		UpdateFpp ();

		if (Debug.isDebugBuild && Input.GetKeyDown (KeyCode.R)) {
			Reset ();
		}

		if (Debug.isDebugBuild && Input.GetKeyDown (KeyCode.A)) {
			UnlockAll ();
		}

		if (Debug.isDebugBuild && Input.GetKeyDown (KeyCode.I)) {
			AdjustCoinCount (1000);
		}

		if (Debug.isDebugBuild && Input.GetKeyDown (KeyCode.I) && Input.GetKey (KeyCode.LeftShift)) {
			PlayerPrefs.SetInt ("coins", 0);
		}

		if (Debug.isDebugBuild && Input.GetKeyDown (KeyCode.T)) {
			FinishAllTutorials ();
		}

		interstitialsTimer -= Time.deltaTime;
	}
	#endregion

    #region persistent data
    /// <summary>
    /// DeleteAll wipes every saved key, including the language choice. The language and its
    /// detection flag are therefore read first and written back afterwards, and the free items are
    /// re-unlocked from the lists that are already loaded.
    /// </summary>
    public static void Reset() {
		//magical hack!
		Language lastLanguage = Localisation.CurrentLanguage;
		bool languageDetected = Localisation.LanguageDetected;
		PlayerPrefs.DeleteAll ();
		Localisation.CurrentLanguage = lastLanguage;
		Localisation.LanguageDetected = languageDetected;

		instance.UnlockFreeItems ();
	}

	/// <summary>
	/// Unlocks every loaded character, racket and hat and sets both ladders' progress keys to
	/// 10000, so IsEventUnlocked returns true for any series index below that. It also ends all
	/// tutorials.
	/// </summary>
	public static void UnlockAll() {
		foreach( KeyValuePair<string, GameData.CharacterData> data in instance.characters ) {
			UnlockCharacter( data.Value.identifier );
		}

		foreach( KeyValuePair<string, GameData.RacketData> data in instance.rackets ) {
			UnlockRacket( data.Value.identifier );
		}

		foreach( KeyValuePair<string, GameData.HatData> data in instance.hats ) {
			UnlockHat( data.Value.identifier );
		}

		PlayerPrefs.SetInt("series_unlocked", 10000);
		PlayerPrefs.SetInt("series_event_unlocked", 10000);
         
        PlayerPrefs.SetInt("Wimbledon_series_unlocked", 10000);
        PlayerPrefs.SetInt("Wimbledon_series_event_unlocked", 10000);
    

        FinishAllTutorials ();
	}

	/// <summary>
	/// Each unlock call sets the global unlocked-items flag to 1, so the previous value is saved
	/// first and restored at the end. Each free item's own notification flag is also reset to 0,
	/// which keeps free items from showing as newly unlocked.
	/// </summary>
	public void UnlockFreeItems() {
		int showUnlockedItems = PlayerPrefs.GetInt ( "show_unlocked_items", 0 );
		for( int i = 0; i < freeCharacters && i < orderedCharacters.Count; ++i ) {
			UnlockCharacter( orderedCharacters[ i ].identifier );
			PlayerPrefs.SetInt ( "show_character_notification_" + orderedCharacters[ i ].identifier, 0 );
		}

		for( int i = 0; i < freeRackets && i < orderedRackets.Count; ++i ) {
			UnlockRacket( orderedRackets[ i ].identifier );
			PlayerPrefs.SetInt ( "show_racket_notification_" + orderedRackets[ i ].identifier, 0 );
		}

		for( int i = 0; i < freeHats && i < orderedHats.Count; ++i ) {
			UnlockHat( orderedHats[ i ].identifier );
			PlayerPrefs.SetInt ( "show_hat_notification_" + orderedHats[ i ].identifier, 0 );
		}

		PlayerPrefs.SetInt ( "show_unlocked_items", showUnlockedItems );
	}

	/// <summary>
	/// Unlock state is stored per identifier under a prefixed key, and a missing key reads as 0,
	/// meaning locked.
	/// </summary>
	public static bool IsCharacterUnlocked( string name ) {
		return PlayerPrefs.GetInt( "character_unlocked_" + name, 0 ) != 0;
	}

	/// <summary>
	/// Besides the unlock flag, this raises the item's own notification flag and the global flag
	/// that the ShouldShow methods read. The racket and hat versions below do the same with their
	/// own prefixes.
	/// </summary>
	public static void UnlockCharacter( string name ) {
		PlayerPrefs.SetInt( "character_unlocked_" + name,  1 );
		PlayerPrefs.SetInt( "show_character_notification_" + name, 1 );
		PlayerPrefs.SetInt( "show_unlocked_items", 1 );
	}

	public static bool IsRacketUnlocked( string name ) {
		return PlayerPrefs.GetInt( "racket_unlocked_" + name, 0 ) != 0;
	}

	public static void UnlockRacket( string name ) {
		PlayerPrefs.SetInt( "racket_unlocked_" + name,  1 );
		PlayerPrefs.SetInt( "show_racket_notification_" + name, 1 );
		PlayerPrefs.SetInt( "show_unlocked_items", 1 );
	}

	public static bool IsHatUnlocked( string name ) {
		return PlayerPrefs.GetInt( "hat_unlocked_" + name, 0 ) != 0;
	}

	public static void UnlockHat( string name ) {
		PlayerPrefs.SetInt( "hat_unlocked_" + name,  1 );
		PlayerPrefs.SetInt( "show_hat_notification_" + name, 1 );
		PlayerPrefs.SetInt( "show_unlocked_items", 1 );
	}

	/// <summary>
	/// Returns false at the first locked character, racket or hat of the given quality. It returns
	/// true when none is locked, including when no item has that quality.
	/// </summary>
	public static bool HaveUnlockedAllItemsOfQuality( int quality ) {
		foreach( KeyValuePair<string, GameData.CharacterData> data in instance.characters ) {
			if( data.Value.quality == quality && !IsCharacterUnlocked( data.Value.identifier ) ) {
				return false;
			}
		}

		foreach( KeyValuePair<string, GameData.RacketData> data in instance.rackets ) {
			if( data.Value.quality == quality && !IsRacketUnlocked( data.Value.identifier ) ) {
				return false;
			}
		}

		foreach( KeyValuePair<string, GameData.HatData> data in instance.hats ) {
			if( data.Value.quality == quality && !IsHatUnlocked( data.Value.identifier ) ) {
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Falls back to the first ordered character when the saved identifier is missing or not a
	/// loaded key. It returns null only when no characters were loaded.
	/// </summary>
	public static GameData.CharacterData SelectedCharacter() {
		string name = PlayerPrefs.GetString( "selected_character", "__none__" );
		if( instance.characters.ContainsKey( name ) ) {
			return instance.characters[ name ];
		}
		else if( instance.orderedCharacters.Count > 0 ) {
			return instance.orderedCharacters[ 0 ];
		}

		return null;
	}

	public static void SelectCharacter( string name ) {
		PlayerPrefs.SetString( "selected_character", name );
	}

	/// <summary>
	/// Same fallback rule as SelectedCharacter, using the racket tables.
	/// </summary>
	public static GameData.RacketData SelectedRacket() {
		string name = PlayerPrefs.GetString( "selected_racket", "__none__" );
		if( instance.rackets.ContainsKey( name ) ) {
			return instance.rackets[ name ];
		}
		else if( instance.orderedRackets.Count > 0 ) {
			return instance.orderedRackets[ 0 ];
		}

		return null;
	}

	public static void SelectRacket( string name ) {
		PlayerPrefs.SetString( "selected_racket", name );
	}

	/// <summary>
	/// Unlike the character and racket lookups there is no fallback: an unknown or default name
	/// yields null, which means no hat.
	/// </summary>
	public static GameData.HatData SelectedHat() {
		string name = PlayerPrefs.GetString( "selected_hat", "__none__" );
		if( instance.hats.ContainsKey( name ) ) {
			return instance.hats[ name ];
		}

		return null;
	}

	/// <summary>
	/// A null name is stored as the same "__none__" default that SelectedHat reads back as no hat.
	/// </summary>
	public static void SelectHat( string name ) {
		PlayerPrefs.SetString( "selected_hat", name == null ? "__none__" : name );
	}

	public static int GetExpLevelForSelectedCharacter() {
		return GetExpLevel ( SelectedCharacter () );
	}

	/// <summary>
	/// Turns the stored experience total into a level through GameData_ExpCurve.CalculateLevel,
	/// which also takes the character's quality. The character must be non-null.
	/// </summary>
	public static int GetExpLevel( GameData.CharacterData character ) {
		int expPoints = GetExpPoints ( character );
		int level = GameData_ExpCurve.CalculateLevel ( expPoints, character.quality );
		return level;
	}

	/// <summary>
	/// Experience is stored under the character identifier followed by "_exp", and defaults to 0.
	/// </summary>
	public static int GetExpPoints( GameData.CharacterData character ) {
		int exp = PlayerPrefs.GetInt ( character.identifier + "_exp", 0 );
		return exp;
	}

	/// <summary>
	/// Adds to the stored total and clamps the result to MaxExp for the character's quality. For
	/// example, stored 90 plus 30 with a cap of 100 stores 100.
	/// </summary>
	public static void AddExpPoints( GameData.CharacterData character, int exp ) {
		exp += GetExpPoints ( character );
		exp = Mathf.Min ( exp, GameData_ExpCurve.MaxExp ( character.quality ) );
		PlayerPrefs.SetInt ( character.identifier + "_exp", exp );
	}

	/// <summary>
	/// Builds a PlayerStats from the selected character, racket, hat and the character's level,
	/// then returns its rating.
	/// </summary>
	public static int CalcPRRatingForCurrentSelections() {
		PlayerStats playerStats = new PlayerStats ( SelectedCharacter(), SelectedRacket(), SelectedHat(), GetExpLevel ( SelectedCharacter() ), false );
		return playerStats.rating;
	}

	/// <summary>
	/// Reads the saved position. A series index past the last loaded series, as CompleteEvent
	/// writes after the final series, returns the last event of the last series. For example, with
	/// 3 series, current_series 3 returns series 2's final event. The event index is not clamped.
	/// </summary>
	public static GameData.SeriesData.Event GetCurrentEvent() {
		int seriesNum = PlayerPrefs.GetInt ( "current_series", 0 );
		int eventNum = PlayerPrefs.GetInt ( "current_event", 0 );

		if (seriesNum > instance.orderedSeries.Count - 1) {
			return instance.orderedSeries [instance.orderedSeries.Count - 1].events [instance.orderedSeries [instance.orderedSeries.Count - 1].events.Count - 1];
		}
		return instance.orderedSeries[seriesNum].events[eventNum];
	}
    /// <summary>
    /// Same lookup against the second ladder's collections and keys.
    /// </summary>
    public static GameData.SeriesData.Event GetCurrentEventSS()
    {
        int seriesNum = PlayerPrefs.GetInt("Wimbledon_current_series", 0);
        int eventNum = PlayerPrefs.GetInt("Wimbledon_current_event", 0);

        if (seriesNum > instance.orderedSeriesSS.Count - 1)
        {
            return instance.orderedSeriesSS[instance.orderedSeriesSS.Count - 1].events[instance.orderedSeriesSS[instance.orderedSeriesSS.Count - 1].events.Count - 1];
        }
        return instance.orderedSeriesSS[  seriesNum].events[eventNum];
    }

    /// <summary>
    /// Writes the position only when IsEventUnlocked allows it, and returns whether anything was
    /// written. SetCurrentEventSS below does the same with the second ladder's keys.
    /// </summary>
    public static bool SetCurrentEvent( int seriesNumber, int eventNumber ) {
		if ( IsEventUnlocked ( seriesNumber, eventNumber ) ) {
			PlayerPrefs.SetInt ( "current_series", seriesNumber );
			PlayerPrefs.SetInt ( "current_event", eventNumber );
			return true;
		}
		return false;
	}
    public static bool SetCurrentEventSS(int seriesNumber, int eventNumber)
    {
        if (IsEventUnlockedSS(seriesNumber, eventNumber))
        {
            PlayerPrefs.SetInt("Wimbledon_current_series", seriesNumber);
            PlayerPrefs.SetInt("Wimbledon_current_event", eventNumber);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Chooses one of two key sets by isSummerSlam; both follow identical steps. Finishing the last
    /// event of the furthest unlocked series moves progress and the current position to event 0 of
    /// the next series and returns true. Finishing the furthest unlocked event earlier in a series
    /// advances the unlocked and current event by one and returns false. Replaying earlier events
    /// changes nothing.
    /// </summary>
    public static bool CompleteEvent( GameData.SeriesData.Event currentEvent ) {
        if (currentEvent.isSummerSlam == true)
        {
            // With stagesPerSeries 5, eventNumber 4 gives 5 >= 5, so this is the last event of its
            // series.
            if (currentEvent.eventNumber + 1 >= instance.stagesPerSeries)
            {
                // Only the furthest unlocked series advances, so replaying the last event of a
                // series already passed returns false with no change.
                if (currentEvent.seriesNumber == PlayerPrefs.GetInt("Wimbledon_series_unlocked", 0)
                    && currentEvent.seriesNumber < instance.orderedSeriesSS.Count)
                {
                    PlayerPrefs.SetInt("Wimbledon_series_unlocked", currentEvent.seriesNumber + 1);
                    PlayerPrefs.SetInt("Wimbledon_series_event_unlocked", 0);

                    PlayerPrefs.SetInt("Wimbledon_current_series", currentEvent.seriesNumber + 1);
                    PlayerPrefs.SetInt("Wimbledon_current_event", 0);

                    return true;
                }
            }
            else if (PlayerPrefs.GetInt("Wimbledon_series_unlocked", 0) == currentEvent.seriesNumber
                       && PlayerPrefs.GetInt("Wimbledon_series_event_unlocked", 0) == currentEvent.eventNumber)
            {
                // Reached only when the event played is exactly the furthest unlocked one. For
                // example, with unlocked position (1,2), finishing event 2 of series 1 unlocks
                // event 3 and makes it current.
                PlayerPrefs.SetInt("Wimbledon_series_event_unlocked", currentEvent.eventNumber + 1);
                PlayerPrefs.SetInt("Wimbledon_current_event", currentEvent.eventNumber + 1);
            }
            return false;
        }
        else
        {
            // Same steps as above, using the challenge ladder's keys and series list.
            if (currentEvent.eventNumber + 1 >= instance.stagesPerSeries)
            {
                if (currentEvent.seriesNumber == PlayerPrefs.GetInt("series_unlocked", 0)
                    && currentEvent.seriesNumber < instance.orderedSeries.Count)
                {
                    PlayerPrefs.SetInt("series_unlocked", currentEvent.seriesNumber + 1);
                    PlayerPrefs.SetInt("series_event_unlocked", 0);

                    PlayerPrefs.SetInt("current_series", currentEvent.seriesNumber + 1);
                    PlayerPrefs.SetInt("current_event", 0);

                    return true;
                }
            }
            else if (PlayerPrefs.GetInt("series_unlocked", 0) == currentEvent.seriesNumber
                       && PlayerPrefs.GetInt("series_event_unlocked", 0) == currentEvent.eventNumber)
            {
                PlayerPrefs.SetInt("series_event_unlocked", currentEvent.eventNumber + 1);
                PlayerPrefs.SetInt("current_event", currentEvent.eventNumber + 1);
            }
            return false;
        }
    }

	/// <summary>
	/// Every event in a series below the unlocked series is open. In the unlocked series, events up
	/// to and including the unlocked event are open. For example, with series_unlocked 2 and
	/// event_unlocked 3, (1,4) and (2,3) are open while (2,4) and (3,0) are not.
	/// </summary>
	public static bool IsEventUnlocked( int series, int eventNumber ) {
		int seriesUnlocked = PlayerPrefs.GetInt("series_unlocked", 0);
		int eventUnlocked = PlayerPrefs.GetInt("series_event_unlocked", 0);
		if ( series < seriesUnlocked ) {
			return true;
		}
		return series <= seriesUnlocked && eventNumber <= eventUnlocked;
	}
    /// <summary>
    /// Same rule read from the second ladder's keys.
    /// </summary>
    public static bool IsEventUnlockedSS(int series, int eventNumber)
    {
        int seriesUnlocked = PlayerPrefs.GetInt("Wimbledon_series_unlocked", 0);
        int eventUnlocked = PlayerPrefs.GetInt("Wimbledon_series_event_unlocked", 0);
        if (series < seriesUnlocked)
        {
            return true;
        }
        return series <= seriesUnlocked && eventNumber <= eventUnlocked;
    }

    /// <summary>
    /// Same test as IsEventUnlocked but strict on the event index, so the furthest unlocked event
    /// is open yet not completed. With the values above, (2,2) is completed and (2,3) is not.
    /// </summary>
    public static bool IsEventCompleted( int series, int eventNumber ) {
		int seriesUnlocked = PlayerPrefs.GetInt("series_unlocked", 0);
		int eventUnlocked = PlayerPrefs.GetInt("series_event_unlocked", 0);
		if ( series < seriesUnlocked ) {
			return true;
		}
		return series <= seriesUnlocked && eventNumber < eventUnlocked;
	}
    public static bool IsEventCompletedSS(int series, int eventNumber)
    {
        int seriesUnlocked = PlayerPrefs.GetInt("Wimbledon_series_unlocked", 0);
        int eventUnlocked = PlayerPrefs.GetInt("Wimbledon_series_event_unlocked", 0);
        if (series < seriesUnlocked)
        {
            return true;
        }
        return series <= seriesUnlocked && eventNumber < eventUnlocked;
    }

    /// <summary>
    /// Returns a fixed 1000 regardless of saved progress; GetSeriesUnlockedSS below does the same.
    /// </summary>
    public static int GetSeriesUnlocked()
    {
        return 1000;
    }

    public static int GetSeriesUnlockedSS()
    {
        return 1000;
    }

    /// <summary>
    /// Returns 1 for series behind the unlocked one and 0 for series ahead of it. For the unlocked
    /// series it returns the unlocked event index divided by a fixed 5, so event_unlocked 3 gives
    /// 0.6.
    /// </summary>
    public static float GetSeriesProgression( int series ) {
		int seriesUnlocked = PlayerPrefs.GetInt("series_unlocked", 0);
		if ( series < seriesUnlocked ) {
			return 1f;
		}
		else if ( series > seriesUnlocked ) {
			return 0f;
		}

		int eventUnlocked = PlayerPrefs.GetInt("series_event_unlocked", 0);
		return  eventUnlocked / 5.0f;
	}
    public static float GetSeriesProgressionSS(int series)
    {
        int seriesUnlocked = PlayerPrefs.GetInt("Wimbledon_series_unlocked", 0);
        if (series < seriesUnlocked)
        {
            return 1f;
        }
        else if (series > seriesUnlocked)
        {
            return 0f;
        }

        int eventUnlocked = PlayerPrefs.GetInt("Wimbledon_series_event_unlocked", 0);
        return eventUnlocked / 5.0f;
    }

    /// <summary>
    /// Indexes the lists directly with no bounds check, so an out-of-range series or event throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public static GameData.SeriesData.Event GetEvent( int seriesNumber, int eventNumber ) {
		return instance.orderedSeries[ seriesNumber ].events[ eventNumber ];
	}
    public static GameData.SeriesData.Event GetEventSS(int seriesNumber, int eventNumber)
    {
        return instance.orderedSeriesSS[seriesNumber].events[eventNumber];
    }

    public static int GetCoins() {
		return PlayerPrefs.GetInt ( "coins", 0 );
	}

	/// <summary>
	/// Clamps at zero: 50 coins adjusted by -80 stores 0, not -30.
	/// </summary>
	public static void AdjustCoinCount( int amount ) {
		PlayerPrefs.SetInt ( "coins", Mathf.Max ( 0, GetCoins () + amount ) );
	}

	/// <summary>
	/// This global flag is set by any unlock and cleared only by ClearUnlockItemNotifications, or
	/// by UnlockFreeItems restoring a saved 0.
	/// </summary>
	public static bool IsUnlockedItemsNotificationVisible() {
		return PlayerPrefs.GetInt ( "show_unlocked_items", 0 ) == 1;
	}

	public static bool ShouldShowUnlockNotificationForCharacter( GameData.CharacterData data ) {
		return PlayerPrefs.GetInt ( "show_character_notification_" + data.identifier, 0 ) == 1;
	}

	public static bool ShouldShowUnlockNotificationForRacket( GameData.RacketData data ) {
		return PlayerPrefs.GetInt ( "show_racket_notification_" + data.identifier, 0 ) == 1;
	}

	public static bool ShouldShowUnlockNotificationForHat( GameData.HatData data ) {
		return PlayerPrefs.GetInt ( "show_hat_notification_" + data.identifier, 0 ) == 1;
	}

	/// <summary>
	/// Zeros every loaded item's notification flag and the global flag, so all category and item
	/// badges read false afterwards.
	/// </summary>
	public static void ClearUnlockItemNotifications() {
		foreach ( CharacterData data in instance.orderedCharacters ) {
			PlayerPrefs.SetInt ( "show_character_notification_" + data.identifier, 0 );
        }

		foreach ( RacketData data in instance.orderedRackets ) {
			PlayerPrefs.SetInt ( "show_racket_notification_" + data.identifier, 0 );
		}

		foreach ( HatData data in instance.orderedHats ) {
			PlayerPrefs.SetInt ( "show_hat_notification_" + data.identifier, 0 );
		}

		PlayerPrefs.SetInt ( "show_unlocked_items", 0 );
	}

	/// <summary>
	/// Requires the global flag plus at least one character with its own flag set. The racket and
	/// hat versions below follow the same rule.
	/// </summary>
	public static bool ShouldShowNotificationForCharacterCategory() {
		if( !IsUnlockedItemsNotificationVisible() ) {
			return false;
		}

		foreach ( CharacterData data in instance.orderedCharacters ) {
			if( PlayerPrefs.GetInt ( "show_character_notification_" + data.identifier, 0 ) == 1 ) {
				return true;
			}
		}
		return false;
	}

	public static bool ShouldShowNotificationForRacketCategory() {
		if( !IsUnlockedItemsNotificationVisible() ) {
			return false;
		}

		foreach ( RacketData data in instance.orderedRackets ) {
			if( PlayerPrefs.GetInt ( "show_racket_notification_" + data.identifier, 0 ) == 1 ) {
				return true;
			}
		}
		return false;
	}

	public static bool ShouldShowNotificationForHatCategory() {
		if( !IsUnlockedItemsNotificationVisible() ) {
			return false;
		}

		foreach ( HatData data in instance.orderedHats ) {
			if( PlayerPrefs.GetInt ( "show_hat_notification_" + data.identifier, 0 ) == 1 ) {
				return true;
			}
		}
		return false;
	}
	#endregion

	#region game data
	/// <summary>
	/// The CSV supplies identifier, name, quality, cost, base power and the net movement
	/// multiplier. Speed and accuracy are always set to 0 by the loader, and the AI and sound
	/// fields are filled by later passes.
	/// </summary>
	public class CharacterData {
		public string identifier;
		public string name;
		public GameObject prefab;
		public int quality;
		public int cost;
		public int basePower;
		public int baseSpeed;
		public int baseAccuracy;
		public GameData.AIData aiData;
		public string sfxSelected;
		public string sfxHitBall;
		public string sfxServeBall;
		public string sfxWinMatch;
		public string sfxLoseMatch;
		public float playerNetMovementSpeedMultiplier;
	};

	/// <summary>
	/// Keyed by name, which also names the prefab loaded from Environments.
	/// </summary>
	public class CourtData {
		public string name;
		public GameObject prefab;
	};

	/// <summary>
	/// The CSV supplies identifier, name, quality, cost, the headband flag and bonus power. Bonus
	/// speed and accuracy are set to 0.
	/// </summary>
	public class HatData {
		public string identifier;
		public string name;
		public GameObject prefab;
		public int quality;
		public int cost;
		public bool isHeadband;
		public int bonusPower;
		public int bonusSpeed;
		public int bonusAccuracy;
	};

	/// <summary>
	/// The CSV supplies identifier, name, quality, cost and bonus power. The sound names come from
	/// LoadSFXData.
	/// </summary>
	public class RacketData {
		public string identifier;
		public string name;
		public GameObject prefab;
		public int quality;
		public int cost;
		public int bonusPower;
		public int bonusSpeed;
		public int bonusAccuracy;
		public string sfxHitBall;
		public string sfxServeBall;
	};

	/// <summary>
	/// Event is a struct, so reading one from the events list yields a copy, and changing that copy
	/// leaves the stored event untouched.
	/// </summary>
	public class SeriesData {
		public struct Event {
			public GameData.CourtData court;
			public GameData.RewardData reward;
			public GameData.CharacterData opponent;
			public GameData.RacketData opponentRacket;
			public GameData.HatData opponentHat;
			public int opponentExpLevel;
			public float opponentScale;
			/// <summary>
			/// seriesNumber and eventNumber are list positions assigned during loading. They are
			/// the values that CompleteEvent and the unlock checks compare against saved progress.
			/// </summary>
			public int seriesNumber;
			public int eventNumber;
			public int prRequirement;
			public bool isSummerSlam;
		};

		public string name;
		public int seriesNumber;
		public List<Event> events;
	};

	/// <summary>
	/// Filled from 15 consecutive columns of an AI row by LoadAIData.
	/// </summary>
	public class AIData {
		public int basePower;
		public float reach;
		public float reactionTimeMin;
		public float reactionTimeMax;
		public float chargeSpeedMultiplier;
		public float movementSpeedMultiplier;
		public float movementSpeedMultiplierNet;
		public float moveToNetChance;
		public float forehandSpeedMultiplier;
		public float backhandSpeedMultiplier;
		public float serveSpeedMultiplier;
		public float chanceToHitWide;
		public float maxReturnDistanceFromPlayerWide;
		public float maxReturnDistanceFromPlayer;
		public float dropLobChance;
	};

	/// <summary>
	/// Lookups by identifier (by name for courts). The ordered lists below hold the same objects in
	/// CSV order, for the places where position matters, such as free unlocks and fallbacks.
	/// </summary>
	public Dictionary<string,GameData.CharacterData> characters { get; private set; }
	public Dictionary<string,GameData.CourtData> courts { get; private set; }
	public Dictionary<string,GameData.HatData> hats { get; private set; }
	public Dictionary<string,GameData.RacketData> rackets { get; private set; }
	public Dictionary<string, GameData.SeriesData> series { get; private set; }
    public Dictionary<string, GameData.SeriesData> seriesSS { get; private set; }

    public List<GameData.CharacterData> orderedCharacters { get; private set; }
	public List<GameData.CourtData> orderedCourts { get; private set; }
	public List<GameData.HatData> orderedHats { get; private set; }
	public List<GameData.RacketData> orderedRackets { get; private set; }
	public List<GameData.SeriesData> orderedSeries { get; private set; }
    public List<GameData.SeriesData> orderedSeriesSS { get; private set; }

    /// <summary>
    /// Serializable so the list can be edited in the Inspector. Each entry gives, for a minimum PR
    /// gap, the miss chance for each charge tier.
    /// </summary>
    [System.Serializable]
	public class MissData {
		public float requiredPRDifference;
		public float purple;
		public float grey = 0.25f;
		public float blue = 0.1f;
		public float orange = 0.02f;
	};

	/// <summary>
	/// CalculateChanceToMiss scans this list from the last entry to the first.
	/// </summary>
	public List<MissData> chanceToMissData;

	/// <summary>
	/// Filled by LoadRewardData. GetRewardDisplayName matches itemType against "character",
	/// "racket" and "hat".
	/// </summary>
	public class RewardData {
		public int coins;
		public int exp;
		public string itemType;
		public string itemName;
		public float itemChance;
	};

    /// <summary>
    /// Walks the main CSV one line at a time, keeping a section state that header lines change.
    /// Floats are parsed with the invariant culture, so '.' is the decimal separator on any device
    /// locale. A repeated identifier makes Dictionary.Add throw ArgumentException, and a malformed
    /// number throws FormatException.
    /// </summary>
    private void LoadGameData() {
        characters = new Dictionary<string,GameData.CharacterData>();
		courts = new Dictionary<string, GameData.CourtData>();
		hats = new Dictionary<string, GameData.HatData>();
		rackets = new Dictionary<string, GameData.RacketData>();
		series = new Dictionary<string, GameData.SeriesData>();

		orderedCharacters = new List<CharacterData>();
		orderedCourts = new List<CourtData>();
		orderedHats = new List<HatData>();
		orderedRackets = new List<RacketData>();
		orderedSeries = new List<SeriesData>();

		int state = 0;
		string[] lines = gameDataCSV.text.Split( '\n' );
		foreach( string line in lines ) {
			string[] tokens = line.Trim().Split( ',' );
			for( int i = 0; i < tokens.Length; ++i ) {
				tokens[ i ] = tokens[ i ].Trim();
			}

			// A blank line splits into a single empty token and is skipped.
			if( tokens.Length == 0 || tokens[ 0 ] == string.Empty ) {
				continue;
			}
			else if( tokens[ 0 ][ 0 ] == '#' ) { //change state
				// The order of the tests matters: a header containing two of the words takes the
				// earlier match, and a header matching none of them selects AI rows.
				state = tokens[ 0 ].Contains( "characters" ) ? 0 :
						tokens[ 0 ].Contains( "courts" ) ? 1 :
						tokens[ 0 ].Contains( "hats" ) ? 2 :
						tokens[ 0 ].Contains( "rackets" ) ? 3 : 4;
			}
			else {
				if( state == 0 ) {
					GameData.CharacterData data = new GameData.CharacterData();
					// Resources.Load returns null for a missing prefab, and characters, hats and
					// rackets keep that null without the warning that courts log.
					data.prefab = Resources.Load( "Characters/" + "Character_" + tokens[ 0 ] ) as GameObject;
					data.identifier = tokens[ 0 ];
					data.name = tokens[ 1 ];
					data.quality = int.Parse( tokens[ 2 ] );
					data.cost = int.Parse( tokens[ 3 ] );
					data.basePower = int.Parse( tokens[ 4 ] );
					data.baseAccuracy = 0;
					data.baseSpeed = 0;
					data.playerNetMovementSpeedMultiplier = float.Parse( tokens[ 5 ], CultureInfo.InvariantCulture );
					characters.Add( data.identifier, data );
					orderedCharacters.Add( data );
				}
				else if ( state == 1 ) {
					GameData.CourtData data = new GameData.CourtData();
					data.name = tokens[ 0 ];
					data.prefab = Resources.Load( "Environments/" + data.name ) as GameObject;
					if ( data.prefab == null ) {
						Debug.LogWarning( "[GameData] could not load prefab for court: " + data.name );
					}
					courts.Add( data.name, data );
					orderedCourts.Add( data );
				}
				else if( state == 2 ) {
					GameData.HatData data = new GameData.HatData();
					data.prefab = Resources.Load( "Hats/" + "Hat_" + tokens[ 0 ] ) as GameObject;
					data.identifier = tokens[ 0 ];
					data.name = tokens[ 1 ];
					data.quality = int.Parse( tokens[ 2 ] );
					data.cost = int.Parse( tokens[ 3 ] );
					// Only the exact lowercase text "true" counts; any other value gives false.
					data.isHeadband = tokens[ 4 ] == "true";
					data.bonusPower = int.Parse( tokens[ 5 ] );
					data.bonusSpeed = 0;
					data.bonusAccuracy = 0;
					hats.Add( data.identifier, data );
					orderedHats.Add( data );
				}
				else if( state == 3 ) {
					GameData.RacketData data = new GameData.RacketData();
					data.prefab = Resources.Load( "Rackets/" + "Racket_" + tokens[ 0 ] ) as GameObject;
					data.identifier = tokens[ 0 ];
					data.name = tokens[ 1 ];
					data.quality = int.Parse( tokens[ 2 ] );
					data.cost = int.Parse( tokens[ 3 ] );
					data.bonusPower = int.Parse( tokens[ 4 ] );
					data.bonusSpeed = 0;
					data.bonusAccuracy = 0;
					rackets.Add( data.identifier, data );
					orderedRackets.Add( data );
				}
				else if( state == 4 ) {
					// The first column names an already loaded character and the AI values start
					// at index 1. Rows for unknown names are logged and skipped.
					if( characters.ContainsKey( tokens[ 0 ] ) ) {
						characters[ tokens[ 0 ] ].aiData = LoadAIData( tokens, 1 );
					}
					else {
						Debug.Log( "unknown ai data: " + tokens[ 0 ] );
					}
				}
			}
		}

		// Characters with no AI row keep a null aiData. They are reported as errors, but loading
		// continues.
		foreach( CharacterData data in orderedCharacters ) {
			if( data.aiData == null ) {
				Debug.LogError ( "CSV is missing AI data for character: " + data.identifier );
			}
		}
	}

	/// <summary>
	/// Starts in character mode. A header containing "#characters" keeps that mode, and any other
	/// header switches to racket rows. Rows naming unknown identifiers are logged and skipped, and
	/// these rows fill objects that LoadGameData created.
	/// </summary>
	private void LoadSFXData() {
		bool readingCharacters = true;
		string[] lines = sfxCSV.text.Split( '\n' );
		foreach( string line in lines ) {
			string[] tokens = line.Trim().Split( ',' );
			for( int i = 0; i < tokens.Length; ++i ) {
				tokens[ i ] = tokens[ i ].Trim();
			}

			if( tokens.Length == 0 || tokens[ 0 ] == string.Empty ) {
				continue;
			}
			else if( tokens[ 0 ][ 0 ] == '#' ) { //change state
				readingCharacters = tokens[ 0 ].Contains( "#characters" );
			}
			else {
				if( readingCharacters ) {
					if( !characters.ContainsKey ( tokens[ 0 ] ) ) {
						Debug.Log( "couldnt load sfx data for unknown character: " + tokens[ 0 ] );
						continue;
					}
					CharacterData data = characters[ tokens[ 0 ] ];
					data.sfxSelected = tokens[ 1 ];
					data.sfxHitBall = tokens[ 2 ];
					data.sfxServeBall = tokens[ 3 ];
					data.sfxWinMatch = tokens[ 4 ];
					data.sfxLoseMatch = tokens[ 5 ];
				} else {
					if( !rackets.ContainsKey ( tokens[ 0 ] ) ) {
						Debug.Log( "couldnt load sfx data for unknown racket: " + tokens[ 0 ] );
						continue;
					}
					RacketData data = rackets[ tokens[ 0 ] ];
					data.sfxHitBall = tokens[ 1 ];
					data.sfxServeBall = tokens[ 2 ];
				}
			}
		}
	}

	/// <summary>
	/// Replaces the series collections. Here '#' lines are whole-line comments. A row whose first
	/// column is "series" opens a new series numbered by its position, and any other row is an
	/// event appended to the most recent series, so event rows must come after a series row.
	/// </summary>
	private void LoadChallengeModeData() {
		series = new Dictionary<string, GameData.SeriesData>();
		orderedSeries = new List<SeriesData>();
		GameData.SeriesData currentSeries = null;

		string[] lines = challengeModeCSV.text.Split('\n');
		foreach (string line in lines) {
			string content = line.Trim ();
			if( content.Length == 0 || content[ 0 ] == '#' ) {
				continue;
			}

			string[] tokens = content.Split( ',' );
			for( int i = 0; i < tokens.Length; ++i ) {
				tokens[ i ] = tokens[ i ].Trim();
			}

			if ( tokens[ 0 ] == "series" ) {
				currentSeries = new GameData.SeriesData();
				currentSeries.name = tokens[ 1 ];
				currentSeries.seriesNumber = orderedSeries.Count;
				currentSeries.events = new List<GameData.SeriesData.Event>();
				series.Add( currentSeries.name, currentSeries );
				orderedSeries.Add( currentSeries );
			}
			else {
				// tokens[ 0 ] is the pr
				GameData.SeriesData.Event data = new GameData.SeriesData.Event();
				// Event columns: 0 PR requirement, 1 court, 2 opponent, 3 racket, 4 hat, 5
				// experience level, 6 scale, 7 to 11 reward. Court, opponent and racket use the
				// indexer, so unknown names throw KeyNotFoundException, while an unknown hat gives
				// null, meaning no hat.
				data.prRequirement = int.Parse( tokens[ 0 ] );
				data.court = courts[ tokens[ 1 ] ];
				data.reward = LoadRewardData( tokens, 7 );
				data.opponent = characters[ tokens[ 2 ] ];
				data.opponentRacket = rackets[ tokens[ 3 ] ];
				data.opponentHat = hats.ContainsKey( tokens[ 4 ] )? hats[ tokens[ 4 ] ] : null;
				data.opponentExpLevel = int.Parse( tokens[ 5 ] );
				data.opponentScale = float.Parse( tokens[ 6 ], CultureInfo.InvariantCulture );
				data.seriesNumber = currentSeries.seriesNumber;
				// The event index is its position within the series, starting at 0.
				data.eventNumber = currentSeries.events.Count;
				data.isSummerSlam = false;
				currentSeries.events.Add( data );
			}
		}
	}
    /// <summary>
    /// Parses rows exactly as LoadChallengeModeData does, into the SS collections. Each event is
    /// flagged so that CompleteEvent updates the second key set.
    /// </summary>
    private void LoadSummerSlamData()
    {
        seriesSS = new Dictionary<string, GameData.SeriesData>();
        orderedSeriesSS = new List<SeriesData>();
        GameData.SeriesData currentSeries = null;

        string[] lines = summerSlamCSV.text.Split('\n');
        foreach (string line in lines)
        {
            string content = line.Trim();
            if (content.Length == 0 || content[0] == '#')
            {
                continue;
            }

            string[] tokens = content.Split(',');
            for (int i = 0; i < tokens.Length; ++i)
            {
                tokens[i] = tokens[i].Trim();
            }

            if (tokens[0] == "series")
            {
                currentSeries = new GameData.SeriesData();
                currentSeries.name = tokens[1];
                currentSeries.seriesNumber = orderedSeriesSS.Count;
                currentSeries.events = new List<GameData.SeriesData.Event>();
                seriesSS.Add(currentSeries.name, currentSeries);
                orderedSeriesSS.Add(currentSeries);
            }
            else
            {
                // tokens[ 0 ] is the pr
                GameData.SeriesData.Event data = new GameData.SeriesData.Event();
                data.prRequirement = int.Parse(tokens[0]);
                data.court = courts[tokens[1]];
                data.reward = LoadRewardData(tokens, 7);
                data.opponent = characters[tokens[2]];
                data.opponentRacket = rackets[tokens[3]];
                data.opponentHat = hats.ContainsKey(tokens[4]) ? hats[tokens[4]] : null;
                data.opponentExpLevel = int.Parse(tokens[5]);
                data.opponentScale = float.Parse(tokens[6], CultureInfo.InvariantCulture);
                data.seriesNumber = currentSeries.seriesNumber;
                data.eventNumber = currentSeries.events.Count;
                data.isSummerSlam = true;
                currentSeries.events.Add(data);
            }
        }
    }

    /// <summary>
    /// Reads 15 values starting at offset. Called with offset 1, the row needs at least 16 columns,
    /// or the array access throws IndexOutOfRangeException.
    /// </summary>
    private GameData.AIData LoadAIData( string[] tokens, int offset = 0 ) {
		return new AIData(){
			basePower = int.Parse( tokens[ offset + 0 ] ),
			reach = float.Parse( tokens[ offset + 1 ], CultureInfo.InvariantCulture ),
			reactionTimeMin = float.Parse( tokens[ offset + 2 ], CultureInfo.InvariantCulture ),
			reactionTimeMax = float.Parse( tokens[ offset + 3 ], CultureInfo.InvariantCulture ),
			chargeSpeedMultiplier = float.Parse( tokens[ offset + 4 ], CultureInfo.InvariantCulture ),
			movementSpeedMultiplier = float.Parse( tokens[ offset + 5 ], CultureInfo.InvariantCulture ),
			movementSpeedMultiplierNet = float.Parse( tokens[ offset + 6 ], CultureInfo.InvariantCulture ),
			moveToNetChance = float.Parse( tokens[ offset + 7 ], CultureInfo.InvariantCulture ),
			forehandSpeedMultiplier = float.Parse( tokens[ offset + 8 ], CultureInfo.InvariantCulture ),
			backhandSpeedMultiplier = float.Parse( tokens[ offset + 9 ], CultureInfo.InvariantCulture ),
			serveSpeedMultiplier = float.Parse( tokens[ offset + 10 ], CultureInfo.InvariantCulture ),
			chanceToHitWide = float.Parse( tokens[ offset + 11 ], CultureInfo.InvariantCulture ),
			maxReturnDistanceFromPlayerWide = float.Parse( tokens[ offset + 12 ], CultureInfo.InvariantCulture ),
			maxReturnDistanceFromPlayer = float.Parse( tokens[ offset + 13 ], CultureInfo.InvariantCulture ),
			dropLobChance = float.Parse( tokens[ offset + 14 ], CultureInfo.InvariantCulture )
		};
	}

	/// <summary>
	/// Reads five columns from offset: experience first, then coins, item type, item name and item
	/// chance. At offset 7 these are columns 7 to 11.
	/// </summary>
	private GameData.RewardData LoadRewardData( string[] tokens, int offset = 0 ) {
		return new RewardData(){
			exp = int.Parse( tokens[ offset ] ),
			coins = int.Parse( tokens[ offset + 1 ] ),
			itemType = tokens[ offset + 2 ],
			itemName = tokens[ offset + 3 ],
			itemChance = float.Parse( tokens[ offset + 4 ], CultureInfo.InvariantCulture )
		};
	}
	#endregion

	#region tutorials
	/// <summary>
	/// Each tutorial flag defaults to 1, so it shows until its End method writes 0. Reset's
	/// DeleteAll brings every tutorial back.
	/// </summary>
	public static bool ShowTutorialChallengeMatch1() {
		return PlayerPrefs.GetInt ( "show_tutorial_challenge_match_1", 1 ) == 1;
	}

	public static void EndTutorialChallengeMatch1() {
		PlayerPrefs.SetInt ( "show_tutorial_challenge_match_1", 0 );
	}

	public static bool ShowTutorialChallengeMatch2() {
		return PlayerPrefs.GetInt ( "show_tutorial_challenge_match_2", 1 ) == 1;
	}

	public static void EndTutorialChallengeMatch2() {
		PlayerPrefs.SetInt ( "show_tutorial_challenge_match_2", 0 );
	}

	public static bool ShowTutorialNotEnoughPR() {
		return PlayerPrefs.GetInt ( "show_tutorial_pr", 1 ) == 1;
	}

	public static void EndTutorialNotEnoughPR() {
		PlayerPrefs.SetInt ( "show_tutorial_pr", 0 );
	}

	public static void EnableTutorial(bool enable) {
		PlayerPrefs.SetInt ( "show_tutorial", enable ? 1 : 0 );
	}

	public static bool ShowChargeSpeedMultiplierTutorial() {
		return PlayerPrefs.GetInt ( "show_tutorial_cs_mult", 1 ) == 1;
	}

	public static bool ShowMovementSpeedMultiplierTutorial() {
		return PlayerPrefs.GetInt ( "show_tutorial_ms_mult", 1 ) == 1;
	}

	public static void EndTutorialChargeSpeed() {
		PlayerPrefs.SetInt ( "show_tutorial_cs_mult", 0 );
	}

	public static void EndTutorialMovementSpeed() {
		PlayerPrefs.SetInt ( "show_tutorial_ms_mult", 0 );
	}

	public static bool ShowEndlessModeTutorial() {
		return PlayerPrefs.GetInt ( "show_tutorial_endless", 1 ) == 1;
	}

	public static void EndEndlessModeTutorial() {
		PlayerPrefs.SetInt ( "show_tutorial_endless", 0 );
	}
	public static bool ShowRateUsTutorial() {
		return PlayerPrefs.GetInt ( "show_tutorial_popup", 1 ) == 1;
	}

	public static void EndRateUsTutorial() {
		PlayerPrefs.SetInt ( "show_tutorial_popup", 0 );
	}

	public static bool IsFirstPlay() {
		return PlayerPrefs.GetInt ( "first_play", 1 ) == 1;
	}

	public static void EndFirstPlay() {
		PlayerPrefs.SetInt ( "first_play", 0 );
	}

	/// <summary>
	/// Ends each tutorial flag that has an End method, plus the first-play and rate prompts.
	/// </summary>
	public static void FinishAllTutorials() {
		EndTutorialChallengeMatch1 ();
		EndTutorialChallengeMatch2 ();
		EndTutorialChargeSpeed ();
		EndTutorialMovementSpeed ();
		EndEndlessModeTutorial ();
		EndTutorialNotEnoughPR ();
		EndFirstPlay ();
		EndRateUsTutorial ();
	}
	#endregion

	#region money
	public static bool ShowAds() {
		return !instance.DISABLE_ADS;
	}

    /// <summary>
    /// Returns false once DisableInterstitials has run. Otherwise the stored string holds the
    /// moment the cooldown ends, written by OnAdvertisementShown in the invariant culture. With no
    /// stored time an ad may show; otherwise one may show only after the current time passes that
    /// moment.
    /// </summary>
    public static bool CanShowInterstitial() {
		if (PlayerPrefs.GetInt ("disable_interstitial") == 1) {
			return false;
		}

        string lastTime = PlayerPrefs.GetString ("interstitalTime");

        if (string.IsNullOrEmpty(lastTime))
        {
            return true;
        }

        DateTime timeCheck = Convert.ToDateTime(lastTime, CultureInfo.InvariantCulture);

        if (DateTime.Now > timeCheck)
        {
            return true;
        }

            return false;
    }
		
	/// <summary>
	/// Stores now plus RemoteSync.InterstitialCooldown seconds. With a cooldown of 90,
	/// CanShowInterstitial stays false for the next 90 seconds.
	/// </summary>
	public static void OnAdvertisementShown() {
		PlayerPrefs.SetString ("interstitalTime", DateTime.Now.AddSeconds (RemoteSync.InterstitialCooldown).ToString (CultureInfo.InvariantCulture));
		Debug.Log ("[INTERSTITAL COOLDOWN] Reseting Cooldown: "+RemoteSync.InterstitialCooldown);
	}

    /// <summary>
    /// Persists the flag that makes CanShowInterstitial return false, then destroys the banner ad.
    /// </summary>
    public static void DisableInterstitials()
    {
        PlayerPrefs.SetInt("disable_interstitial", 1);
      
        //this will ask to hide the banner
		Heyzap.HZBannerAd.Destroy ();
    }

	/// <summary>
	/// Prices are cached per product under an "iap_" prefix. GetIAPPrice returns an empty string
	/// for a product never stored.
	/// </summary>
	public static void SetIAPPrice( string productID, string price ) {
		PlayerPrefs.SetString ( "iap_" + productID, price );
	}

	public static string GetIAPPrice( string productID ) {
		return PlayerPrefs.GetString ( "iap_" + productID, string.Empty );
	}

	#endregion


	#region first play pop up
	/// <summary>
	/// The offer character counts only until the offer has expired.
	/// </summary>
	public static bool IsFppCharacter( string identifier ) {
		if ( HasFppExpired () ) {
			return false;
		}
		return identifier == GetFppCharacterID();
	}

	public static string GetFppCharacterID() {
		return "Eagle";
	}

	public static bool IsFppActive() {
		return PlayerPrefs.GetInt( "fpp_active", 0 ) == 1;
	}

	public static bool HasFppExpired() {
		return PlayerPrefs.GetInt( "fpp_expired", 0 ) == 1;
	}

	/// <summary>
	/// The offer starts at most once: this does nothing while it is active or after it has expired.
	/// The start time is stored as text in the current culture.
	/// </summary>
	public static void TriggerFpp() {
		if ( IsFppActive() || HasFppExpired() ) {
			return;
		}

		PlayerPrefs.SetInt( "fpp_active", 1 );
		PlayerPrefs.SetString( "fpp_start_time", DateTime.Now.ToString() );
	}

	/// <summary>
	/// Called every frame from Update. Once the elapsed time reaches fppDurationInSeconds, the
	/// offer is marked inactive and expired, so TriggerFpp cannot restart it.
	/// </summary>
	public static void UpdateFpp() {
		if ( !IsFppActive () ) {
			return;
		}

		// Parses with the current culture, the same format TriggerFpp used to write the value.
		DateTime startTime = DateTime.Parse ( PlayerPrefs.GetString( "fpp_start_time" ) );
		double elapsedSeconds = ( DateTime.Now - startTime ).TotalSeconds;
		if ( elapsedSeconds >= instance.fppDurationInSeconds ) {
			PlayerPrefs.SetInt( "fpp_active", 0 );
			PlayerPrefs.SetInt( "fpp_expired", 1 );
		}
	}

	/// <summary>
	/// A purchase ends the offer for good, unlocks and selects the offer character, and turns off
	/// interstitials.
	/// </summary>
	public static void FppPurchaseComplete() {
		PlayerPrefs.SetInt( "fpp_active", 0 );
		PlayerPrefs.SetInt( "fpp_expired", 1 );
		UnlockCharacter ( GetFppCharacterID() );
		SelectCharacter ( GetFppCharacterID() );
		DisableInterstitials();
	}

	/// <summary>
	/// Remaining seconds are clamped at 0 and shown as two-digit hours, minutes and seconds; 3723
	/// seconds left shows "01h 02m 03s". Returns an empty string when the offer is inactive.
	/// </summary>
	public static string GetFppCountdownText() {
		if ( IsFppActive () ) {
			DateTime startTime = DateTime.Parse ( PlayerPrefs.GetString( "fpp_start_time" ) );
			int elapsedSeconds = (int)( DateTime.Now - startTime ).TotalSeconds;
			int remainingSeconds = Math.Max( 0, instance.fppDurationInSeconds - elapsedSeconds );
			TimeSpan t = TimeSpan.FromSeconds ( remainingSeconds );
			return string.Format ( "{0:D2}h {1:D2}m {2:D2}s", t.Hours, t.Minutes, t.Seconds, t.Milliseconds);
		}
		return string.Empty;
	}

	#endregion

	/// <summary>
	/// Uses the loaded item's display name when the type and identifier match a table. Otherwise it
	/// returns the raw item name.
	/// </summary>
	public static string GetRewardDisplayName( GameData.RewardData data ) {
		if ( data.itemType == "character" && instance.characters.ContainsKey ( data.itemName ) ) {
			return instance.characters[ data.itemName ].name;
		}
		else if ( data.itemType == "racket" && instance.rackets.ContainsKey ( data.itemName ) ) {
			return instance.rackets[ data.itemName ].name;
		}
		else if ( data.itemType == "hat" && instance.hats.ContainsKey ( data.itemName ) ) {
			return instance.hats[ data.itemName ].name;
		}
		return data.itemName;
	}

	/// <summary>
	/// Only an opponent advantage counts: the gap is max(0, opponent minus player). The scan runs
	/// from the last entry to the first and uses the first entry whose requiredPRDifference the gap
	/// meets. That entry's value is then chosen by charge tier, using the ball effect thresholds at
	/// indices 3, 2 and 1, falling back to grey. For example, with thresholds 0, 10 and 20 and a
	/// gap of 15, entry 1 is used. If no entry matches, the result is 0. This needs
	/// TennisCourt.instance to be set.
	/// </summary>
	public static float CalculateChanceToMiss( int playerPR, int opponentPR, float chargeLevel ) {
		int difference = Mathf.Max ( 0, opponentPR - playerPR );
		for ( int i = instance.chanceToMissData.Count - 1; i >= 0; --i ) {
			if ( difference >= instance.chanceToMissData[ i ].requiredPRDifference ) {
				if ( chargeLevel >= TennisCourt.instance.ball.ballEffectsData[ 3 ].chargePercentRequired ) { //purple
					return instance.chanceToMissData[ i ].purple;
				}
				else if ( chargeLevel >= TennisCourt.instance.ball.ballEffectsData[ 2 ].chargePercentRequired ) { //orange
					return instance.chanceToMissData[ i ].orange;
				}
				else if ( chargeLevel >= TennisCourt.instance.ball.ballEffectsData[ 1 ].chargePercentRequired ) { //blue
					return instance.chanceToMissData[ i ].blue;
				}
				return instance.chanceToMissData[ i ].grey;
			}
		}
		return 0f;
	}
}
