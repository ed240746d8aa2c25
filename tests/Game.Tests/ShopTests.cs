// J13-J17: character select, BitBox store, coin store, the limited-time offer, restore purchases;
// and the rules they rest on (coins never below zero, a box never unlocking an owned item).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>
/// Most tests script a host on a fresh prefs file, and some seed that file first. Two tests work in
/// this process and read PlayerPrefs directly.
/// </summary>
public class ShopTests
{
	const string Menu = "wait 1; tap T; press Play; ";
	/// <summary>
	/// The number added after this prefix is the carousel's scroll position.
	/// </summary>
	const string Carousel = "scroll UI_Container/Canvas_CharSelect/CharacterSelect/Carousel ";

	/// <summary>
	/// Subtracting hoursAgo from the current local time gives a start in the past. For example,
	/// StartTime(1) gives a start one hour ago, which leaves 23 h on a 24 h offer.
	/// </summary>
	static string StartTime(double hoursAgo)
	{
		// Invariant culture keeps the written date in one format whatever the machine's locale.
		return "\"fpp_start_time\":\"" + DateTime.Now.AddHours(-hoursAgo).ToString(CultureInfo.InvariantCulture) + "\"";
	}

	[Fact]
	public void J13_CarouselPreviewsAndEquipsBuyUnlocksOrOpensTheCoinStoreTabsAndBack()
	{
		using (HostSession host = new HostSession())
		{
			// This is one launch. The indexed screens below follow its shows in order, and each
			// piece also holds the prefs printed after its show.
			string output = host.Run(Menu + "press Shop; wait 1; " + Carousel + "0.2778; frames 2; prefs selected_character; " + Carousel + "0.3889; frames 2; show; prefs selected_character; "
				+ "press Buy; show; press Close; wait 1; tap I; press Buy; press Buy; show; prefs coins selected_character character_unlocked_Duke; "
				+ "press RacketsTab; frames 3; show; press CharactersTab; frames 3; prefs selected_character; press HatsTab; frames 3; show; press Back; show; "
				+ "press Shop; wait 1; show; prefs selected_character selected_racket selected_hat");
			string[] screens = output.Split("--- screen");
			// screens[0] holds the prefs printed after the first scroll. The selection still reads
			// Pip, so moving the carousel does not equip.
			Assert.Equal("Pip", HostSession.Pref(screens[0], "selected_character"));
			Assert.Contains("nameText = \"DUKE DAWSON\"", screens[1]);
			Assert.Contains("Price = \"500\"", screens[1]);
			Assert.Contains("prTextItemChange = \"80\"", screens[1]);
			Assert.Contains("levelText = \"Lvl. 0\"", screens[1]);
			// Previewing the locked character at 500 leaves the selection unchanged.
			Assert.Equal("Pip", HostSession.Pref(screens[1], "selected_character"));
			// Buy with no coins opens the coin store in place of the carousel.
			Assert.Contains("[UI_Container/Canvas_CharSelect/CoinStore] (On)", screens[2]);
			Assert.DoesNotContain("carouselNode", screens[2]);
			Assert.Contains("characterHolder\n    Character_Duke(Clone)", screens[3]);
			Assert.DoesNotContain("Buy (button)", screens[3]);
			Assert.Equal("500", HostSession.Pref(screens[3], "coins"));
			Assert.Equal("Duke", HostSession.Pref(screens[3], "selected_character"));
			Assert.Equal("1", HostSession.Pref(screens[3], "character_unlocked_Duke"));
			Assert.Contains("nameText = \"WOODEN RACKET\"", screens[4]);
			Assert.Contains("Rackets (button)", screens[4]);
			// With no hat worn the hats tab centres the no-hat tile; a tab round trip and a reopen keep what is worn.
			Assert.Contains("Carousel scrolled to (0.1, 0.0)", screens[5]);
			Assert.Contains("nameText = \"\"", screens[5]);
			// screens[4] also holds the prefs printed after switching back to the characters tab,
			// which still reads Duke.
			Assert.Equal("Duke", HostSession.Pref(screens[4], "selected_character"));
			Assert.Contains("[UI_Container/Canvas/ModeSelect] (On)", screens[6]);
			Assert.Contains("Character_Duke(Clone)", screens[6]);
			Assert.DoesNotContain("CharacterSelect]", screens[6]);
			Assert.Contains("nameText = \"DUKE DAWSON\"", screens[7]);
			Assert.Equal("Duke", HostSession.Pref(screens[7], "selected_character"));
			Assert.Equal("Wooden", HostSession.Pref(screens[7], "selected_racket"));
			// With no hat worn, selected_hat is saved as __none__ and survives the reopen.
			Assert.Equal("__none__", HostSession.Pref(screens[7], "selected_hat"));
		}
	}

