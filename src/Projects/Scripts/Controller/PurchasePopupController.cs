/*
 * Shows a purchase confirmation popup built from an argument dictionary, and runs a
 * caller-supplied action when the player confirms. OnOpen reads optional keys, builds a message
 * showing how the user's held count of the item will change, labels and wires both buttons, sets
 * the item icon and opens the popup. The dictionary is kept so OnClickYes can fetch the purchase
 * action later.
 */
using System.Collections.Generic;
using System.Linq;
using UniFramework.Audio;
using UniFramework.Generic;
using UniFramework.Multilingual;
using UnityEngine;
using UnityEngine.UI;

public class PurchasePopupController : BasePopupController
{
	public const string PARAM_TITLE_STRING = "title";
	public const string PARAM_MESSAGE_STRING = "message";
	public const string PARAM_ITEM_INDEX_INT = "itemIndex";
	public const string PARAM_PRICE_INT = "price";
	public const string PARAM_AMOUNT_INT = "amount";
	public const string PARAM_PURCHASE_ACTION = "purchaseAction";

	public Text title;
	public Text message;
	public GameObject itemImages;
	public Image itemIcon;
	public GameObject priceIconObject;
	public Text priceText;
	public Text amount;
	public Button buttonNo;
	public Button buttonYes;

	/// <summary>
	/// Used as the item id when the arguments carry no itemIndex; the icon is still loaded from it.
	/// </summary>
	[SerializeField]
	private int itemIndex = 1;

	private Dictionary<string, object> argumentDic;

	private readonly string ITEM_AMOUNT_TEXT_FORMAT = "x{0}";
	/// <summary>
	/// Placeholders are the localized label, the current count, the count after purchase in red,
	/// and the caller's message.
	/// </summary>
	private readonly string MESSAGE_TEXT_FORMAT = "{0} {1} → <color=#FF0000FF>{2}</color>\n{3}";

	public override void OnOpen(Dictionary<string, object> arguments)
	{
		if (arguments != null)
		{
			argumentDic = arguments;

			string messageString = null;
			int amountInt = 0;

			if (arguments.ContainsKey(PARAM_TITLE_STRING))
			{
				title.text = (string)arguments[PARAM_TITLE_STRING];
			}

			if (arguments.ContainsKey(PARAM_MESSAGE_STRING))
			{
				messageString = (string)arguments[PARAM_MESSAGE_STRING];
			}

			// The direct casts on this key and on amount need boxed int values, or they throw
			// InvalidCastException.
			if (arguments.ContainsKey(PARAM_ITEM_INDEX_INT))
			{
				itemIndex = (int)arguments[PARAM_ITEM_INDEX_INT];
			}

			if (arguments.ContainsKey(PARAM_PRICE_INT))
			{
				priceIconObject.SetActive(true);
				priceText.text = arguments[PARAM_PRICE_INT].ToString();
			}

			if (arguments.ContainsKey(PARAM_AMOUNT_INT))
			{
				amountInt = (int)arguments[PARAM_AMOUNT_INT];
				amount.text = string.Format(ITEM_AMOUNT_TEXT_FORMAT, amountInt);
			}

			// The message is rebuilt only when both a message and a positive amount are given. For
			// example, holding 3 and buying 5 shows "3 → 8". An item missing from the user's list
			// counts as 0.
			if (messageString != null && amountInt > 0)
			{
				string before = SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.PurchaseConfirmSceneText, "Amount");
				int currentHavingAmount = 0;
				UserInfo userInfo = SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo();
				UserItemInfo targetItemInfo = userInfo.userItems.FirstOrDefault(o => o.itemId == itemIndex);
				if (targetItemInfo != null)
				{
					currentHavingAmount = targetItemInfo.amount;
				}
				int after = currentHavingAmount + amountInt;
				message.text = string.Format(MESSAGE_TEXT_FORMAT, before, currentHavingAmount, after, messageString);
			}

			Text textNo = buttonNo.GetComponentInChildren<Text>();
			textNo.text = SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ButtonText, "Cancel");
			Text textYes = buttonYes.GetComponentInChildren<Text>();
			textYes.text = SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ButtonText, "Buy");

			ButtonCreator.CreateButton(buttonNo, ClosePopup, false);
			ButtonCreator.CreateButton(buttonYes, OnClickYes, false);

		}

		// Runs even when the arguments are null, using the serialized itemIndex.
		itemImages.SetActive(true);
		itemIcon.sprite = SingletonMonoBehaviour<MasterDataManager>.Instance.GetItemIcon(itemIndex);


		OpenPopup(arguments);
	}

	private void OnClickYes()
	{
		ClosePopup();

		// A value under this key that is not a System.Action becomes null through "as", so nothing
		// runs.
		System.Action purchaseAction = argumentDic.ContainsKey(PARAM_PURCHASE_ACTION) ? argumentDic[PARAM_PURCHASE_ACTION] as System.Action : null;
		if(purchaseAction != null)
		{
			purchaseAction();
		}
	}
}
