/*
 * A block whose sprite depends on a color choice. Refresh looks up the sprite listed for the
 * current color in blockColorInfos and shows it on this object's renderer. This happens once in
 * Awake and again whenever a caller sets a new color.
 */
using UnityEngine;

public abstract class ColorBlock : Block
{
    public BlockColorInfo[]  blockColorInfos;

    protected BlockColor color;
    protected SpriteRenderer spriteRenderer = null;

    public BlockColor Color
    {
        get { return color; }
    }

    protected override void Awake()
    {
        base.Awake();

        Refresh();
    }

    public void  SetBlockColor(BlockColor type)
    {
        color = type;
    }

    /// <summary>
    /// 画像の即時更新.
    /// </summary>
    public void Refresh()
    {
        if (spriteRenderer == null)
        {
            spriteRenderer = this.GetComponent<SpriteRenderer>();
        }
        BlockColorInfo colorInfo = System.Array.Find(blockColorInfos, (o) =>
        {
            return o.color == color;
        });

        // An entry without a sprite leaves the current sprite in place.
        if (colorInfo.sprite != null)
        {
            this.spriteRenderer.sprite = colorInfo.sprite;
        }
    }

}
