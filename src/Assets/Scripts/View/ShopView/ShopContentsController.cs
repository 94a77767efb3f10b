/*
 * Builds a two-tab shop screen. The item tab gets one instantiated cell per master shop item, and
 * the package tab shows localized texts, a store price and buy or restore buttons for a premium
 * package. SetContents initializes both tabs, selects the item tab and registers the toggle
 * handler that afterwards swaps panels and label colours. Purchases, restores and item taps are
 * forwarded to shopController. SetCoinAmount and UpdateBuyButtonVisibility are public, so the coin
 * label and the package buttons can be refreshed after the view is built.
 */
using UnityEngine;
using UnityEngine.UI;
using UniFramework.Generic;

public class ShopContentsController : MonoBehaviour
{
    public Toggle itemToggle;
    public Toggle packageToggle;
    public GameObject item;
    public GameObject package;

    //Itemのテキスト設定
    public Text itemToggleText;
    public Text packageToggleText;

    //Itemのプレハブ
    public GameObject itemPrefab;
    public Transform itemParent;

    //所持コイン数
    public Text coinNum;

    //スクロールビュー
    public ScrollRect scrollRect;
    public GameObject scrollBarObject;

    //パッケージ設定
    public Text titleTopText;
    public Text titleBottomText;
    public Text priceText;
    public Text packageContentText;
    public Text itemNameText1;
    public Text itemNameText2;
    public Text itemNameText3;
    public Text itemNameText4;

    public Button buyButton;
    public Text buyButtonText;

    public Button restoreButton;
    public Text restoreButtonText;

    public ShopController shopController;

    private Color selectedTextColor = Color.white;
    /// <summary>
    /// Label colour for the inactive tab, given as 0–255 RGB values divided by 255 to fit Unity's
    /// 0–1 channel range.
    /// </summary>
    private Color unSelectedTextColor = new Color(252f / 255, 157f / 255, 116f / 255);

    /// <summary>
    /// {0} receives the localized coin name, so a name "Coin" yields "Coin x100".
    /// </summary>
    private readonly string PACKAGE_COIN_FORMAT = "{0} x100";

    //Viewセット
    public void SetContents()
    {
        // Both panels start hidden, so only the selected tab is visible once the item list is
        // built.
        this.item.SetActive(false);
        this.package.SetActive(false);

        SetItemListUI();

        //表示アイテムを設定
        itemToggle.isOn = true;
        this.item.SetActive(true);
        //Itemのテキスト
        this.itemToggleText.text = SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ShopSceneText, "Tab_Item");
        this.itemToggleText.color = this.selectedTextColor;
        //Packageのテキスト
        this.packageToggleText.text = SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ShopSceneText, "Tab_Package");
        this.packageToggleText.color = this.unSelectedTextColor;

        itemToggle.onValueChanged.AddListener(OnChangeToggle);

        //パッケージセットする
        this.titleTopText.text = SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ShopSceneText, "PackageTitle_Top");
        this.titleBottomText.text = SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ShopSceneText, "PackageTitle_Bottom");
        this.packageContentText.text = SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ShopSceneText, "Package_Content");

        //ストアから料金を取得
        if(Common.GetOSType() == OSType.IOS)
        {
            string packagePrice = IAPManager.Instance.GetPrice(IAPManager.IAPGoodsType.PREMIUM_PACKAGE);

            //料金が取得できた場合は料金をセット 取得できなかった場合は料金非表示
            if (packagePrice != null && packagePrice.Length > 0)
            {
                this.priceText.text = packagePrice;
            }
            else
            {
                this.priceText.gameObject.SetActive(false);
            }
        }
        else
        {
            this.priceText.gameObject.SetActive(false);
        }

        //パッケージアイテム
        this.itemNameText1.text = SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ItemName, Common.ITEM_PACKAGE_BOMB_ID.ToString());
        this.itemNameText2.text = SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ItemName, Common.ITEM_PACKAGE_LOCK_ID.ToString());
        this.itemNameText3.text = SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ItemName, Common.ITEM_PACKAGE_STOPWATCH_ID.ToString());
        this.itemNameText4.text = string.Format(PACKAGE_COIN_FORMAT, SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.UserResourceItemName, ((int)UserResourceItem.Coin).ToString()));

        //パッケージ未購入の場合は、ボタンを表示する
        if (!SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo().premiumPackageBuy)
        {
            this.buyButton.gameObject.SetActive(true);

            ButtonCreator.CreateButton(this.buyButton, OnClickBuyPackageButton);

            this.buyButtonText.text = SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ButtonText, "Buy");

            //iOSの場合は、「復元」ボタンを作成し、「購入」ボタンの位置を再調整
            if (Common.GetOSType() == OSType.IOS)
            {
                this.restoreButton.gameObject.SetActive(true);
                ButtonCreator.CreateButton(this.restoreButton, OnClickRestorePackageButton);
                this.restoreButtonText.text = SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ButtonText, "Restore");

                buyButton.transform.localPosition = new Vector2(152f,buyButton.transform.localPosition.y);
            }
        }

        //保持コイン数表示
        SetCoinAmount();
    }

    public void SetCoinAmount()
    {
        this.coinNum.text = SingletonMonoBehaviour<UserDataManager>.Instance.GetCoinAmountString();
    }


    /// <summary>
    /// Checked every frame: vertical scrolling is allowed only while the scrollbar object is active
    /// in the hierarchy.
    /// </summary>
    void Update()
    {
        scrollRect.vertical = this.scrollBarObject.activeInHierarchy;
    }

    //ItemかPackageで切り替える
    public void OnChangeToggle(bool isOn)
    {
        //SE
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SEIndex.ButtonTap);

        if (isOn)
        {
            this.itemToggleText.color = this.selectedTextColor;
            this.packageToggleText.color = this.unSelectedTextColor;
            this.item.SetActive(true);
            this.package.SetActive(false);
        }
        else
        {
            this.itemToggleText.color = this.unSelectedTextColor;
            this.packageToggleText.color = this.selectedTextColor;
            this.item.SetActive(false);
            this.package.SetActive(true);
        }
    }

    //Itemタブの中身を設定
    public void SetItemListUI()
    {
        // One cell is instantiated under itemParent for each master shop item, in master order,
        // and each cell reports its taps to shopController.OnPushItemCell.
        var itemInfos = SingletonMonoBehaviour<MasterDataManager>.Instance.GetShopItemInfos().shopItemInfos;

        foreach(ShopItemInfo shopItemInfo in itemInfos)
        {
            ShopItemCellController shopItemCell = Instantiate(this.itemPrefab, itemParent).GetComponent<ShopItemCellController>();
            shopItemCell.SetItemInfo(shopItemInfo, shopController.OnPushItemCell);
        }
    }

    //課金購入/復元ボタンの表示状態変更
    public void UpdateBuyButtonVisibility()
    {
        this.buyButton.gameObject.SetActive(!SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo().premiumPackageBuy);
        if (SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo().premiumPackageBuy)
        {
            this.restoreButton.gameObject.SetActive(false);
        }
    }

    private void OnClickBuyPackageButton()
    {
        shopController.OnPushPremiumPackagePurchase();
    }

    /// <summary>
    /// リストアボタンを押した時の処理
    /// </summary>
    private void OnClickRestorePackageButton()
    {
        shopController.OnPushPremiumPackageRestore();
    }
}
