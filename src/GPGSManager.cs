using GooglePlayGames;  // General Play Games namespace which gives access to  
                        // Google Play Games functionalities  
using GooglePlayGames.BasicApi; // Core play games API - Authentication, events etc  
using UnityEngine;  // Include for basic Unity functionalities and common data sets  
using UnityEngine.SocialPlatforms;  // Common data structures & entities used within Social API  

/// <summary>  
/// Google Play Games Services Manager script
/// </summary>

public class GPGSManager : MonoBehaviour
{
    static System.Action<bool> onAuthenticate;

    void Awake()
    {
        // Before using the plugin, it must be activated  
        PlayGamesPlatform.Activate();

        // Authenticate user and log the result
        Social.localUser.Authenticate((bool success) => {
            Debug.Log("Google Play Games Authenticate: " + success);
        });
    }
}
