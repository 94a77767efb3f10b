/*
 * Shows a popup holding a copy of a tapped chef with its name on a rarity plate, and removes it
 * again. ShowDetail turns this object on, binds the hide button and scales the popup up. The
 * tween's start callback fills the plate, clones the chef under chefCopyParent, moves the group
 * onto the original chef and shifts popup and arrow for edge columns. HideDetail scales down,
 * locks the buttons, then undoes all of that and tells the original chef to reset its button.
 * nameText, chefCopy and originalChefController carry over from ShowDetail into HideDetail, so
 * HideDetail needs a prior ShowDetail.
 */
using System;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class ChefDetailController : MonoBehaviour
{
	public Transform detailGroup;
	public Transform detailPopup;
	public Transform arrow;
	public Transform chefCopyParent;
	public GameObject[] plateArray;
	public Button hideDetailButton;

	public ChefDetailAnimationParams animationParams;

	// 一時保存する
	private Text nameText;
	private GameObject chefCopy;
	private ChefController originalChefController;

	/// <summary>
	/// Edge-column offset: the popup moves 42 units inward and the arrow moves 42 the other way, so
	/// the arrow stays over the chef.
	/// </summary>
	private readonly float FIXED_POSITION_X = 42f;
	

	// 詳細表示する
	public void ShowDetail(ChefController chefController, string name, int rarity)
	{
		this.gameObject.SetActive(true);
		ButtonCreator.CreateButton(hideDetailButton, HideDetail);
		originalChefController = chefController;
		// Content is built in OnStart, as the grow tween begins; the hide button only becomes
		// clickable in OnComplete, once the popup is fully shown.
		this.detailPopup.DOScale(Vector3.one, animationParams.appearDuration).SetEase(animationParams.appearEase).OnStart(() =>{
			// 名前、レアリティを設定
			plateArray[rarity - 1].SetActive(true);
			// Rarity is 1-based, so it must be 1..plateArray.Length; rarity 3 uses plateArray[2].
			nameText = plateArray[rarity - 1].GetComponentInChildren<Text>();
			nameText.text = name;
			// コピーとコントローラーの設定
			chefCopy = GameObject.Instantiate(chefController.gameObject, chefCopyParent);

			// コピーを置く場所をあわせる
			detailGroup.position = chefController.transform.position;

			// Centring the anchors before zeroing localPosition puts the copy in the middle of
			// chefCopyParent, whatever anchors the cloned chef had.
			var rect = chefCopy.transform.GetComponent<RectTransform>();
			Vector2 anchor = new Vector2(0.5f, 0.5f);
			rect.anchorMin = anchor;
			rect.anchorMax = anchor;
			chefCopy.transform.localPosition = Vector3.zero;

			// 見切れないように補正する
			if(chefController.IndexOfChefList % 5 == 0)
			{
				// Five chefs per row: index 5 gives 5 % 5 == 0 (left column), so the popup moves
				// +42 and the arrow -42; index 9 gives 4 (right column), the mirror case; middle
				// columns are left centred.
				detailPopup.localPosition = new Vector2(FIXED_POSITION_X, detailPopup.localPosition.y);
				arrow.localPosition = new Vector2(-FIXED_POSITION_X, arrow.localPosition.y);
			} else if (chefController.IndexOfChefList % 5 == 4)
			{
				detailPopup.localPosition = new Vector2 (-FIXED_POSITION_X, detailPopup.localPosition.y);
				arrow.localPosition = new Vector2(FIXED_POSITION_X, arrow.localPosition.y);
			}

			var chef = chefCopy.GetComponent<ChefController>();
			chef.InitCopyChef(this);
		}).OnComplete(()=>{
			// ボタンを押せるようにする
			hideDetailButton.interactable = true;
		});
	}

	public void HideDetail()
	{
		// Both buttons are disabled as the shrink starts, so repeated taps can't start a second
		// hide.
		this.detailPopup.DOScale(Vector3.zero, animationParams.disappearDuration).SetEase(animationParams.disappearEase).OnStart(() => {
			// ボタンを押せなくする
			hideDetailButton.interactable = false;
			chefCopy.GetComponent<ChefController>().detailButton.interactable = false;
		}).OnComplete(()=>{
			// 中央に戻しておく
			detailGroup.localPosition = Vector2.zero;
			// Only x is reset, so the next ShowDetail starts centred; y keeps its prefab value.
			this.detailPopup.localPosition = new Vector2(0, this.detailPopup.localPosition.y);
			arrow.localPosition = new Vector2(0, arrow.localPosition.y);

			// 後始末
			nameText.text = string.Empty;
			nameText = null;
			GameObject.Destroy(chefCopy);
			chefCopy = null;
			foreach (var plate in plateArray)
			{
				plate.SetActive(false);
			}
			this.gameObject.SetActive(false);
			originalChefController.ResetDetailButtonStatus();
		});
	}
}

/// <summary>
/// アニメーションに利用するパラメータのクラス
/// </summary>
[Serializable]
public class ChefDetailAnimationParams
{
	public Ease appearEase = Ease.Linear;
	public float appearDuration = 0.1f;
	public Ease disappearEase = Ease.Linear;
	public float disappearDuration = 0.1f;
}
