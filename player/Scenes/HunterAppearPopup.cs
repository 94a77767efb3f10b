using UnityEngine;

public static partial class SceneTable
{
	static partial void HunterAppearPopup()
	{
		Scene("HunterAppearPopup", false, typeof(HunterAppearPopupController))
			.Then(root =>
			{
				// The hunter grows from nothing; the top band waits above the screen
				root.transform.Find("hunterImage").localScale = Vector3.zero;
				root.transform.Find("bgTop").localPosition = new Vector3(0, 400f, 0);
			});
	}
}
