using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Displays the players current charge meter
/// </summary>
public class ChargeDisplayText : MonoBehaviour
{
    public static ChargeDisplayText instance = null;         // Singleton

    public Camera camera;                                    // In-game camera reference
    public Canvas canvas;                                    // Reference to the canvas holding the instance of this class
    public Text text;                                        // Reference to the text UI component of this instance of the class

    public float pixelsOffsetFromPlayerY;                    // Number of pixels offset upwards from the player
    public float pixelsOffsetFromPlayerX = 100f;             // Number of pixels offset sideways from the player

    private void Awake()
    {
        instance = this;

        Hide();
    }

    private void OnDestroy()
    {
        instance = null;
    }

    /// <summary>
    /// Shows the charge indicator
    /// </summary>
    /// <param name="target">Target object we're displaying it on</param>
    /// <param name="chargeValue">How much charge is available</param>
    public static void Show(GameObject target, float chargeValue)
    {
        if (instance != null)
        {
            instance.gameObject.SetActive(true);

            Vector3 worldPosition = target.transform.position;
            Vector2 pos = UnityUtil.WorldToCanvas(instance.canvas, worldPosition, instance.camera);

            // Offset sideways depending on which side of the world origin the target is on
            pos.x += instance.pixelsOffsetFromPlayerX * ((worldPosition.x < 0) ? 1 : -1);

            pos.y += instance.pixelsOffsetFromPlayerY;
            instance.GetComponent<RectTransform>().localPosition = pos;

            instance.text.text = ((int)chargeValue).ToString();
        }
    }

    /// <summary>
    /// Hides the charge indicator
    /// </summary>
    public static void Hide()
    {
        if (instance != null)
        {
            instance.gameObject.SetActive(false);
        }
    }
}
