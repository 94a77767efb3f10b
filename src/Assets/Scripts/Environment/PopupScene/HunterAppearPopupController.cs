/*
 * Plays a one-shot "hunter appeared" popup that shows a hunter's localized name and image, then
 * closes itself. OnOpen checks the hunter id, fills the name and image, opens the popup and starts
 * a chain of tweens. The background halves move into place, then the hunter image scales up while
 * a warning image blinks. After a pause, a coroutine stops the blink, fades the listed images and
 * texts, and closes the popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniFramework;
using UniFramework.Generic;
using DG.Tweening;

public class HunterAppearPopupController : BasePopupController
{
    /// <summary>
    /// The value under this key must be a boxed int greater than zero, or the popup closes at once.
    /// </summary>
    public const string PARAM_HUNTER_ID = "hunterId";

    //アニメーション用
    public Transform bgTop;
    public Transform bgBottom;
    public Text hunterNameText;
    public Image hunterImage;
    public Image warning;
    public Image[] fadeOutTargetImage;
    public Text[] fadeOutTargetText;
    /// <summary>
    /// With the default values the popup stays open for about 0.5 + 0.3 + 0.3 + 2 + 0.2 = 3.3
    /// seconds.
    /// </summary>
    public HunterAppearAnimationParams animationParams;

    public override void OnOpen(Dictionary<string, object> arguments)
    {
        // The cast throws if the stored value is not an int, for example a long or a string.
        if (arguments != null && arguments.ContainsKey(PARAM_HUNTER_ID) && (int)arguments[PARAM_HUNTER_ID] > 0)
        {
            int hunterId = (int)arguments[PARAM_HUNTER_ID];
            hunterNameText.text = SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.HunterName, hunterId.ToString());
            hunterImage.sprite = SingletonMonoBehaviour<MasterDataManager>.Instance.GetHunterImage(hunterId);
            
            OpenPopup(arguments);//背景をクリック不可に

            StartAnimation();
        }
        else{
            // A missing, null or non-positive id closes the popup without any animation.
            Close();
        }
    }

    private Tweener centeringTween;
    private Tweener scaleTween;
    private Tweener fadeTween;
    private void StartAnimation() {
        // These checks stop a second call from starting a new chain while the first is still
        // moving.
        if (centeringTween != null && centeringTween.IsPlaying()) {return;}
        if (scaleTween != null && scaleTween.IsPlaying()) {return;}

        /* 背景をくっつける -> 降臨のSE -> キャライメージ拡大 -> BG動かす */
        centeringTween = bgTop.DOLocalMoveY(0f, animationParams.bgCenterDuration).SetEase(animationParams.bgCenterEase).SetDelay(0.5f)
        .OnStart(() => {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SEIndex.HunterAppear, false, true, false);
            // The bottom half starts in OnStart, so it moves after the same 0.5 s delay and over
            // the same duration as the top half. It is not kept in a field, so the guards above do
            // not cover it.
            bgBottom.DOLocalMoveY(-400f, animationParams.bgCenterDuration).SetEase(animationParams.bgCenterEase);
        }).OnComplete(() => {
            centeringTween.Kill();

            scaleTween = hunterImage.transform.DOScale(Vector2.one, animationParams.charaScaleDuration).SetEase(animationParams.charaScaleEase)
            .OnStart(() => {
                // Loops of -1 with Yoyo make the warning blink until CloseHunterAppearPopup kills
                // this tween. Each half-cycle takes warningFadeDuration.
                fadeTween = warning.DOFade(0f, animationParams.warningFadeDuration).SetEase(Ease.Linear).SetLoops(-1,LoopType.Yoyo);
            }).OnComplete(() => {
                scaleTween.Kill();
                
                //フェードアウトさせる
                StartCoroutine(CloseHunterAppearPopup()); 
            });
        });
    }

    IEnumerator CloseHunterAppearPopup()
    {
        yield return new WaitForSeconds(animationParams.hunterStayDuration);

        // 停止
        if (fadeTween != null && fadeTween.IsPlaying()) {
            fadeTween.Kill();
            fadeTween = null;
        }

        // 点滅用の画像をフェードアウト
        foreach( Image img in fadeOutTargetImage) {
            // These fades are not awaited. Only popupCloseDelay decides when Close runs, so a
            // fade-out longer than that delay is cut short.
            img.DOFade(0, animationParams.hunterFadeOutDuration).SetEase(Ease.Linear);
        }
        foreach( Text text in fadeOutTargetText) {
            text.DOFade(0, animationParams.hunterFadeOutDuration).SetEase(Ease.Linear);
        }
        yield return new WaitForSeconds(animationParams.popupCloseDelay);

        Close();
    }

}

/// <summary>
/// Serializable so these timings can be set on the controller in the inspector.
/// </summary>
[System.Serializable]
public class HunterAppearAnimationParams {
    public Ease bgCenterEase = Ease.Linear;
    public float bgCenterDuration = 0.3f;
    public Ease charaScaleEase = Ease.Linear;
    public float charaScaleDuration = 0.3f;

    public float warningFadeDuration = 0.5f;
    public float hunterStayDuration = 2f;
    public float hunterFadeOutDuration = 0.15f;

    public float popupCloseDelay = 0.2f;
}
