using UnityEngine;

public static partial class SceneTable
{
	static partial void Title()
	{
		Player.Scene("Title", typeof(TitleController))
			.Then(root =>
			{
				Hidden(root, "animationObject", "tapToStartText", "loading");
				root.transform.Find("tapToStart").GetComponent<UnityEngine.UI.Button>().interactable = false;
			});
	}

	static partial void CommonPopup()
	{
		Player.Scene("CommonPopup", typeof(CommonPopupController))
			.Length("CommonPopupController.selectable2Buttons", 2)
			.Length("CommonPopupController.selectable3Buttons", 3)
			.Then(root =>
			{
				Labels(root);
				Hidden(root, "button1", "selectable2Buttons0", "selectable2Buttons1", "selectable3Buttons0", "selectable3Buttons1", "selectable3Buttons2");
			});
	}

	static partial void StageSelect()
	{
		Player.Scene("StageSelect");
	}
}
