/*
 * Inspector-editable ease and timings that ButtonItem reads for its item pickup effect.
 */
using UnityEngine;
using DG.Tweening;

[System.Serializable]
public class GetItemEffectAnimationParams
{
    public Ease scaleEase = Ease.Linear;
    public float scaleDuration = 0.3f;
    public float fadeDuration = 0.3f;
    public float fadeDelay = 0.2f;
}
