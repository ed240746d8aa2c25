/*
 * Each time the object is enabled, sets its sprite and uniform scale from the first entry that
 * matches the current language. If no entry matches, both are left as they were.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShotDisplayTextLanguageSwitcher : MonoBehaviour
{
    [System.Serializable]
    public struct SpriteData
    {
        public Language language;
        public Sprite spriteImage;
        public float scale;
    }

    public List<SpriteData> spriteData;

    public void OnEnable()
    {
        Language currLang = Localisation.CurrentLanguage;
        foreach(SpriteData data in spriteData)
        {
            if(data.language == currLang)
            {
                GetComponent<SpriteRenderer>().sprite = data.spriteImage;
                GetComponent<Transform>().localScale = Vector3.one * data.scale;
                return;
            }
        }
    }
}
