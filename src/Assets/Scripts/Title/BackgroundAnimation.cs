/*
 * Scrolls a row of sprite renderers leftward as an endless background. On enable, each renderer
 * fades in over three seconds and is placed size units after the previous one, starting at this
 * object's SpriteRenderer. Update moves each renderer left by speed units per second.
 */
using UnityEngine;
using DG.Tweening;

public class BackgroundAnimation : MonoBehaviour
{
    public SpriteRenderer[] renderers;

    public float speed = 100f;
    public float size = 382f;

    void OnEnable()
    {
        var mainRender = GetComponent<SpriteRenderer>();
        for (int i = 0; i < renderers.Length; ++i)
        {
            var renderer = renderers[i];
            renderer.enabled = true;
            var color = renderer.color;
            color.a = 0f;
            renderer.color = color;
            renderer.DOFade(1f, 3f);
            renderer.transform.position = mainRender.transform.position + new Vector3(size * i , 0, 0);
        }
    }

    public void OnDisable()
    {
        for (int i = 0; i < renderers.Length; ++i)
        {
            var renderer = renderers[i];
            renderer.enabled = false;
        }
    }

    private void Update()
    {
        foreach (var renderer in renderers)
        {
            var pos = renderer.transform.position;
            pos.x -= Time.deltaTime * speed;
            // Any renderer more than size behind this transform jumps to the end of the row. For
            // example, with 3 renderers and size 382, it moves to 764 right of this transform.
            if (transform.position.x - pos.x > size)
            {
                //ループ用
                pos.x = transform.position.x + size * (renderers.Length - 1);                
            }
            renderer.transform.position = pos;
        }
    }
}
