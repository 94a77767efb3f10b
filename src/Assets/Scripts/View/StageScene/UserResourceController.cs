using UnityEngine;
using UnityEngine.UI;
using UniFramework.Generic;

/// <summary>
/// The coin and egg amounts on the stage select screen.
/// </summary>
public class UserResourceController : MonoBehaviour
{
    public StageSelectController stageSelectController;
    public Text coinAmount;
    public Text eggAmount;
    public Button addCoinButton;

    void Awake()
    {
        ButtonCreator.CreateButton(addCoinButton, () => stageSelectController.OnClickAddCoin());
    }

    public void UpdateUserResourceUI()
    {
        // The coin ad is offered only when the server's ad condition says so
        addCoinButton.gameObject.SetActive(SingletonMonoBehaviour<AdsManager>.Instance.adConditionCheckInfo.coin);
        UpdateCoinAmount();
        eggAmount.text = SingletonMonoBehaviour<UserDataManager>.Instance.GetEggAmountString();
    }

    public void UpdateCoinAmount()
    {
        coinAmount.text = SingletonMonoBehaviour<UserDataManager>.Instance.GetCoinAmountString();
    }
}
