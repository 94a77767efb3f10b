using System.Linq;
using UnityEngine;
using DG.Tweening;
using UniFramework.Generic;

/// <summary>
/// The world map: moves to the selected recipe's country and back.
/// </summary>
public class WorldMapController : MonoBehaviour
{
    public Transform map;
    public float moveDuration = 0.3f;

    private Vector3 startPosition;
    private Tweener moveTween;

    void Awake()
    {
        startPosition = map.localPosition;
    }

    /// <summary>
    /// Moves the map to the country, or back to its start position when reset
    /// </summary>
    public void SetCountryPosition(bool reset, int countryId)
    {
        Vector3 target = startPosition;
        if (!reset)
        {
            CountryInfo info = SingletonMonoBehaviour<MasterDataManager>.Instance.GetCountryInfos().countryInfos.FirstOrDefault(o => o.countryId == countryId);
            if (info == null)
            {
                return;
            }
            target = new Vector3(info.countryPosition.x, info.countryPosition.y, startPosition.z);
        }

        if (moveTween != null && moveTween.IsPlaying())
        {
            moveTween.Kill();
        }
        moveTween = map.DOLocalMove(target, moveDuration).SetEase(Ease.Linear);
    }
}
