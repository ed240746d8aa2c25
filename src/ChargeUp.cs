/*
 * Tracks a player's shot charge and shows matching particle effects and sound for each charge
 * level listed in chargeUpData. Initialise creates one hidden player effect and one hidden racket
 * effect per level, and it must run before the update calls, which read the player. The position
 * overload of UpdateChargeState accumulates time while the player stays near a point and feeds a 0
 * to 1 value into the percent overload. That overload picks the level, swaps effects and sound,
 * and refreshes the gauge. ClearChargeState hides everything and resets the level to -1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ChargeUpData
{
    public GameObject playerPFX;
    public GameObject racketPFX;
    public string sfx;
    public float chargePercentRequired; // 0 ... 1
    [HideInInspector]
    public GameObject playerPFXInstance;
    [HideInInspector]
    public GameObject racketPFXInstance;
}
[Serializable]
public class ChargeUpState : MonoBehaviour
{
    private TennisPlayer_Base player;
    public List<ChargeUpData> chargeUpData;

    public bool isCharging { get; private set; }
    public float chargeTime { get; private set; }
    public float chargeValue { get; private set; }

    private GameObject playerChargePFX;
    private GameObject racketChargePFX;
    [HideInInspector]
    public bool shouldShowUI;

    /// <summary>
    /// -1 means no level is shown; the position overload of UpdateChargeState reports a charge
    /// start when this moves from -1 to a level.
    /// </summary>
    private int currentChargeLevel = -1;

    public void Initialise(TennisPlayer_Base player)
    {
        this.player = player;
        foreach (var data in chargeUpData)
        {
            data.playerPFXInstance = GameObject.Instantiate(data.playerPFX);
            data.racketPFXInstance = GameObject.Instantiate(data.racketPFX);
            data.playerPFXInstance.SetActive(false);
            data.racketPFXInstance.SetActive(false);
            // Parented with worldPositionStays false, so each effect keeps its prefab-local offset
            // on the character or racket mesh node.
            data.playerPFXInstance.transform.SetParent(player.meshNodeCharacter.transform, false);
            data.racketPFXInstance.transform.SetParent(player.meshNodeRacket.transform, false);
        }
        chargeTime = 0.0f;
        chargeValue = 0.0f;
        isCharging = false;
    }

    [Obsolete]
    public void Initialise(GameObject player, GameObject racket)
    {
    }

    public void UpdateChargeState(float chargePercent)
    {
        int newChargeLevel = 0;
        chargeValue = Mathf.Clamp01(chargePercent);
        // Takes the last index in list order whose threshold is met, or 0 when none is; e.g.
        // thresholds 0, 0.5 and 1 with a value of 0.6 give level 1.
        for (int i = 0; i < chargeUpData.Count; ++i)
        {
            if (chargeValue >= chargeUpData[i].chargePercentRequired)
            {
                newChargeLevel = i;
            }
        }

        // With an empty list the level stays 0, and the Count check then blocks any display.
        if (newChargeLevel != currentChargeLevel && newChargeLevel < chargeUpData.Count)
        {
            // change charge state
            ClearChargeState(false);
            currentChargeLevel = newChargeLevel;
            chargeValue = chargePercent;
            var data = chargeUpData[currentChargeLevel];
            playerChargePFX = ShowPFX(chargeUpData[currentChargeLevel].playerPFXInstance);
            racketChargePFX = ShowPFX(chargeUpData[currentChargeLevel].racketPFXInstance);
            AudioController.Play(data.sfx);
            isCharging = true;
        }

        // Update charge gauge
        ShowUI();
    }

    public bool UpdateChargeState(Vector3 location, float distance, float timeRequired)
    {
        int previousChargeLevel = currentChargeLevel;
        if (Vector3.Magnitude(location - player.transform.position) <= distance)
        {
            chargeTime += TennisCourt.deltaTime;
            // e.g. 1 second inside the range with timeRequired 2 gives 0.5.
            chargeValue = Mathf.Clamp01(chargeTime / timeRequired);
            UpdateChargeState(chargeValue);
            isCharging = true;
            ShowUI();
        }
        else
        {
            // outside where you can charge
            ClearChargeState(true);
            chargeTime = 0.0f;
            chargeValue = 0.0f;
            isCharging = false;
        }

        // True only on the call where charging starts from no level.
        return previousChargeLevel == -1 && currentChargeLevel >= 0;
    }

    public void ClearChargeState(bool hideUI = true)
    {
        HidePFX(ref playerChargePFX);
        HidePFX(ref racketChargePFX);
        // Stops the sound of every level, not only the current one.
        foreach (var data in chargeUpData)
        {
            AudioController.Stop(data.sfx);
        }
        currentChargeLevel = -1;
        chargeValue = 0.0f;
        isCharging = false;
        if (hideUI)
        {
            HideUI();
        }
    }

    private GameObject ShowPFX(GameObject pfx)
    {
        if (pfx != null)
        {
            pfx.SetActive(true);
            var particleSystems = pfx.GetComponentsInChildren<ParticleSystem>();
            foreach (var p in particleSystems)
            {
                // Clearing before Play restarts the particles from empty.
                p.Clear();
                p.Play();
            }
        }
        return pfx;
    }

    private void HidePFX(ref GameObject pfx)
    {
        if (pfx != null)
        {
            pfx.SetActive(false);
            pfx = null;
        }
    }

    public void ShowUI()
    {
       if( shouldShowUI )
       {
            ChargeGauge.Show(player.gameObject, chargeValue);
            // The text shows the rating scaled by charge; rating 80 at 0.5 shows 40.
            ChargeDisplayText.Show(player.gameObject, player.stats.rating * chargeValue);
        }
    }

    public void HideUI()
    {
        if (shouldShowUI)
        {
            ChargeGauge.Hide(true);
            ChargeDisplayText.Hide();
        }
    }

    public void OnPause(bool pause)
    {
        float playbackSpeed = pause ? 0.0f : 1.0f;
        foreach (var data in chargeUpData)
        {
            if (data.playerPFXInstance != null)
            {
                // Passing true includes inactive children, so hidden effects are frozen as well.
                var particleSystems = data.playerPFXInstance.GetComponentsInChildren<ParticleSystem>(true);
                foreach (var p in particleSystems)
                {
                    p.playbackSpeed = playbackSpeed;
                }
            }
            if (data.racketPFXInstance != null)
            {
                var particleSystems = data.racketPFXInstance.GetComponentsInChildren<ParticleSystem>(true);
                foreach (var p in particleSystems)
                {
                    p.playbackSpeed = playbackSpeed;
                }
            }
        }
    }
}
