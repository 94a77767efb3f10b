using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniFramework;

/// <summary>
/// The side menu of the stage select screen: shop, collection, reward and more games.
/// </summary>
public class MenuController : MonoBehaviour
{
    public StageSelectController stageSelectController;
    public GameObject menuPanel;
    public Button menuButton;
    public Button shopButton;
    public Button collectionButton;
    public Button rewardButton;
    public Button moreGameButton;

    [HideInInspector]
    public bool appear;

    void Awake()
    {
        menuPanel.SetActive(appear);
        ButtonCreator.CreateButton(menuButton, SetMenuVisibility);
        ButtonCreator.CreateButton(shopButton, () => SwitchTo(Common.SCENE_NAME_SHOP));
        ButtonCreator.CreateButton(collectionButton, () => SwitchTo(Common.SCENE_NAME_COLLECTION));
        ButtonCreator.CreateButton(rewardButton, () => SwitchTo(Common.SCENE_NAME_REWARD));
        ButtonCreator.CreateButton(moreGameButton, () => SwitchTo(Common.SCENE_NAME_MORE_GAME));
    }

    /// <summary>
    /// Opens or closes the menu
    /// </summary>
    public void SetMenuVisibility()
    {
        appear = !appear;
        menuPanel.SetActive(appear);
    }

    private void SwitchTo(string sceneName)
    {
        Dictionary<string, object> args = new Dictionary<string, object>();
        args.Add(BaseSceneController.PARAM_SCENENAME_TO_GO, Common.SCENE_NAME_STAGE_SELECT);
        stageSelectController.Switch(sceneName, args);
    }
}
