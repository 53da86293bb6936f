/*
 * Counts the NFT master achievement once. The first NftCountCheck call sets the
 * SaveVariable-tagged flag and, after 0.15 s of real time, adds one step to AchievementManager;
 * later calls do nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using SavingSystem;
using UnityEngine.UI;

public class NFTMasterAchievement : MonoBehaviour
{
    // data

    [SaveVariable]
    public bool nftItemViewed;
    IEnumerator NftMaster()
    {
        yield return new WaitForSecondsRealtime(0.15f);
        SavingSystem.AchievementManager.IncrementStep(SavingSystem.AchievementManager.Index.NFTMASTER);
    }
    public void NftCountCheck()
    {
        if(!nftItemViewed)
        {
            nftItemViewed = true;
            StartCoroutine(NftMaster());
            return;
        }
    }
}
