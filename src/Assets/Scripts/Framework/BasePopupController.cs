using System.Collections.Generic;

namespace UniFramework.Generic
{
	/// <summary>
	/// Base of the popup scenes, opened with Popup. Popups do not call base.OnOpen: they call OpenPopup.
	/// </summary>
	public class BasePopupController : BaseSceneController
	{
		// Argument key: the popup's default x scale (float)
		public const string PARAM_DEFAULT_X_SCALE = "defaultXScale";

		protected void OpenPopup(Dictionary<string, object> arguments)
		{
			// The topmost popup receives the back key
			AndroidBackKeyCheckManager.Instance.SetBaseScene(this);
		}

		public void ClosePopup()
		{
			Close();
		}

		public override void OnAndroidBackKey()
		{
			ClosePopup();
		}
	}
}
