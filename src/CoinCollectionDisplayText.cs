using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Displays the coins collected at a court item pick-up
/// </summary>
public class CoinCollectionDisplayText : MonoBehaviour
{
    public static CoinCollectionDisplayText instance = null;  // Singleton

    public Camera camera;                                    // In-game camera reference
    public Canvas canvas;                                    // Reference to the canvas holding the instance of this class
    public Text text;                                        // Reference to the text UI component of this instance of the class

    public float pixelsOffsetFromTargetY;                    // Number of pixels offset upwards from the target
    public float pixelsOffsetFromTargetX;                    // Number of pixels offset sideways from the target

    public float displayTime = 1f;                           // Seconds the text stays on screen
    private float timeRemaining;

    private void Awake()
    {
        instance = this;

        Hide();
    }

    private void OnDestroy()
    {
        instance = null;
    }

    private void Update()
    {
        timeRemaining -= Time.deltaTime;

        if (timeRemaining <= 0)
        {
            Hide();
        }
    }

    /// <summary>
    /// Shows the coins collected
    /// </summary>
    /// <param name="target">Target object we're displaying it on</param>
    /// <param name="coins">Number of coins collected</param>
    public static void Show(GameObject target, int coins)
    {
        if (instance != null)
        {
            instance.gameObject.SetActive(true);
            instance.timeRemaining = instance.displayTime;

            Vector2 pos = UnityUtil.WorldToCanvas(instance.canvas, target.transform.position, instance.camera);
            pos.x += instance.pixelsOffsetFromTargetX;
            pos.y += instance.pixelsOffsetFromTargetY;
            instance.GetComponent<RectTransform>().localPosition = pos;

            instance.text.text = "+" + coins;
        }
    }

    /// <summary>
    /// Hides the coin text
    /// </summary>
    public static void Hide()
    {
        if (instance != null)
        {
            instance.gameObject.SetActive(false);
        }
    }
}
