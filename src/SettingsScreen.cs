/*
 * Handles settings screen buttons: opening the privacy policy in the browser, cycling the display
 * language and asking the store to restore past purchases.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class SettingsScreen : MonoBehaviour
{
    public void OnPrivacyButtonPressed()
    {
        Application.OpenURL("https://www.veltenorstudios.com/privacy-policy");
    }

    public void OnLanguageSelectPressed()
    {
        Localisation.Inst.CycleLanguage();
    }

    public void OnRestoreTransactionsPressed()
    {
        PurchaseHandler.RestoreTransactions();
    }

    private void OnTransactionRestored(string productID)
    {
        // A restored product with this ID records the purchase as complete and announces the
        // character it unlocks, which is looked up through GameData.
        if (productID == "FPP")
        {
            GameData.FppPurchaseComplete();

            GameData.CharacterData fppCharacter = GameData.instance.characters[GameData.GetFppCharacterID()];
            PopUp_Generic.Show("Success", fppCharacter.name + " Unlocked!", "Ok", null);
        }
    }
}
