/*
 * Confirmation popup for exchanging eggs for a chef. OnOpen sets the texts, places a
 * non-interactive copy of the chef's view in chefParent, and shows the current egg count next to
 * the count after the exchange. Yes takes the eggs, adds the chef, saves and tells the original
 * chef controller. No, or the Android back key, destroys the copy and tells that controller the
 * exchange was cancelled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniFramework.Generic;

public class CollectionExchangePopup : BasePopupController
{
    // Common
    public const string PARAM_TITLE_STRING = "title";
    public const string PARAM_MESSAGE_STRING = "message";
    public const string PARAM_CHEF_CONTROLLER = "chefController";

    // Child components
    public Text titleText;
    public Text messageText;
    public Text currentEggAmountText;
    public Text eggAmountAfterExchangeText;
    public Transform chefParent;
    public Button buttonNo;
    public Button buttonYes;
    public Text buttonNoText;
    public Text buttonYesText;

    private GameObject chefCopy;
    private ChefController originalChefController;

    // Variable
    private int eggAmountToGet;
    private int currentEggAmount;

    public override void OnOpen(Dictionary<string, object> arguments)
    {
        if (arguments != null)
        {
            // Common
            if (arguments.ContainsKey(PARAM_TITLE_STRING))
            {
                titleText.text = (string)arguments[PARAM_TITLE_STRING];
            }
            if (arguments.ContainsKey(PARAM_MESSAGE_STRING))
            {
                messageText.text = (string)arguments[PARAM_MESSAGE_STRING];
            }
            if (arguments.ContainsKey(PARAM_CHEF_CONTROLLER))
            {
                originalChefController = arguments[PARAM_CHEF_CONTROLLER] as ChefController;
                chefCopy = Instantiate(originalChefController.gameObject, chefParent);
                RectTransform rect = chefCopy.transform.GetComponent<RectTransform>();
                Vector2 center = Vector2.one / 2f;
                rect.anchorMin = center;
                rect.anchorMax = center;
                chefCopy.transform.localPosition = Vector3.zero;
                chefCopy.GetComponent<Button>().interactable = false;
            }

            // These lines run whenever arguments is non-null and read originalChefController, so
            // PARAM_CHEF_CONTROLLER must be supplied or this throws a null reference.
            currentEggAmount = UserDataManager.Instance.GetUserInfo().eggAmount;
            currentEggAmountText.text = currentEggAmount.ToString();
            eggAmountToGet = MasterDataManager.Instance.GetEggAmountToGetByRarity(originalChefController.SelfInfo.rarity);
            // Shows the balance after paying, with no check here: 10 eggs and a cost of 3 show 7,
            // while 2 eggs and a cost of 5 show -3.
            eggAmountAfterExchangeText.text = (currentEggAmount - eggAmountToGet).ToString();
        }

        ButtonCreator.CreateButton(buttonYes, OnClickExchange);
        ButtonCreator.CreateButton(buttonNo, OnClickCancel, true);
        buttonYesText.text = TextManager.Instance.GetText(LocalizedTextType.ButtonText, "Yes");
        buttonNoText.text = TextManager.Instance.GetText(LocalizedTextType.ButtonText, "No");

        OpenPopup(arguments);
    }

    private void OnClickExchange()
    {
        // The eggs are deducted and the chef added before the single save, so both changes are
        // written together. The controller is notified only after saving.
        UserDataManager.Instance.GetUserInfo().eggAmount -= eggAmountToGet;
        UserDataManager.Instance.AddChef(originalChefController.SelfInfo.id);
        UserDataManager.Instance.SaveUserData();
        originalChefController.OnExchanged();
        ClosePopup();
    }

    private void OnClickCancel()
    {
        // The copy is destroyed and the reference cleared before the original controller hears of
        // the cancel.
        Destroy(chefCopy);
        chefCopy = null;
        originalChefController.OnExchangeCancel();
        ClosePopup();
    }

    // The back key leaves the popup as No does
    public override void OnAndroidBackKey()
    {
        OnClickCancel();
    }
}
