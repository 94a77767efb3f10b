using UnityEngine;

public static partial class SceneTable
{
	static partial void Title()
	{
		Scene("Title", false, typeof(TitleController))
			.Add("loading", Loading)
			.Then(root =>
			{
				Hidden(root, "animationObject", "tapToStartText", "loading");
				root.transform.Find("tapToStart").GetComponent<UnityEngine.UI.Button>().interactable = false;
			});
	}

	static partial void CommonPopup()
	{
		Scene("CommonPopup", false, typeof(CommonPopupController))
			.Length("CommonPopupController.selectable2Buttons", 2)
			.Length("CommonPopupController.selectable3Buttons", 3)
			.Then(root =>
			{
				Labels(root);
				Hidden(root, "button1", "selectable2Buttons0", "selectable2Buttons1", "selectable3Buttons0", "selectable3Buttons1", "selectable3Buttons2");
			});
	}

}