	[Fact]
	public void J14_BitBoxUnlocksALockedItemOfItsQualityRevealsItTakesCoinsOrOpensTheCoinStore()
	{
		using (HostSession host = new HostSession())
		{
			string output = host.Run(Menu + "press BitBox; press Rare; show; press Close; show; tap I; press Rare; show; wait 1; show; "
				+ "prefs coins character_unlocked_Comet character_unlocked_Frost racket_unlocked_Carbon racket_unlocked_Graphite hat_unlocked_Visor hat_unlocked_ProBand");
			string[] screens = output.Split("--- screen");
			Assert.Contains("Price = \"250\"", screens[1]);
			Assert.Contains("[UI_Container/Canvas_CharSelect/CoinStore] (On)", screens[1]);
			Assert.Contains("[UI_Container/Canvas_CharSelect/BitboxStore] (On)", screens[2]);
			Assert.DoesNotContain("CoinStore", screens[2]);
			Assert.Contains("CoinButton (button)\n", screens[2]);
			Assert.Contains("[UI_Container/Canvas_CharSelect/BitboxOpen] (On)", screens[3]);
			Assert.Contains("rarityTextRare", screens[3]);
			Assert.Contains("[UI_Container/Canvas_CharSelect/BitboxStore] (On)", screens[4]);
			// 1000 less the 250 Rare price leaves 750.
			Assert.Equal("750", HostSession.Pref(screens[4], "coins"));
			// The revealed item must be one of the six rare items queried on the script's last
			// line.
			Assert.Contains(Regex.Match(screens[3], "itemText = \"(.*)\"").Groups[1].Value, new[] { "CORA COMET", "FINN FROST", "CARBON RACKET", "GRAPHITE RACKET", "SUN VISOR", "PRO HEADBAND" });
			// Exactly one of the six queried keys reads 1, so one box unlocks one item.
			Assert.Single(Regex.Matches(screens[4], "unlocked_\\w+ = 1"));
		}
	}

	[Fact]
	public void BitBoxesNeverUnlockAnOwnedItemAndShowFullWhenNoneIsLeft()
	{
		using (HostSession host = new HostSession())
		{
			// Four Common boxes are opened after tap I, with a second's wait after each.
			string output = host.Run(Menu + "tap I; press BitBox; " + string.Concat(Enumerable.Repeat("press Common; wait 1; ", 4))
				+ "show; prefs coins character_unlocked_Duke character_unlocked_Maple racket_unlocked_Training hat_unlocked_Sweatband");
			string screen = HostSession.LastScreen(output);
			// With all four common items owned, the Common box is disabled and its price reads
			// FULL. The Rare box still shows 250.
			Assert.Contains("Common (button, disabled)\n    Label = \"COMMON\"\n    Price = \"FULL\"", screen);
			Assert.Contains("Price = \"250\"", screen);
			// All four common items are owned after four boxes, so no box unlocked an item that
			// was already owned.
			Assert.Equal("600", HostSession.Pref(output, "coins"));
			foreach (string key in new[] { "character_unlocked_Duke", "character_unlocked_Maple", "racket_unlocked_Training", "hat_unlocked_Sweatband" })
				Assert.Equal("1", HostSession.Pref(output, key));
		}
	}

