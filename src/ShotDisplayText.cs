/*
 * Pops up a randomly chosen sprite above a player after a shot, picked by how charged the shot
 * was, and keeps it following that player on screen. Awake instantiates every sprite prefab once
 * as children. Show hides them all, picks one for the charge level and points Update at the
 * target. FinishRound sends per-level show counts to Unity Analytics and clears them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class ShotDisplayText : MonoBehaviour {
    public Camera uiCamera;
    public Canvas canvas;
    public Text text;
    public float pixelsOffsetFromPlayerX;
    public float pixelsOffsetFromPlayerY = 100;
    public float spriteScale = 100;
    
    GameObject target;

    [System.Serializable]
    public class MessageData
    {
        public List<GameObject> spritePrefabs;

        [HideInInspector]
        public List<GameObject> spriteInstances;

        [HideInInspector]
        public int timeShown = 0;
    }

    public List<MessageData> messages;

    public static ShotDisplayText Instance;

	// Use this for initialization
	public void Awake () {
        if(Instance == null)
        {
            Instance = this;
        }

        foreach (MessageData message in messages)
        {
            foreach (GameObject prefab in message.spritePrefabs)
            {
                if (prefab == null)
                {
                    // A null prefab still gets a null slot so instance indices line up with prefab
                    // indices; if Show picks that slot it shows nothing.
                    message.spriteInstances.Add(null);
                    continue;
                }

                GameObject instance = Instantiate(prefab);
                instance.transform.SetParent(transform, false);
                instance.transform.localRotation = Quaternion.AngleAxis(180, Vector3.up);
                instance.transform.localScale = Vector3.one * spriteScale;
                message.spriteInstances.Add(instance);
            }
        }
	}
	
	// Update is called once per frame
	void Update () {
        if(target != null)
        {
            Vector2 pos = UnityUtil.WorldToCanvas(canvas, target.transform.position, uiCamera);

            // The horizontal offset points toward the screen centre. With an offset of 50 and a
            // width of 1024, an x of 800 is past 512 and becomes 750, while an x of 200 becomes
            // 250.
            pos.x += pixelsOffsetFromPlayerX * (pos.x > Screen.width * 0.5f ? -1 : 1 );
            pos.y += pixelsOffsetFromPlayerY;

            GetComponent<RectTransform>().localPosition = pos;
        }
	}

    public static void Show(GameObject target, float chargeLevel, bool wasServe)
    {
        // The popup is found by its scene path rather than through Instance, so the object must
        // sit at exactly that path.
        ShotDisplayText instance = GameObject.Find("UI_Container/Canvas/HUD/Popups/ShotDisplayText").GetComponent<ShotDisplayText>();

        instance.Hide();

        float powLevel = TennisCourt.instance.ball.ConvertChargePercentToEffectsLevel(chargeLevel);

        // A full charge always picks the last message; otherwise the effects level is floored, so
        // 2.7 picks message 2. An index past the list shows nothing, but the Hide above has
        // already cleared every sprite.
        int messageIndex = (chargeLevel >= 1.0f) ? instance.messages.Count - 1 : (int)Mathf.Floor(powLevel);
        if(messageIndex < instance.messages.Count)
        {
            MessageData messageData = instance.messages[messageIndex];

            if(messageData.spriteInstances.Count == 0)
            {
                return;
            }

            // One sprite is drawn at random from the chosen message, and only the chosen message's
            // timeShown count is increased.
            int randomSprite = Random.Range(0, messageData.spriteInstances.Count);

            if(messageData.spriteInstances[randomSprite] == null)
            {
                return;
            }

            messageData.timeShown++;

            messageData.spriteInstances[randomSprite].SetActive(true);
            UnityUtil.SetLayerRecursive(messageData.spriteInstances[randomSprite], instance.gameObject);

            instance.text.text = string.Empty;
            instance.target = target;
            instance.GetComponent<Animator>().SetTrigger("On");
            // Positions the popup on its target straight away instead of waiting for the next
            // Update.
            instance.Update();
        }
    }

    void Hide()
    {
        foreach (MessageData message in messages)
        {
            foreach (GameObject spriteInstance in message.spriteInstances)
            {
                if (spriteInstance != null)
                {
                    spriteInstance.gameObject.SetActive(false);
                }
            }
        }
    }

    public void FinishRound()
    {
        Dictionary<string, object> customEventValues = new Dictionary<string, object>();
        for (int i = 0; i < messages.Count; ++i)
        {
            // Keys run "Power Level: 0", "Power Level: 1" and so on. Each count is zeroed after it
            // is read, so the next round counts from scratch.
            customEventValues.Add("Power Level: " + i, messages[i].timeShown);
            messages[i].timeShown = 0;
        }

        Analytics.CustomEvent("Shot Power", customEventValues);
    }
}
