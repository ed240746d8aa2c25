/*
 * Fills one row of the endless mode stage list with the stage number, opponent name and PR, the
 * opponent's character and racket models, and the stage reward. For a defeated stage, the models
 * get the locked material and shader from StageInfo_Endless.instance and have their animators
 * turned off. So that screen must exist when Initialise runs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StageInfo_Endless_ScrollViewEntry : MonoBehaviour
{
    [Header("Character")]
    public GameObject lockedState;
    public GameObject characterHolder;
    public GameObject racketHolder;

    [Header("Info")]
    public Text stageNumber;
    public Text characterName;
    public Text prNumber;

    [Header("Item Rewards")]
    public GameObject rewardHolder_Character;
    public GameObject rewardHolder_Racket;
    public GameObject rewardHolder_Hat;

    [Header("Currency Rewards")]
    public GameObject rewardHolder_Coins;
    public Text rewardHolder_CoinText;

    [Header("Animators")]
    public Animator opponentTypeAnimator;
    public Animator rewardTypeAnimator;

    public void Initialise(GameData_EndlessMode.StageData stage, int stageIndex, bool defeated)
    {
        characterName.text = stage.character.name;
        stageNumber.text = (stageIndex + 1).ToString();
        // The PR shown is ten times the stage power level, so a power level of 3 shows 30.
        prNumber.text = (10 * stage.powerLevel).ToString();

        // Locking follows the defeated flag: defeated opponents are drawn with the locked look,
        // and current or upcoming ones are left as built.
        SetLockedState(TennisUtils.AddCharacterToUI(stage.character, stage.hat, characterHolder), defeated);
        SetLockedState(TennisUtils.AddRacketToUI(stage.racket, racketHolder, true), defeated);
    }

    public void InitialiseReward(GameData_EndlessMode.StageRewards rewards, bool claimed)
    {
        // Only the first matching case is shown. An already-unlocked reward falls back to its coin
        // amount; then the character, racket and hat names are tried in that order, then a plain
        // coin reward. If none applies, no trigger fires. The claimed flag picks the Claimed
        // animation over the On one.
        if(rewards.alreadyUnlocked)
        {
            rewardTypeAnimator.SetTrigger((claimed) ? "Coins_Claimed" : "Coins_On");
            rewardHolder_CoinText.text = rewards.altCoinReward.ToString();
        }
        else if (rewards.character != string.Empty)
        {
            rewardTypeAnimator.SetTrigger(claimed ? "Prize_Claimed" : "Prize_On");
            rewardHolder_Character.SetActive(true);
            // Reward names index the GameData tables directly, so each name must exist in its
            // table.
            TennisUtils.AddCharacterToUI(GameData.instance.characters[rewards.character], null, rewardHolder_Character);
        }
        else if (rewards.racket != string.Empty)
        {
            rewardTypeAnimator.SetTrigger(claimed ? "Prize_Claimed" : "Prize_On");
            rewardHolder_Racket.SetActive(true);
            TennisUtils.AddRacketToUI(GameData.instance.rackets[rewards.racket], rewardHolder_Racket, true);
        }
        else if (rewards.hat != string.Empty)
        {
            rewardTypeAnimator.SetTrigger(claimed ? "Prize_Claimed" : "Prize_On");
            rewardHolder_Hat.SetActive(true);
            TennisUtils.AddHatToUI(GameData.instance.hats[rewards.hat], rewardHolder_Hat, true);
        }
        else if (rewards.altCoinReward != 0)
        {
            rewardTypeAnimator.SetTrigger(claimed ? "Coins_Claimed" : "Coins_On");
            rewardHolder_CoinText.text = rewards.altCoinReward.ToString();
        }
    }

    /// <summary>
    /// Leaves the model untouched when isLocked is false.
    /// </summary>
    void SetLockedState(GameObject go, bool isLocked)
    {
        if (isLocked)
        {
            // The renderers' current materials are captured into these caches, which
            // SetLockedMaterials then uses when applying the locked material and shader.
            Dictionary<MeshRenderer, Material[]> meshCache = new Dictionary<MeshRenderer, Material[]>();
            Dictionary<SkinnedMeshRenderer, Material[]> skinnedCache = new Dictionary<SkinnedMeshRenderer, Material[]>();
            TennisUtils.CacheMaterials(go, ref meshCache, ref skinnedCache);
            TennisUtils.SetLockedMaterials(true, meshCache, skinnedCache, 
                StageInfo_Endless.instance.lockedCharacterMaterial,
                StageInfo_Endless.instance.lockedCharacterShader_Texture);

            // Turning off every animator under the model stops it animating, so locked models stay
            // still.
            foreach (Animator animObj in go.GetComponentsInChildren<Animator>())
            {
                animObj.enabled = false;
            }
        }
    }
}