	[Fact]
	public void ShortOfCoinsNothingIsBoughtAndCoinsNeverDrop()
	{
		using (HostSession host = new HostSession())
		{
			// 50 coins cover neither the Common box nor the 500 character.
			File.WriteAllText(host.PrefsFile, "{\"coins\":50}");
			string output = host.Run(Menu + "press BitBox; press Common; press Close; press Back; press Shop; wait 1; " + Carousel + "0.3889; frames 2; press Buy; show; prefs coins character_unlocked_Duke racket_unlocked_Training hat_unlocked_Sweatband");
			Assert.Contains("[UI_Container/Canvas_CharSelect/CoinStore] (On)", HostSession.LastScreen(output));
			// Coins are still 50 after both attempts, and nothing was unlocked.
			Assert.Equal("50", HostSession.Pref(output, "coins"));
			Assert.Equal("(unset)", HostSession.Pref(output, "character_unlocked_Duke"));
			Assert.Equal("(unset)", HostSession.Pref(output, "racket_unlocked_Training"));
			Assert.Equal("(unset)", HostSession.Pref(output, "hat_unlocked_Sweatband"));
		}
	}

	[Fact]
	public void ALockedResultsBitBoxPanelOpensNothingAndTakesNoCoins()
	{
		PlayerPrefs.SetInt("coins", 50);
		// The panel is built bare in code, so it has only the quality nodes set on the next line.
		BitBox_UnlockPanel panel = new GameObject("panel").AddComponent<BitBox_UnlockPanel>();
		panel.qualityNodes = new List<GameObject> { new GameObject("c"), new GameObject("r"), new GameObject("e") };
		panel.Trigger(2, null, null, null);
		panel.TriggerLocked();
		panel.UnlockPressed();
		// UnlockPressed on a locked panel takes nothing from the 50 coins.
		Assert.Equal(50, PlayerPrefs.GetInt("coins"));
	}

	[Fact]
	public void J15_CoinStoreShowsStorePricesUnpaidPackGivesNothingVideoGives50AndCloseReturns()
	{
		using (HostSession host = new HostSession())
		{
			// One launch. Pack1 is pressed with no payment made, then OK, then WatchVideo, then
			// Close.
			string output = host.Run(Menu + "press CoinButton; wait 1; show; press Pack1; show; prefs coins; press OK; press WatchVideo; prefs coins; press Close; show");
			string[] screens = output.Split("--- screen");
			Assert.Contains("Pack0 (button)\n    Price = \"0.99\"\n    Coins = \"800\"", screens[1]);
			Assert.Contains("Pack4 (button)\n    Price = \"49.99\"\n    Coins = \"65000\"", screens[1]);
			Assert.Contains("CoinButton (button, disabled)", screens[1]);
			// Pack1 buys coins_5000, and the store log declines it as unpaid. That log sits inside
			// screens[1], since the piece runs up to the next show.
			Assert.Contains("[store] purchase coins_5000: unpaid, declined", screens[1]);
			Assert.Contains("headerText = \"Error\"", screens[2]);
			Assert.Contains("messageText = \"Could Not Complete Purchase\"", screens[2]);
			// The failed purchase leaves coins unset.
			Assert.Equal("(unset)", HostSession.Pref(screens[2], "coins"));
			// The search starts at the WatchVideo echo, so the value read is the one printed after
			// the video.
			Assert.Equal("50", HostSession.Pref(output.Substring(output.IndexOf("> press WatchVideo")), "coins"));
			Assert.Contains("[UI_Container/Canvas/ModeSelect] (On)", screens[3]);
			Assert.DoesNotContain("CoinStore", screens[3]);
			// After Close, the coin button is enabled again; it was disabled while the store was
			// open.
			Assert.Contains("CoinButton (button)\n", screens[3]);
		}
	}

