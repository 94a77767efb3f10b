/*
 * A color block that also shows an ingredient icon on a child object named by ICON; BlockFactory
 * sets the icon sprite and ingredientId.
 */
using UnityEngine;
using UnityEngine.UI;
using UniFramework.Extension;

public class IngredientBlock : ColorBlock
{
    public const string ICON = "Icon";

    public int ingredientId = 1;

    public Sprite IconSprite
    {
        get { return this.IconSpriteRenderer.sprite; }
        set { this.IconSpriteRenderer.sprite = value; }
    }

    private SpriteRenderer render;
    public SpriteRenderer IconSpriteRenderer
    {
        get
        {
            // The child's renderer is looked up on first use and cached for later calls.
            if (this.render == null)
            {
                var iconObject = this.gameObject.FindChildObjectByName(ICON);
                this.render = iconObject.GetComponent<SpriteRenderer>();
            }
            return render;

        }
    }

    protected override void Awake()
    {
        base.Awake();


    }

}
