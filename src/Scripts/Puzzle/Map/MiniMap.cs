/*
 * Renders a scrollable miniature of the puzzle board as a grid of images. ApplyBlock creates one
 * image per cell from iconPrefab on its first call. On every call it shows each non-null block
 * with a sprite from BlockImage, hides the rest, and sizes the scroll content to the highest
 * occupied row. BlockImage prefers a colour-specific sprite, then an identifier-only sprite, then
 * the default icon.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using NekoFramework.UI;

[System.Serializable]
public class MiniMapSpriteInfo {
    [UniFramework.PopupDerivedClass(typeof(Block))]
	public string blockIdentifier;
	public Sprite miniMapIcon;
}

[System.Serializable]
public class MiniMapColorSpriteInfo : MiniMapSpriteInfo {
	public BlockColor color;
}

public class MiniMap : MonoBehaviour {
    public MiniMapColorSpriteInfo[] colorSpriteInfos;
    public MiniMapSpriteInfo[] spriteInfos;

    public Sprite defaultMiniMapIcon;
    public GameObject iconPrefab;
    public GameObject panel;

    ScrollRect scrollview;

    Image[][] cells;

    protected void Awake() {
        scrollview = GetComponent<ScrollRect>();
    }

    public void ApplyBlock(Block[][] blocks) {
        // The whole board spans 88 units wide: 8 columns give cells of 11.
        var cellSize = 88f / blocks.Length;

        // Cells are created only on the first call, shaped by that board; later calls reuse them,
        // and the bounds check below hides any cell the current board lacks.
        if(cells == null) {
            cells = new Image[blocks.Length][];
            for(int column = 0; column < blocks.Length; column++) {
                cells[column] = new Image[blocks[column].Length];
                for(int row = 0; row < blocks[column].Length; row++) {
                    cells[column][row] = Instantiate(iconPrefab,scrollview.content.transform).GetComponent<Image>();
                    
                    cells[column][row].rectTransform.sizeDelta = new Vector2(cellSize,cellSize);
                    cells[column][row].rectTransform.localPosition = new Vector2(column*cellSize,row*cellSize);
                }
            }
        }

        int maxRow = 0;

        for(int column = 0; column < cells.Length;column++) {
            for(int row = 0; row < cells[column].Length; row++) {

                if(column < blocks.Length && row < blocks[column].Length && blocks[column][row] != null) {
                    cells[column][row].enabled = true;
                    cells[column][row].sprite = BlockImage(blocks[column][row]);

                    if(maxRow < row) {
                        maxRow = row;
                    }
                }else {
                    cells[column][row].enabled = false;
                }
                
            }
        }

        // Height leaves one spare row above the topmost block: maxRow 9 with a cell size of 11
        // gives (9+2)*11 = 121.
        scrollview.content.sizeDelta = new Vector2(cellSize * cells.Length,(maxRow+2)*cellSize);
    }

    public Sprite BlockImage(Block block) {
        var colorSpriteInfo = colorSpriteInfos.FirstOrDefault(o => {
			// Whenever colorSpriteInfos is non-empty, the cast requires the block to be a
			// ColorBlock.
			return o.blockIdentifier == block.BlockIdentifier && o.color == ((ColorBlock)block).Color;
		});

        if(colorSpriteInfo != null) {
            return colorSpriteInfo.miniMapIcon;
        }

        var spriteInfo = spriteInfos.FirstOrDefault(o => {
            return o.blockIdentifier == block.BlockIdentifier;
        });

        if(spriteInfo != null) {
            return spriteInfo.miniMapIcon;
        }
        return defaultMiniMapIcon;
    }

    /// <summary>
    /// Creates a plain square Image under the scroll content, pivoted and anchored at its
    /// bottom-left corner.
    /// </summary>
    public Image GenerateImage(float size) {
        var obj = new GameObject("icon",typeof(Image));
        obj.transform.parent = scrollview.content;
        Image img = obj.GetComponent<Image>();

        img.transform.localScale = Vector2.one;
        img.rectTransform.pivot = Vector2.zero;
		img.rectTransform.anchorMin = Vector2.zero;
		img.rectTransform.anchorMax = Vector2.zero;
        img.rectTransform.sizeDelta = new Vector2(size,size);

        return img;
    }
}
