using UnityEngine;
using UnityEngine.UI;

public class CoinDisplay : MonoBehaviour 
{
    public static CoinDisplay instance = null;  // Singleton
    public Text coinText;                       // Coin display text
    public Button button;                       // Button reference
	public CharacterSelect2D characterSelect2D;	// Reference to the 2D character select screen (Main game)

    public static void Show()
    {
        // Get the display
        CoinDisplay display = Get();
        
        // Transition in and update
        Panel p = display.GetComponent<Panel>();
        p.Transition(p.defaultOnTransition);
        display.characterSelect2D.OnEnterCoinStore();
        display.Update();
    }

    public void Update()
    {
        // Update number of coins shown on display
        coinText.text = (GameData.GetCoins()).ToString();
    }

    public static CoinDisplay Get()
    {
        GameObject canvasCharSelect = GameObject.Find("UI_Container/Canvas_CharSelect/Currency");
        return canvasCharSelect.GetComponent<CoinDisplay>();
    }

    public void OnEnterCoinStore()
    {
        // Disable input on the coin store button, but leave the UI visible over the Coin Store screen
        button.interactable = false;
		characterSelect2D.OnEnterCoinStore();
    }

    public void OnExitCoinStore()
    {
        // Re-enable the button and notify the 2D char select
        button.interactable = true;
		characterSelect2D.OnReturnFromCoinStore();
    }
}
