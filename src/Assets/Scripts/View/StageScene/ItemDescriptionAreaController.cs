/*
 * Shows a balloon describing a tapped item by scaling it up, and hides it by scaling it to zero,
 * with durations and eases taken from the serialized animation parameters. Showing and hiding
 * share one tween field, and each first kills a still-playing tween so the new request takes over
 * from the current scale. Layout, texts, icon and sound are applied in the show tween's OnStart,
 * when the animation begins rather than when the method is called.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UniFramework.Generic;

public class ItemDescriptionAreaController : MonoBehaviour
{
    /// <summary>
    /// Number suffixes for the icon resource paths; normal and premium lock share one icon, as do
    /// normal and premium stopwatch.
    /// </summary>
    private enum ItemExplainIconType
    {
        NormalBomb = 1,
        PremiumBomb = 2,
        Lock = 3,
        StopWatch = 4,
        Mitten = 5
    }

    public Image backgroundBalloon;
    public Image explainIcon;

    public Text itemName;
    public Text itemDescription;
    public Transform pointerImage;

    public ItemDescriptionAnimationParams animationParams;

    private readonly string itemExplainIconPath = "icon/itemExplain/itemExplainIcon_";

    private Tweener tween;

    public void SetItemInfoAndShow(UserItemInfo itemInfo, Transform itemPos)
    {
        if (tween != null && tween.IsPlaying())
        {
            tween.Kill();
        }

        tween = transform.DOScale(Vector3.one, animationParams.appearDuration).SetEase(animationParams.appearEase).OnStart(() =>
        {
            // Lifts the balloon by half of pointer plus balloon height above the item, less 10;
            // for example item y 300, pointer 40 and balloon 200 give 300 + 120 - 10 = 410.
            float targetPosY = itemPos.position.y + ((pointerImage.GetComponent<RectTransform>().sizeDelta.y +
                              backgroundBalloon.GetComponent<RectTransform>().sizeDelta.y) / 2);

            this.transform.position = new Vector2(this.transform.localPosition.x, targetPosY - 10f);
            // Moves the pointer horizontally to the item's x so it points at the tapped item.
            this.pointerImage.localPosition = new Vector2(itemPos.position.x, pointerImage.localPosition.y);

            this.itemName.text = SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ItemName, itemInfo.itemId.ToString());
            this.itemDescription.text = SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ItemDescription, itemInfo.itemId.ToString());

            string explainIconPath = null;
            switch (itemInfo.itemId)
            {
                case (int)ItemNo.NormalBomb:
                    // For example, NormalBomb loads the path ending in "itemExplainIcon_1".
                    explainIconPath = itemExplainIconPath + (int)ItemExplainIconType.NormalBomb;
                    break;
                case (int)ItemNo.NormalBombPremium:
                    explainIconPath = itemExplainIconPath + (int)ItemExplainIconType.PremiumBomb;
                    break;
                case (int)ItemNo.Lock:
                case (int)ItemNo.LockPremium:
                    explainIconPath = itemExplainIconPath + (int)ItemExplainIconType.Lock;
                    break;
                case (int)ItemNo.StopWatch:
                case (int)ItemNo.StopWatchPremium:
                    explainIconPath = itemExplainIconPath + (int)ItemExplainIconType.StopWatch;
                    break;
                case (int)ItemNo.Mitten:
                    explainIconPath = itemExplainIconPath + (int)ItemExplainIconType.Mitten;
                    break;
                default:
                    break;
            }

            // Items without a case leave the icon showing its previous sprite.
            if (explainIconPath != null)
            {
                explainIcon.sprite = Resources.Load<Sprite>(explainIconPath);
            }

            //SE再生
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SEIndex.ButtonTap);
        });
    }

    public void Hide()
    {
        if (tween != null && tween.IsPlaying())
        {
            tween.Kill();
        }

        tween = transform.DOScale(Vector3.zero, animationParams.disappearDuration).SetEase(animationParams.disappearEase);
    }
}

/// <summary>
/// Serializable so the eases and durations can be set on the controller in the Inspector; the
/// defaults are 0.1 seconds, linear.
/// </summary>
[Serializable]
public class ItemDescriptionAnimationParams
{
    public Ease appearEase = Ease.Linear;
    public float appearDuration = 0.1f;
    public Ease disappearEase = Ease.Linear;
    public float disappearDuration = 0.1f;
}
