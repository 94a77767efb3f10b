/*
 * Shows one chef in the collection screen and wires its button to match whether the user already
 * has that chef. CreateChefObject must run first, because every later method uses the scene,
 * detail controller and chef data it stores. A chef the user lacks is tinted black and its button
 * opens the scene's exchange popup. After an exchange, OnExchanged restores the colour and rewires
 * the button. The scene's selected flag keeps more than one detail view from opening at a time.
 */
using UnityEngine;
using UnityEngine.UI;
using UniFramework.Generic;

public class ChefController : MonoBehaviour
{
	public Image chefImage;
	public GameObject[] chefBaseArray;
	public Button detailButton;

	// 一時保存
	private string localizedChefName;
	private ChefDetailController detailCon;
	private CollectionController baseScene;
	private ChefInfo selfInfo;
	private int indexOfChefList;
	public ChefInfo SelfInfo
	{
		get { return selfInfo; }
	}
	public int IndexOfChefList
	{
		get { return indexOfChefList; }
	}

	// シーンコントローラーの初期化メンバなどをセットして呼び出されるメソッド
	public void CreateChefObject(CollectionController collectionCon, ChefInfo chefInfo, ChefDetailController detailController, int index)
	{
		this.baseScene = collectionCon;
		this.detailCon = detailController;
		this.indexOfChefList = index;
		this.selfInfo = chefInfo;

		chefImage.sprite = this.selfInfo.sprite;
		this.CreateChefButton();

		// 名前、レアリティを設定
		localizedChefName = SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ChefName, selfInfo.id.ToString());
		// Rarity counts from 1, so rarity 1 turns on chefBaseArray[0]; a rarity above the array
		// length throws.
		chefBaseArray[selfInfo.rarity - 1].SetActive(true);
	}

	// 交換できた時に呼び出される
	public void OnExchanged()
	{
		// Undoes the black tint that CreateChefButton puts on a chef the user lacks.
		chefImage.color = Color.white;
		// Checks ownership again, so a chef now counted as obtained gets the show-detail handler
		// in place of the exchange one.
		this.CreateChefButton();
		baseScene.OnExchange(this.transform.position);
	}

	// 交換をキャンセルした時に呼び出される
	public void OnExchangeCancel()
	{
		baseScene.OnExchangeCancel();
	}

	// ボタンを生成
	private void CreateChefButton()
	{
		// 解放済みか
		if(!SingletonMonoBehaviour<UserDataManager>.Instance.DidAlreadyGetChef(selfInfo.id))
		{
			chefImage.color = Color.black;
			// CreateButton clears earlier listeners, so only this handler stays bound.
			ButtonCreator.CreateButton(detailButton, OnClickToExchange);
		} else {
			ButtonCreator.CreateButton(detailButton, OnClickToShowDetail);
		}
	}


	// 詳細ボタンを押せるようにする
	public void ResetDetailButtonStatus()
	{
		this.baseScene.TurnChefSelectedOff();
		detailButton.interactable = true;
	}

	// 詳細表示ボタンがクリックされた時に呼ばれる
	private void OnClickToShowDetail()
	{
		// Stops a second detail view while another chef is selected.
		if(baseScene.IsChefSelected){ return; }
		this.baseScene.TurnChefSelectedOn();
		// The button stays disabled until ResetDetailButtonStatus clears the selection and turns
		// it back on.
		detailButton.interactable = false;
		this.detailCon.ShowDetail(this, this.localizedChefName, this.selfInfo.rarity);

	}

	// 交換ボタンがクリックされた
	private void OnClickToExchange()
	{
		// 交換ポップアップ
		baseScene.ShowExchangePopup(this, localizedChefName);
	}

	// デタール表示時のコピーに張り付ける時に呼ばれる
	public void InitCopyChef(ChefDetailController detailController)
	{
		this.detailCon = detailController;
		detailButton.interactable = true;
		// Swaps in a hide handler, so tapping the copy in the detail view closes that view.
		ButtonCreator.CreateButton(detailButton, OnClickCopyChef);
	}

	// コピー時のボタン
	private void OnClickCopyChef()
	{
		detailCon.HideDetail();
	}
}
