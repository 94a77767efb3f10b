/*
 * Switches the stage view between the world map and hunter mode behind a fade. On the first switch
 * it instantiates the current hunter's animation prefab under hunterParent. It then fades an
 * overlay to opaque, flips the active state of both objects, and fades the overlay out and hides
 * it.
 */
using System;
using UnityEngine;
using DG.Tweening;
using UniFramework.Generic;

public class HunterModeController : MonoBehaviour
{
    public GameObject hunterMode;
    public GameObject worldMap;
    public UnityEngine.UI.Image fadeImage;

    public Transform hunterParent;

    public FadeAnimationParams animationParams;

    /// <summary>
    /// Created once and reused, so later changes to the current hunter id do not replace it.
    /// </summary>
    private GameObject hunterAnimation;

    public void SwitchHunterModeVisibility()
    {
        if (hunterAnimation == null)
        {
            hunterAnimation = Instantiate(GetHunterAnimationPrefab(), hunterParent);
        }

        // Alpha is reset to 0 so every fade-in starts from fully transparent white.
        this.fadeImage.color = new Color(1f, 1f, 1f, 0f);
        FadeIn();
    }

    private void FadeOut()
    {
        this.fadeImage.DOFade(0f, animationParams.fadeDuration).SetEase(Ease.Linear).OnComplete(() =>
        {
            this.fadeImage.gameObject.SetActive(false);
        });
    }

    private void FadeIn()
    {
        this.fadeImage.gameObject.SetActive(true);
        this.fadeImage.DOFade(1f, animationParams.fadeDuration).SetEase(Ease.Linear).OnComplete(() =>
        {
            // Toggled while the overlay is fully opaque, so the swap happens out of sight.
            this.worldMap.SetActive(!this.worldMap.activeInHierarchy);
            this.hunterMode.SetActive(!this.hunterMode.activeInHierarchy);
            FadeOut();
        });
    }

    private GameObject GetHunterAnimationPrefab()
    {
        return SingletonMonoBehaviour<MasterDataManager>.Instance.GetHunterAnimationPrefab(SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo().userHunterModeInfo.currentHunterId);
    }
}

[Serializable]
public class FadeAnimationParams
{
    public float fadeDuration = 0.2f;
}
