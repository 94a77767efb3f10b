/*
 * Runs the shop scene: on open it shows a loading indicator until the ad-condition check returns,
 * then fills the shop contents. Coin purchases go through a confirmation popup whose callback
 * deducts coins, grants the item, saves locally and uploads the save. Too few coins opens an error
 * popup and, when a coin ad is available, an ad popup. Premium package purchase and restore are
 * handed to the in-app purchase manager. A single selected flag blocks further taps from the start
 * of a purchase flow until its popup closes or the purchase callback returns.
 */
using System.Collections.Generic;
using UnityEngine;

using UniFramework.Generic;

public class ShopController : UniFramework.BaseSceneController {
    /// <summary>
    /// Holds the item chosen in OnPushItemCell so that the parameterless purchase callback and the
    /// result popup can still reach it later.
    /// </summary>
    private ShopItemInfo shopItemInfo;
    /// <summary>
    /// Tap guard shared by every purchase entry point; it is reset only by OnClosePopup and
    /// EndPurchase.
    /// </summary>
    private bool selected = false;

    public ShopContentsController shopContents;
    public GameObject loading;

    /// <summary>
    /// Appended to the item name in the confirmation title, so an amount of 3 gives the item name
    /// followed by " x3".
    /// </summary>
    private readonly string ITEM_AMOUNT_TEXT_FORMAT = " x{0}";

    public ShopController() {
    }

    public override void OnOpen(Dictionary<string, object> arguments) {
        base.OnOpen(arguments);

        // 遷移先シーン名の取得
        if (arguments != null && arguments.ContainsKey(PARAM_SCENENAME_TO_GO)) {
            sceneNameToGo = (string)arguments[PARAM_SCENENAME_TO_GO];
        }

        backButton.baseScene = this;
        // Stays visible until EndAdCheck hides it and fills the contents, so the shop is not shown
        // before ad availability is known.
        loading.SetActive(true);
        SingletonMonoBehaviour<AdsManager>.Instance.CheckAdCondition(EndAdCheck);
    }

