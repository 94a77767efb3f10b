/*
 * Builds the how-to-play list from master data, one button per explain image entry, and opens the
 * explain panel for the stage that a clicked button names.
 */
using UnityEngine;
using UnityEngine.UI;
using UniFramework.Generic;

public class UserOptionHowToPlaySelectController : MonoBehaviour {
    // Public Datas
    public ExplainPanelController explainController;

    public GameObject buttonPrefab;
    public Transform buttonParent;
    public Text backButtonText;

    void Awake() {
        backButtonText.text = SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ButtonText, "Back");
    }

    // Use this for initialization
    void Start () {
        ExplainImageInfo[] infos = SingletonMonoBehaviour<MasterDataManager>.Instance.GetExplainImageInfos().explainImageInfos;

        for (int count = 0; count < infos.Length; count++) {
            HowToPlaySelectButton button = Instantiate(buttonPrefab, buttonParent).GetComponent<HowToPlaySelectButton>();
            // Buttons are numbered from 1 in master data order, so the first entry reads as 1.
            button.SetButtonData(count + 1, infos[count].stageIdentifier, OnClickButton);
        }
    }

    public void OnClickButton(string identifier) {
        SoundManager.Instance.PlaySE(SEIndex.ButtonTap);
        explainController.ShowExplainPanel(identifier);
    }
}
