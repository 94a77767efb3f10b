/*
 * Fills one shop cell from a ShopItemInfo, with name, description and icon all looked up by the
 * item's icon id. Its button is wired to play the tap sound and pass that same item to the given
 * handler.
 */
using UnityEngine;
using UnityEngine.UI;
using UniFramework.Generic;
using UniRx;
using System;

public class ShopItemCellController : MonoBehaviour
{
    public Button button;
    public Text itemName;
    public Image icon;
    public Image iconBg;

    public Text itemDescription;
    public Text itemAmount;
    public Text itemPrice;

    /// <summary>
    /// An amount of 3 gives " x3", which is appended to the name and also shown alone in the amount
    /// text.
    /// </summary>
    private readonly string ITEM_AMOUNT_TEXT_FORMAT = " x{0}";

    public void SetItemInfo(ShopItemInfo shopItemInfo, Action<ShopItemInfo> onClick)
    {
        this.itemName.text = SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ShopItemName, shopItemInfo.shopItemIconId.ToString()) + string.Format(ITEM_AMOUNT_TEXT_FORMAT, shopItemInfo.shopItemAmount);
        this.icon.sprite = SingletonMonoBehaviour<MasterDataManager>.Instance.GetItemIcon(shopItemInfo.shopItemIconId);
        this.itemDescription.text = SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ShopItemDescription, shopItemInfo.shopItemIconId.ToString());
        this.itemAmount.text = string.Format(ITEM_AMOUNT_TEXT_FORMAT, shopItemInfo.shopItemAmount);
        this.itemPrice.text = shopItemInfo.shopItemPrice.ToString();

        // Each click plays the tap sound before onClick receives the item captured here.
        button.onClick.AsObservable().Subscribe(_ =>
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SEIndex.ButtonTap);
            onClick(shopItemInfo);
        });
    }
}
