/*
 * Runs the chef collection screen. OnOpen takes the scene to go to, fills the owned-count and egg
 * labels, sets up the snapping scroll with a page callback, builds chef slots from master data and
 * shows the explanation the first time. The `selected` flag locks out further exchange taps.
 * ShowExchangePopup sets it. It is cleared by OnExchangeCancel, by closing the not-enough-eggs
 * popup, or when the get effect ends after OnExchange. Each scroll page stands for one rarity,
 * which sets the egg cost shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniFramework;
using UniFramework.Generic;

/// <summary>
/// メニュー画面のコントローラー
/// </summary>
public class CollectionController : BaseSceneController
{
	//とりまパブリック
	public ChefController[] chefs;
	public ScrollSnapRect scrollSnapRect;
	public Text chefCountText;
	public Text eggAmountText;
	public Text eggAmountToGetText;
	public ChefDetailController detailController;
	public GameObject shieldForExplain;
	public ExplainPanelController panelExplain;
	public GameObject chefGetEffect;

	/// <summary>
	/// Owned count over master count, e.g. 12 owned of 40 gives "12 / 40".
	/// </summary>
	private readonly string CHEF_COUNT_FORMAT = "{0} / {1}";

	private bool selected = false;
	public bool IsChefSelected
	{
		get { return selected; }
	}

	public override void OnOpen(System.Collections.Generic.Dictionary<string, object> arguments)
	{
		base.OnOpen(arguments);

		if (arguments != null)
		{
			// sceneNameToGo is only overwritten when the caller passes the key; otherwise it keeps
			// whatever it held.
			if (arguments.ContainsKey(PARAM_SCENENAME_TO_GO))
				this.sceneNameToGo = (string)arguments[PARAM_SCENENAME_TO_GO];
		}

		/*
		OnOpenメソッド内でサブクラス毎に固有の初期化処理を行う
		*/
		this.backButton.baseScene = this;

		// ラベルの更新
		SetTextValue();

		// コレクションの初期化
		scrollSnapRect.Initiate(OnCollectionPageChanged);

		// キャラUIの初期化
		SetChefUI();

		// 説明文の表示
		if (!SingletonMonoBehaviour<UserDataManager>.Instance.DidShowExplain("collectionChef"))
		{
			// The explanation is skipped once UserDataManager has recorded this identifier as
			// shown.
			this.ShowExplain("collectionChef");
		}
	}

	// テキストをセットする
	private void SetTextValue()
	{
		this.chefCountText.text = string.Format(CHEF_COUNT_FORMAT, SingletonMonoBehaviour<UserDataManager>.Instance.GetUserChefCount(), SingletonMonoBehaviour<MasterDataManager>.Instance.GetChefCount());

		this.eggAmountText.text = SingletonMonoBehaviour<UserDataManager>.Instance.GetEggAmountString();
	}

	// 画面の料理を作る
	private void SetChefUI()
	{
		// ChefInfosを取得する
		var chefInfoList = SingletonMonoBehaviour<MasterDataManager>.Instance.GetChefInfos();
		// コレクション対象なら作る
		int index = 0;
		// index advances for every master entry, collectable or not, so chefs[i] matches
		// chefInfos[i]. chefs must be at least as long as chefInfos, and slots of non-collectable
		// entries stay untouched.
		foreach(var info in chefInfoList.chefInfos)
		{
			if(info.collectable)
			{
				this.chefs[index].CreateChefObject(this, info, detailController, index);
			}
			index++;
		}
	}

	// ボタン操作禁止
	public void TurnChefSelectedOn()
	{
		selected = true;
	}

	// ボタン操作許可
	public void TurnChefSelectedOff()
	{
		selected = false;
	}

	// 変更時にコレクションの情報を更新する
	private void OnCollectionPageChanged(int pageIndex)
	{
		// Pages are 0-based and rarities 1-based: page 0 shows the egg cost for rarity 1.
		int rarity = pageIndex + 1;
		// 必要な卵の数はレアリティ依存
		int eggAmountToGet = SingletonMonoBehaviour<MasterDataManager>.Instance.GetEggAmountToGetByRarity(rarity);

		// "を交換しよう" のようなテキストを設定する
		eggAmountToGetText.text = string.Format(SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.CollectionSceneText, "Egg_Amount_To_Get"), eggAmountToGet);
	}


	// 交換ポップアップ
	public void ShowExchangePopup(ChefController chef, string localizedChefName)
	{
		// Drops a tap while another exchange popup or get effect is still holding the lock.
		if(this.selected){ return; }
		this.selected = true;

		// Having exactly the required eggs is enough; e.g. cost 10 with 10 eggs opens the exchange
		// popup.
		if (chef.SelfInfo.eggAmountToGet <= SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo().eggAmount)
		{
			var parameters = new Dictionary<string, object>();
			parameters.Add("title", localizedChefName);
			parameters.Add("message", SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.CollectionExchangeSceneText, "Message"));
			parameters.Add("chefController", chef);

			this.Popup("CollectionExchangePopup", parameters);
		} else {
			string resourceName = SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.UserResourceItemName, 2.ToString());
			
			var parameters = Common.GetLackOfAmountErrorPopupDictionary(
					resourceName,
					new string[] { SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ButtonText, "OK") },
					new System.Action[1]);
			
			// The only button's action is left empty; closing the popup is what releases the lock.
			this.Popup("CommonPopup", parameters, null, (BaseSceneController controller) =>
		                             {	this.TurnChefSelectedOff();
		                            });
		}
	}

	// キャラ発見時に効果音をならしたり、発見を表示したりする
	public void OnExchange(Vector3 chefPos)
	{
		// pauseBGM is true, so SoundController pauses the BGM and restarts it once this sound has
		// stopped.
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SEIndex.ItemGet, false, true, false) ;

		// Owned count and egg amount changed with the exchange, so the labels are rebuilt.
		this.SetTextValue();

		StartCoroutine(this.PlayChefGetEffect(chefPos));
	}

	// 交換しなかった場合選択をやめる
	public void OnExchangeCancel()
	{
		this.TurnChefSelectedOff();
	}

	// 料理発見演出
	IEnumerator PlayChefGetEffect(Vector3 chefPos)
	{
		chefGetEffect.transform.localPosition = chefPos;

		// エフェクト再生
		chefGetEffect.SetActive(true);

		// 特定時間後にエフェクト消去
		yield return new WaitForSeconds(0.4f);
		// The lock is held until the 0.4 s effect ends, so no new exchange can start while it
		// plays.
		chefGetEffect.SetActive(false);
		// 選択解除
		TurnChefSelectedOff();
		yield break;
	}


	// 説明を表示する
	private void ShowExplain(string identifier)
	{
		shieldForExplain.SetActive(true);
		// The explanation is recorded as shown only when ShowExplainPanel reports its condition
		// met. The shield stays up until the panel calls OnEndCheckExplainStatus.
		bool isConditionMet = panelExplain.ShowExplainPanel(identifier, OnEndCheckExplainStatus);
		if(isConditionMet)
		{
			SingletonMonoBehaviour<UserDataManager>.Instance.AddShownExplain(identifier);
			SingletonMonoBehaviour<UserDataManager>.Instance.SaveUserData();
		}
	}

	// 終了したら判定のすべて終了していることを示す 
	private void OnEndCheckExplainStatus ()
	{
		shieldForExplain.SetActive(false);
	}
}
