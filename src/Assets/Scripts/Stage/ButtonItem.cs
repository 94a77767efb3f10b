/*
 * Drives one item button in the stage UI. InitImages picks the backgrounds and the disabled
 * overlay from the item's temporary status and the stage's usable item list, and
 * IsUsableItemButton later reads that overlay back. The selected and unselected effects swap the
 * background objects and start or stop the AutoScale animation. The pickup effect grows the effect
 * transform while fading and rotating it, then resets it and calls the caller's callback. Awake
 * must run before the pickup effect, because it caches the effect's Image and AutoRotate.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UniFramework.Generic;

public class ButtonItem : MonoBehaviour
{
    public GameObject buttonBgGroup;
    public GameObject normalBackground;
    public GameObject selectedBackground;
    public GameObject iconBgGroup;
    public GameObject greenBg;
    public GameObject blueBg;
    public Button image;
    public GameObject frameObject;
    public Image frameImage;
    public Text count;
    public Transform getItemEffect;
    public AutoScale scale;
    public GameObject imageSwitchObject;
    public GameObject disableImage;

    public GetItemEffectAnimationParams animationParams;
    
    private Image effectImage;
    private Tweener tween;
    private AutoRotate rotate;
    public ItemData itemData { get; set; }

    void Awake()
    {
        effectImage = getItemEffect.GetComponent<Image>();
        rotate = getItemEffect.GetComponent<AutoRotate>();
    }

    public void SetChildrenVisibility(bool visibility)
    {
        buttonBgGroup.SetActive(visibility);
        iconBgGroup.SetActive(visibility);
        image.gameObject.SetActive(visibility);
        frameObject.SetActive(visibility);
        count.gameObject.SetActive(visibility);
    }
    
    public void InitImages(int itemId, StageHandle sh)
    {
        var isTemporaryItem = SingletonMonoBehaviour<MasterDataManager>.Instance.IsTemporaryItem(itemId);
        greenBg.SetActive(isTemporaryItem);
        blueBg.SetActive(!isTemporaryItem);
        frameImage.gameObject.SetActive(!isTemporaryItem);
        // The overlay shows only for a non-temporary item that is missing from the stage's
        // usableItemIds, so temporary items are never shown as disabled.
        disableImage.SetActive(!sh.usableItemIds.Contains(itemId) && !isTemporaryItem);
    }

    // 取得時にアイテムから湧き出てくるエフェクト
    public void PlayGetItemEffectAnimation(System.Action onComplete)
    {
        // A call made while the scale tween is still playing is ignored, and its onComplete
        // callback never runs.
        if (tween != null && tween.IsPlaying()) return;
        
        // Restores full opacity, since the previous run's fade leaves the image transparent.
        effectImage.color = Color.white;
        // The fade starts with the scale tween but waits fadeDelay. With the defaults (0.3s scale,
        // 0.2s delay, 0.3s fade), the fade ends at about 0.5s, after the scale has completed.
        tween = getItemEffect
            .DOScale(Vector2.one, animationParams.scaleDuration)
            .SetEase(animationParams.scaleEase)
            .OnStart(() =>
            {
                effectImage
                    .DOFade(0, animationParams.fadeDuration)
                    .SetDelay(animationParams.fadeDelay);
                rotate.StartAnimation();
            })
            .OnComplete(() =>
            {
                // Shrinks the effect back to zero, so the next play grows from nothing again.
                getItemEffect.transform.localScale = Vector2.zero;
                rotate.StopAnimation();
                tween.Kill();
                onComplete();
            });
    }

    public void PlaySelectedEffect()
    {
        // 選択枠の表示切替
        normalBackground.SetActive(false);
        selectedBackground.SetActive(true);
        // アイテムを選択時に、下から上に移動する演出
        scale.StartAnimation();
        // アイテム選択時の演出
        imageSwitchObject.SetActive(true);
    }

    public void StopSelectedEffect()
    {
        // 選択枠の非表示切替
        normalBackground.SetActive(true);
        selectedBackground.SetActive(false);
        scale.StopAnimation();
        // アイテム未選択時の演出
        imageSwitchObject.SetActive(false);
        // Puts the icon back to unit scale once the selection animation stops.
        image.transform.localScale = Vector2.one;
    }

    public bool IsUsableItemButton()
    {
        // Reads back the overlay that InitImages set. activeInHierarchy is also false when any
        // parent is inactive, so the button counts as usable in that case.
        return !disableImage.activeInHierarchy;
    }
}
