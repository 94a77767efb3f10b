/*
 * Moves this object back and forth between two fixed local points in an endless linear loop,
 * mirroring the image to face its direction and dropping trail objects behind it at fixed
 * distances. Each leg is one DOTween tween whose completion snaps to the end point, resets the
 * trails and starts the next leg from that side. StartMoving, PauseMoving and StopMoving share the
 * one tweener field. A paused tween is resumed. A stopped one is discarded and the object is reset
 * to a start side chosen from the image's facing.
 */
using UnityEngine;
using DG.Tweening;

public class DailyMissionMoveController : MonoBehaviour
{
    public UnityEngine.UI.Image image;

    [SerializeField]
    private float moveAnimDuration = 10.0f;
    [SerializeField]
    private float trailInterval = 70.0f;

    private readonly Vector2 rightPos = new Vector2(500f, 520f);
    private readonly Vector2 leftPos = new Vector2(-500f, 520f);

    public AutoScale tapImageScaler;

    public GameObject[] trails;
    /// <summary>
    /// The x where the last trail was dropped; distance from it decides when the next trail
    /// appears.
    /// </summary>
    private float oldPositionX;
    private int currentTrailIndex;

    private Tweener tweener;

    private void Awake()
    {
        InitTrails();
    }

    private void InitPosition()
    {
        // A positive x scale means the image faces right, so the object returns to the left start;
        // a flipped image returns it to the right one.
        if (this.image.transform.localScale.x > 0)
        {
            this.transform.localPosition = leftPos;
        }
        else
        {
            this.transform.localPosition = rightPos;
        }
        InitTrails();
    }

    public void StartMoving()
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        if (tweener != null)
        {
            // A paused tween is kept, so Play resumes the same leg from where it stopped.
            tweener.Play();
        }
        else
        {
            PlayAnimation();
        }
        tapImageScaler.StartAnimation();
    }

    public void StopMoving()
    {
        if (tweener != null)
        {
            tweener.Kill();
            // Nulled so the next StartMoving builds a fresh tween from the reset position.
            tweener = null;
        }
        InitPosition();
        StopTapImageAnimation();
    }

    public void PauseMoving()
    {
        if (tweener != null && tweener.IsPlaying())
        {
            tweener.Pause();
        }
        InitTrails();
        StopTapImageAnimation();
    }

    void StopTapImageAnimation()
    {
        this.tapImageScaler.StopAnimation();
        // Zero scale keeps the tap image hidden until its animation starts again.
        this.tapImageScaler.transform.localScale = Vector3.zero;
    }
    void PlayAnimation()
    {
        // The side the object is on picks the next target; at x exactly 0 neither branch runs and
        // no tween is made.
        if (this.transform.localPosition.x > 0)
        {
            tweener = this.transform.DOLocalMove(leftPos, moveAnimDuration)
                .SetEase(Ease.Linear)
                .OnStart(() =>
                {
                    this.image.transform.localScale = new Vector3(-1f, this.image.transform.localScale.y,
                                                                  this.image.transform.localScale.z);
                })
                .OnUpdate(() => { UpdateTrails(); })
                .OnComplete(() =>
                {
                    this.transform.localPosition = leftPos;
                    InitTrails();
                    // Each leg starts the next from its own end, so the loop continues until
                    // StopMoving kills the tween.
                    PlayAnimation();
                });
        }
        else if (transform.localPosition.x < 0)
        {
            tweener = this.transform.DOLocalMove(rightPos, moveAnimDuration)
                .SetEase(Ease.Linear)
                .OnStart(() =>
                {
                    this.image.transform.localScale = new Vector3(1f, this.image.transform.localScale.y,
                                                                  this.image.transform.localScale.z);
                })
                .OnUpdate(() => { UpdateTrails(); })
                .OnComplete(() =>
                {
                    this.transform.localPosition = rightPos;
                    InitTrails();
                    PlayAnimation();
                });
        }
    }

    private void InitTrails()
    {
        this.currentTrailIndex = 0;
        SetOldPositionX();

        foreach (GameObject aTrail in this.trails)
        {
            aTrail.SetActive(false);
            aTrail.transform.localPosition = this.transform.localPosition;
        }
    }

    private void UpdateTrails()
    {
        // With trailInterval 70, a 1000-unit leg drops a trail about every 70 units; the index
        // then wraps, so with three trails the fourth drop reuses the first.
        if (Mathf.Abs(this.transform.localPosition.x - this.oldPositionX) >= this.trailInterval)
        {
            this.trails[this.currentTrailIndex].SetActive(true);
            this.trails[this.currentTrailIndex].transform.localPosition = this.transform.localPosition;
            SetOldPositionX();

            this.currentTrailIndex += 1;
            if (this.currentTrailIndex >= this.trails.Length)
            {
                this.currentTrailIndex = 0;
            }
        }
    }

    private void SetOldPositionX()
    {
        this.oldPositionX = this.transform.localPosition.x;
    }
}
