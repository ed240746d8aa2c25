/*
 * Debug overlay toggled by clicking or tapping a hidden hotspot: Update flips the visible flag,
 * and OnGUI then draws immediate-mode buttons that add coins, unlock everything or reset save
 * data, plus win and lose shortcuts shown only while a match is in progress.
 */
using UnityEngine;

public class DeviceDebugMenu : MonoBehaviour
{
    public float sizeAsPercentOfScreen = 0.1f;              // The size of the button as a percentage of the screen, both width & height
    private bool visible = false;

    // Update is called once per frame
    void Update ()
    {
	    if(Input.GetMouseButtonDown(0) && ButtonPressed(Input.mousePosition))
        {
            visible = !visible;
            return;
        }
        else
        {
            // Only a touch in its Began phase toggles, and the loop returns after the first one,
            // so two fingers in the hotspot in the same frame do not toggle twice and cancel out.
            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch touch = Input.touches[i];

                if (ButtonPressed(touch.position))
                {
                    if (touch.phase == TouchPhase.Began)
                    {
                        visible = !visible;
                        return;
                    }
                }
            }
        }
    }

    void OnGUI()
    {
        if (!visible)
        {
            return;
        }

        if (GUI.Button(new Rect(20, 20, 200, 20), "Add 1000 Coins"))
        {
            GameData.AdjustCoinCount(1000);
        }

        if (GUI.Button(new Rect(20, 60, 200, 20), "Unlock All"))
        {
            GameData.UnlockAll();
        }

        if (GUI.Button(new Rect(20, 100, 200, 20), "Reset Save Data"))
        {
            GameData.Reset();
        }

        if (GameState.instance.state == GameState.State.Match)
        {
            if (GUI.Button(new Rect(20, 140, 200, 20), "Lose Match"))
            {
                ActionCamera.instance.SetNormalCamera();
                // The result is set before OnMatchCompleted runs, so that call sees the forced win
                // or loss.
                TennisCourt.instance.playerWins = false;
                TennisCourt.instance.OnMatchCompleted();
            }

            if (GUI.Button(new Rect(20, 180, 200, 20), "Win Match"))
            {
                ActionCamera.instance.SetNormalCamera();
                TennisCourt.instance.playerWins = true;
                TennisCourt.instance.OnMatchCompleted();
            }
        }
    }

    private bool ButtonPressed(Vector2 position)
    {
        // The hotspot is a horizontally centred strip along the edge where screen y is largest,
        // since Unity screen y grows upward; with size 0.1 on a 1000x800 screen it spans x 450 to
        // 550 and y 720 to 800.
        float left = Screen.width * (0.5f - (0.5f * sizeAsPercentOfScreen));
        float right = Screen.width * (0.5f + (0.5f * sizeAsPercentOfScreen));
        float top = Screen.height * (1.0f - (sizeAsPercentOfScreen));
        float bottom = Screen.height;

        return (position.x >= left && position.x <= right && position.y >= top && position.y <= bottom);
    }
}
