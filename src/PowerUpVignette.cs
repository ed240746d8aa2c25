using UnityEngine;

/// <summary>
/// Full screen overlay for the active power-up or hyper mode
/// </summary>
public class PowerUpVignette : MonoBehaviour
{
    public static PowerUpVignette instance = null;  // Singleton

    public GameObject hyperMode;                    // Overlay shown during hyper mode
    public GameObject chargeSpeed;                  // Overlay shown during the charge speed power-up
    public GameObject movementSpeed;                // Overlay shown during the movement speed power-up

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        instance = null;
    }

    /// <summary>
    /// Hides every overlay
    /// </summary>
    public static void Hide()
    {
        if (instance != null)
        {
            instance.hyperMode.SetActive(false);
            instance.chargeSpeed.SetActive(false);
            instance.movementSpeed.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the hyper mode overlay
    /// </summary>
    public static void ShowHyperMode()
    {
        if (instance != null)
        {
            Hide();
            instance.hyperMode.SetActive(true);
        }
    }

    /// <summary>
    /// Shows the overlay for a power-up
    /// </summary>
    public static void Show(CourtItem.Type type)
    {
        if (instance != null)
        {
            Hide();
            instance.chargeSpeed.SetActive(type == CourtItem.Type.ChargeSpeedMultiplier);
            instance.movementSpeed.SetActive(type == CourtItem.Type.MovementSpeedMultiplier);
        }
    }
}
