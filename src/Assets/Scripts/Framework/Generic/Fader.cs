/*
 * Fades the screen with a single full-screen overlay Image whose colour is tweened with DOTween.
 * FadeOut raises alpha from 0 to the given colour and leaves the image shown, so the screen stays
 * covered. FadeIn lowers alpha back to 0 and then hides the image, so the two are meant to be
 * called in that order. Each method runs its optional callback once its tween completes.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UniFramework.Generic;
using UniFramework.Extension;

[RequireComponent( typeof( Canvas ) )]
[RequireComponent( typeof( CanvasScaler ) )]
[RequireComponent( typeof( GraphicRaycaster ) )]
[RequireComponent( typeof( Image ) )]
public class Fader : SingletonMonoBehaviour<Fader> {
  
  /////////////////////////////////////////////////
	// private fields
	/////////////////////////////////////////////////
  private Image image;
  private CanvasScaler scaler;
  private Canvas canvas;
  
  /////////////////////////////////////////////////
	// private functions
	/////////////////////////////////////////////////
  void Awake()
  {
    // Awake caches the components that both fade methods use through these fields.
    image = this.GetOrAddComponent<Image>();
    canvas = this.GetOrAddComponent<Canvas>();
    canvas.renderMode = RenderMode.ScreenSpaceOverlay;
    // Sorting order 100 draws this overlay above overlay canvases with a lower order.
    canvas.sortingOrder = 100;
    scaler = this.GetOrAddComponent<CanvasScaler>();
    scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
  }
  
  /*
	 * Sceneを指定した色に変えフェードアウトする
	 * 
	 * @param duration フェードアウトする時間
	 * @param fadeColor 変更する色
	 * @param Onfinish フェードアウト終了時に呼び出す関数
	 */
  public void FadeOut( float duration, Color fadeColor, System.Action Onfinish )
  {
      Color endColor = fadeColor;
      image.enabled = true;
      endColor.a = 0;
      image.color = endColor;  // 完全に透過
      // On completion the image stays enabled and opaque; only FadeIn hides it again.
      image.DOColor(fadeColor, duration).OnComplete(()=> {
        if( Onfinish != null )
        {
          Onfinish();
        }
      });
  }
  
   /*
	 * Sceneの透過度を増やしフェードインする
	 * 
	 * @param duration フェードインする時間
	 * @param fadeColor 変更するの画像の色
	 * @param Onfinish フェードイン終了時に呼び出す関数
	 */
  public void FadeIn( float duration, Color fadeColor, System.Action Onfinish )
  {
    // The colour is set opaque at once, so FadeIn always starts fully covered, whatever alpha was
    // there before.
    image.color = fadeColor;  //　完全に不透明
    Color endColor = fadeColor;
    endColor.a = 0;
    image.DOColor( endColor, duration ).OnComplete(()=> {
        // Disabling the image after alpha reaches 0 stops the overlay from being drawn.
        image.enabled = false;
        image.color = endColor;
        if( Onfinish != null )
        {
            Onfinish();
        }
    });
  }
}