	[Fact]
	public void J16_OfferCountsDownUnpaidBuyFailsAndItExpiresAfter24Hours()
	{
		using (HostSession host = new HostSession())
		{
			// The offer is active and started an hour ago.
			File.WriteAllText(host.PrefsFile, "{\"fpp_active\":1," + StartTime(1) + "}");
			string output = host.Run(Menu + "press Offer; show; press Buy; show; press OK; show; prefs character_unlocked_Eagle fpp_active");
			string[] screens = output.Split("--- screen");
			// The countdown is 23 h, or just under it if seconds pass before the screen is
			// printed.
			Assert.Matches("Countdown = \"(23h 00m 00s|22h 59m \\d\\ds)\"", screens[1]);
			Assert.Contains("[UI_Container/Canvas/PopUp_FPP] (On)", screens[1]);
			Assert.Contains("[store] purchase fpp: unpaid, declined", screens[1]);
			Assert.Contains("messageText = \"Could Not Complete Purchase\"", screens[2]);
			Assert.Contains("[UI_Container/Canvas/PopUp_FPP] (On)", screens[3]);
			Assert.Equal("(unset)", HostSession.Pref(output, "character_unlocked_Eagle"));
			Assert.Equal("1", HostSession.Pref(output, "fpp_active"));

			// Only the start time is rewritten, moving it to 25 hours ago. Every other saved pref
			// is kept for the next launch.
			File.WriteAllText(host.PrefsFile, Regex.Replace(File.ReadAllText(host.PrefsFile), "\"fpp_start_time\":\"[^\"]*\"", StartTime(25)));
			// A later launch on the same file, with the offer now past its 24 h.
			string later = host.Run("press Play; show; prefs fpp_active fpp_expired character_unlocked_Eagle");
			Assert.DoesNotContain("Offer (button)", HostSession.LastScreen(later));
			Assert.Equal("0", HostSession.Pref(later, "fpp_active"));
			Assert.Equal("1", HostSession.Pref(later, "fpp_expired"));
			Assert.Equal("(unset)", HostSession.Pref(later, "character_unlocked_Eagle"));
		}
	}

	[Fact]
	public void TheOfferCharacterStaysOutOfBitBoxesWhileTheOfferRuns()
	{
		using (HostSession host = new HostSession())
		{
			// Three taps of I, then six Epic boxes, all while the offer is active.
			File.WriteAllText(host.PrefsFile, "{\"fpp_active\":1," + StartTime(1) + "}");
			string output = host.Run(Menu + "tap I; tap I; tap I; press BitBox; " + string.Concat(Enumerable.Repeat("press Epic; wait 1; ", 6))
				+ "prefs coins character_unlocked_Eagle character_unlocked_Blaze hat_unlocked_Wizard racket_unlocked_Nova");
			// 500 coins are left after the six boxes.
			Assert.Equal("500", HostSession.Pref(output, "coins"));
			// The offer character is never drawn, while the other epic items queried are unlocked.
			Assert.Equal("(unset)", HostSession.Pref(output, "character_unlocked_Eagle"));
			Assert.Equal("1", HostSession.Pref(output, "character_unlocked_Blaze"));
			Assert.Equal("1", HostSession.Pref(output, "hat_unlocked_Wizard"));
			Assert.Equal("1", HostSession.Pref(output, "racket_unlocked_Nova"));
		}
	}

	[Fact]
	public void J17_RestoreFromSettingsRestoresNothingWhenNothingWasPaid()
	{
		using (HostSession host = new HostSession())
		{
			// Nothing was paid, so Restore must unlock nothing and show no popup.
			string output = host.Run(Menu + "press SettingsButton; press Restore; show; prefs character_unlocked_Eagle fpp_expired");
			Assert.Contains("RestorePurchases Started", output);
			Assert.DoesNotContain("Unlocked!", output);
			Assert.DoesNotContain("Popup_Generic", HostSession.LastScreen(output));
			Assert.Equal("(unset)", HostSession.Pref(output, "character_unlocked_Eagle"));
			Assert.Equal("(unset)", HostSession.Pref(output, "fpp_expired"));
			// A second launch on the same file confirms that nothing was saved.
			Assert.Equal("(unset)", HostSession.Pref(host.Run("prefs character_unlocked_Eagle"), "character_unlocked_Eagle"));
		}
	}

	[Fact]
	public void AnOfferPaidEarlierIsReDeliveredByTheStoreAtStart()
	{
		// The prefs file path is cleared before the scene is rebuilt in this process.
		PlayerPrefs.FilePath = null;
		// A fresh start of the store: another test of this process may have started one already.
		typeof(PurchaseHandler).GetField("storeController", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
		// fpp is the offer's product id, as the store log prints it. The finally empties Owned so
		// later builds in this process own nothing.
		StandInStore.Owned.Add("fpp");
		try { Scene.Build(); }
		finally { StandInStore.Owned.Clear(); }
		// All three prefs are set during the build itself, with no input given.
		Assert.Equal(1, PlayerPrefs.GetInt("character_unlocked_Eagle"));
		Assert.Equal(1, PlayerPrefs.GetInt("fpp_expired"));
		Assert.Equal("Eagle", PlayerPrefs.GetString("selected_character"));
	}
}
