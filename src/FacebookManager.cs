using UnityEngine;
using Facebook.Unity;

public class FacebookManager : MonoBehaviour {
    private void Awake() {
        if(!FB.IsInitialized) {
            // Initialize the Facebook SDK
            FB.Init(InitCallback);
        } else {
            // Already initialized, signal an app activation App Event
            FB.ActivateApp();
        }
    }

    void InitCallback() {
        if(FB.IsInitialized) {
            // Signal an app activation App Event
            FB.ActivateApp();
        } else {
            Debug.Log("Failed to Initialize the Facebook SDK");
        }
    }
}
