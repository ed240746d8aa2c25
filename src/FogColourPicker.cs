/*
 * Applies per-court fog to the global RenderSettings. Awake registers the singleton and OnDestroy
 * clears it, so SetCourt needs a live instance. SetCourt copies the fog fields of the entry whose
 * courtPrefab matches the given prefab. If nothing matches, it retries with null, so an entry with
 * an empty courtPrefab acts as the default.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class FogColourPicker : MonoBehaviour {
    public static FogColourPicker instance;

    public List<LightData> lightData;

    private void Awake() {
        instance = this;
    }

    private void OnDestroy() {
        instance = null;
    }

    public static void SetCourt(GameObject prefab) {
        // The first matching entry wins, and any later duplicates for the same prefab are ignored.
        foreach(LightData data in instance.lightData) {
            if(data.courtPrefab == prefab) {
                RenderSettings.fog = data.fogEnabled;
                RenderSettings.fogColor = data.fogColour;
                RenderSettings.fogDensity = data.fogDensity;
                RenderSettings.fogMode = data.fogMode;
                RenderSettings.fogStartDistance = data.fogModeLinearBegin;
                RenderSettings.fogEndDistance = data.fogModeLinearEnd;
                return;
            }
        }

        // This check ends the retry: a null lookup that finds no entry just returns and leaves the
        // fog unchanged.
        if(prefab != null) {
            // Didn't find a match, so just pick some default values
            SetCourt(null);
        }
    }

    [Serializable]
    public class LightData {
        public GameObject courtPrefab;

        public bool fogEnabled;
        public Color fogColour;
        public FogMode fogMode;
        public float fogDensity;
        public float fogModeLinearBegin;
        public float fogModeLinearEnd;
    }
}