    public void OnPushItemCell(ShopItemInfo shopItem) {
        if (selected) {
            return;
        }
        selected = true;
        // The comparison allows equality, so a price of 100 with exactly 100 coins opens the
        // confirmation popup.
        if (shopItem.shopItemPrice <= SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo().coinAmount) {
            shopItemInfo = shopItem;
            Dictionary<string, object> purchasePopupDictionary = new Dictionary<string, object>();
            purchasePopupDictionary.Add("title", GetShopItemName(shopItemInfo) + string.Format(ITEM_AMOUNT_TEXT_FORMAT, shopItemInfo.shopItemAmount));
            purchasePopupDictionary.Add("message", GetShopItemDescription(shopItemInfo));
            purchasePopupDictionary.Add("itemIndex", shopItemInfo.shopItemIconId);
            purchasePopupDictionary.Add("price", shopItemInfo.shopItemPrice);
            purchasePopupDictionary.Add("amount", shopItemInfo.shopItemAmount);
            purchasePopupDictionary.Add("purchaseAction", new System.Action(OnPushCoinPurchase));
            // When this popup closes, OnClosePopup clears selected.
            Popup("PurchasePopup", purchasePopupDictionary, null, OnClosePopup);
            SingletonMonoBehaviour<LogManager>.Instance.SendAFLogShopPurchaseItem(shopItemInfo.shopItemId);
        } else {
            string coinName = SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.UserResourceItemName, ((int)UserResourceItem.Coin).ToString());
            string[] lackOfCoinButtonList = {
                SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ButtonText, "OK"),
            };
            System.Action[] lackOfCoinButtonAction = {
                OnCloseLackOfCoinPopup,
            };
            Dictionary<string, object> popupDictionary = Common.GetLackOfAmountErrorPopupDictionary(coinName, lackOfCoinButtonList, lackOfCoinButtonAction);
            // This popup has no close callback, so selected is cleared only after its OK button
            // runs OnCloseLackOfCoinPopup.
            Popup("CommonPopup", popupDictionary, null, null);
        }
    }

    private void OnPushCoinPurchase() {
        // Coins are deducted and the item is added before saving, so the saved data already
        // includes the purchase; the coin display is refreshed afterwards.
        AddShopItem(shopItemInfo);
        SingletonMonoBehaviour<UserDataManager>.Instance.SaveUserData();
        shopContents.SetCoinAmount();

        ShowCoinPurchasedPopup();
    }

    private void ShowCoinPurchasedPopup() {
        // 購入直後のみ、端末に保存されているデータをサーバに送る
        SingletonMonoBehaviour<SaveDataManager>.Instance.SendSaveDataToServer();

        string itemName = GetShopItemName(shopItemInfo) + "×" + shopItemInfo.shopItemAmount.ToString();
        Dictionary<string, object> popupDictionary = Common.GetItemGetPopupDictionary(itemName, null);
        Popup("ItemGetPopup", popupDictionary, null, OnClosePopup);
    }

    public void OnPushPremiumPackagePurchase() {
        // Availability is checked before the tap guard, so the network error popup can appear even
        // while another purchase is in progress, and it leaves selected unchanged.
        if (SingletonMonoBehaviour<IAPManager>.Instance.CanPurchase()) {
            if (selected) {
                return;
            }
            selected = true;
            
            SingletonMonoBehaviour<IAPManager>.Instance.DoPurchase(IAPManager.IAPGoodsType.PREMIUM_PACKAGE, this, EndPurchase);
        } else {
            ShowNetworkErrorPopup();
        }
    }
    public void OnPushPremiumPackageRestore() {
        if (SingletonMonoBehaviour<IAPManager>.Instance.CanPurchase()) {
            if (selected) {
                return;
            }
            selected = true;

            // Restore reuses EndPurchase, so the buy button visibility and the coin display
            // refresh the same way they do after a purchase.
            SingletonMonoBehaviour<IAPManager>.Instance.DoRestore(this, EndPurchase);
        } else {
            ShowNetworkErrorPopup();
        }
    }

    private void ShowNetworkErrorPopup() {
        Dictionary<string, object> popupDictionary = Common.GetNetworkErrorPopupDictionary(null);
        Popup("CommonPopup", popupDictionary, null, null);
    }

    public void AddShopItem(ShopItemInfo itemInfo) {
        SingletonMonoBehaviour<UserDataManager>.Instance.AddUserItemInfos(new int[] { itemInfo.shopItemIconId }, new int[] { itemInfo.shopItemAmount });
        // No balance check happens here; OnPushItemCell compares the price with the coins before
        // this runs.
        SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo().coinAmount -= itemInfo.shopItemPrice;
    }

    public string GetShopItemName(ShopItemInfo itemInfo) {
        // Names and descriptions are looked up by the icon id, which is also the id of the item
        // granted in AddShopItem.
        return SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ShopItemName, itemInfo.shopItemIconId.ToString());
    }
    public string GetShopItemDescription(ShopItemInfo itemInfo) {
        return SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ShopItemDescription, itemInfo.shopItemIconId.ToString());
    }

    private void OnCloseLackOfCoinPopup() {
        if (SingletonMonoBehaviour<AdsManager>.Instance.adConditionCheckInfo.coin) {
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            dictionary.Add("AdInfo", SingletonMonoBehaviour<MasterDataManager>.Instance.GetAdItemInfoByAdItemType(AdItemType.Coin));
            dictionary.Add("sceneNameRequests", "Shop");
            dictionary.Add("OnCloseCallback", new System.Action(OnCloseAndCheckAd));
            Popup("AdPopup", dictionary, null, OnClosePopup);
        } else {
            // Calls the close handler directly to clear selected when no coin ad is offered.
            OnClosePopup(this);
        }
    }

    private void OnCloseAndCheckAd() {
        loading.SetActive(true);
        // Checks ad availability again after the ad popup closes, then only calls SetCoinAmount
        // and leaves the shop contents as they are.
        SingletonMonoBehaviour<AdsManager>.Instance.CheckAdCondition(EndAdCheckWithoutSetContents);
    }

    private void OnClosePopup(UniFramework.BaseSceneController baseSceneController) {
        selected = false;
    }

    private void EndAdCheck() {
        shopContents.gameObject.SetActive(true);
        shopContents.SetContents();
        loading.SetActive(false);
    }

    private void EndAdCheckWithoutSetContents() {
        loading.SetActive(false);
        shopContents.SetCoinAmount();
    }

    private void EndPurchase() {
        // Runs as the purchase and restore callback and releases the tap guard.
        selected = false;
        shopContents.UpdateBuyButtonVisibility();
        shopContents.SetCoinAmount();
    }
}
