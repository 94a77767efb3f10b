/*
 * Turns a left-button press inside the child collider's bounds into an onClick event and a tap
 * effect, but only while Touchable is true. PlayClearEffect is called from outside.
 */
using UnityEngine;
using UnityEngine.UI;

public class Cloche : MonoBehaviour
{
    public event System.Action onClick;

    public GameObject tapEffect;
    public GameObject clearEffect;

    bool touchable;
    Collider2D col;
    /// <summary>
    /// Never cleared here, so the tap effect is activated at most once per component.
    /// </summary>
    bool isTapEffectPlaying;

    public bool Touchable
    {
        set
        {
            this.touchable = value;
        }
    }

    void Awake()
    {
        this.col = this.GetComponentInChildren<Collider2D>();
    }

    public void Update()
    {
        if (this.touchable)
        {
            if (Input.GetMouseButtonDown(0))
            {
                // Converting to Vector2 drops the camera's z, so the point is tested at z 0
                // against the collider's axis-aligned bounds.
                Vector2 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                if (this.col.bounds.Contains(pos))
                {
                    if (this.onClick != null)
                    {
                        this.onClick.Invoke();
                    }

                    PlayTapEffect();
                }
            }
        }
    }

    void PlayTapEffect()
    {
        if (this.isTapEffectPlaying == false)
        {
            this.isTapEffectPlaying = true;
            this.tapEffect.SetActive(true);
        }
    }

    public void PlayClearEffect()
    {
        this.clearEffect.SetActive(true);
    }
}
