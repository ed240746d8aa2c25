/*
 * Offers one bit box unlock at a given quality. Trigger shows that quality's node and stores up to
 * three candidate items. UnlockPressed charges the store's cost for that quality and hands one
 * randomly chosen non-null candidate to BitboxOpen. BitboxOpen's callback, UnlockSequenceFinished,
 * re-shows the panel and tells the results screen. TriggerLocked shows the panel with no node and
 * a quality of -1.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


public class BitBox_UnlockPanel : MonoBehaviour
{

    public BitboxOpen bitBoxOpen;
    public BitboxStore bitBoxStore;
    public Results_Screen resultsScreen;

    public List<GameObject> qualityNodes;
    private GameData.CharacterData characterToUnlock;
    private GameData.RacketData racketToUnlock;
    private GameData.HatData hatToUnlock;
    private int quality;

    public void Trigger(int quality, GameData.CharacterData characterToUnlock, GameData.RacketData racketToUnlock, GameData.HatData hatToUnlock)
    {
        // turn on the appropriate node
        for (int i = 0; i < qualityNodes.Count; i++)
        {
            qualityNodes[i].SetActive(i == quality);
        }

        this.characterToUnlock = characterToUnlock;
        this.racketToUnlock = racketToUnlock;
        this.hatToUnlock = hatToUnlock;
        this.quality = quality;

        gameObject.SetActive(true);
    }

    public void TriggerLocked()
    {
        // turn off all the node
        for (int i = 0; i < qualityNodes.Count; i++)
        {
            qualityNodes[i].SetActive(false);
        }
        quality = -1;

        gameObject.SetActive(true);
    }

    public void UnlockPressed()
    {
        // -1 comes from TriggerLocked, so a locked panel charges nothing and opens nothing.
        if (quality < 0)
            return;

        AudioController.Play("BitBox_End");
        gameObject.SetActive(false);

        GameData.AdjustCoinCount(-bitBoxStore.UnlockCostForQuality(quality));

        int count = 0;

        if (characterToUnlock != null)
        {
            count++;
        }
        if (racketToUnlock != null)
        {
            count++;
        }
        if (hatToUnlock != null)
        {
            count++;
        }


        // Random.Range with ints excludes the upper bound, so each stored candidate is equally
        // likely: with only a racket and a hat, the character check is skipped and unlockId is
        // left unchanged, so 0 picks the racket and 1 the hat.
        int unlockId = Random.Range(0, count);

        if (characterToUnlock != null && unlockId == 0)
        {
            bitBoxOpen.Show(UnlockSequenceFinished, characterToUnlock);
            return;
        }
        if (characterToUnlock != null)
            unlockId--;
        if (racketToUnlock != null && unlockId == 0)
        {
            bitBoxOpen.Show(UnlockSequenceFinished, racketToUnlock);
            return;
        }
        bitBoxOpen.Show(UnlockSequenceFinished, hatToUnlock);
    }

    public void UnlockSequenceFinished()
    {
        gameObject.SetActive(true);
        resultsScreen.OnBitBoxOpenSequenceComplete();
    }

}
