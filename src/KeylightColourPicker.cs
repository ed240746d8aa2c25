/*
 * Sets the key light's colour and intensity from the lightData entry whose courtPrefab matches the
 * court. SetCourt is static and uses the instance registered in Awake.
 */
using UnityEngine;
using System.Collections.Generic;

public class KeylightColourPicker : MonoBehaviour
{
    public static KeylightColourPicker instance;

    public Light targetLight;

    [System.Serializable]
    public class LightData
    {
        public GameObject courtPrefab;
        public Color keyLightColour;
        public float keyLightIntensity;
    }

    public List<LightData> lightData;

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        instance = null;
    }

    public static void SetCourt(GameObject prefab)
    {
        foreach(var d in instance.lightData)
        {
            if(d.courtPrefab == prefab)
            {
                instance.targetLight.color = d.keyLightColour;
                instance.targetLight.intensity = d.keyLightIntensity;
                return;
            }
        }

        // An unmatched court falls back to the entry with no court prefab, if there is one. If
        // none matches either, the light is left unchanged.
        if(prefab != null)    // just to catch any prefabs that haven't yet been added
        {
            SetCourt(null);
        }
    }
}

/// <summary>
/// Serializable container pairing a font with the languages it covers.
/// </summary>
[System.Serializable]
public class LanguageSettings
{
    public Font font;
    public List<Language> languages;
}

[System.Serializable]
public class FontGroup
{
    public List<LanguageSettings> languageSettings;
}
