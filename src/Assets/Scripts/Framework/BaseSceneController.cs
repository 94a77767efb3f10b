using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UniFramework
{
	/// <summary>
	/// Base of every scene and popup controller: opening, switching scenes, popups and the Android back key.
	/// Each subclass does its own initialisation in OnOpen.
	/// </summary>
	public class BaseSceneController : MonoBehaviour
	{
		// Argument key: the scene to go back to (OnClickBack)
		public const string PARAM_SCENENAME_TO_GO = "sceneNameToGo";

		// Play count of the puzzle scene, kept across scene loads
		protected static int playCount;

		public BackButtonController backButton;

		protected string sceneNameToGo;

		private bool opened;
		private bool closed;
		private Action<BaseSceneController> onCloseCallback;

		protected virtual void Awake()
		{
		}

		protected virtual void Start()
		{
			// The first scene is not switched to: it opens itself
			if (!opened)
			{
				Open(null);
			}
		}

		protected virtual void OnApplicationPause(bool pauseStatus)
		{
		}

		/// <summary>Called when the scene opens, with the arguments given to Switch or Popup (may be null).</summary>
		public virtual void OnOpen(Dictionary<string, object> arguments)
		{
			AndroidBackKeyCheckManager.Instance.SetBaseScene(this);
		}

		/// <summary>Called when the scene is left.</summary>
		public virtual void OnClose()
		{
			AndroidBackKeyCheckManager.Instance.RemoveBaseScene(this);
		}

		/// <summary>Back button: go back to the scene named by PARAM_SCENENAME_TO_GO.</summary>
		public virtual void OnClickBack(Dictionary<string, object> arguments)
		{
			if (string.IsNullOrEmpty(sceneNameToGo))
			{
				return;
			}
			Switch(sceneNameToGo, arguments);
		}

		/// <summary>Android back key, received by the last opened scene or popup.</summary>
		public virtual void OnAndroidBackKey()
		{
			// A scene with a wired back button goes back; the others ask to quit the application
			if (backButton != null && backButton.baseScene == this)
			{
				OnClickBack(null);
				return;
			}
			Popup(Common.SCENE_NAME_COMMON_POPUP, Common.GetQuitApplicationDictionary(null, () => Application.Quit()));
		}

		/// <summary>Replaces every loaded scene with the named one and opens it.</summary>
		public void Switch(string sceneName, Dictionary<string, object> arguments = null)
		{
			OnClose();
			AndroidBackKeyCheckManager.Instance.RemoveAllBaseScene();
			WhenLoaded(sceneName, next => next.Open(arguments));
			SceneManager.LoadScene(sceneName, LoadSceneMode.Single);
		}

		/// <summary>Loads the named popup scene over the current ones and opens it.</summary>
		public void Popup(string sceneName, Dictionary<string, object> arguments = null, Action<BaseSceneController> onOpen = null, Action<BaseSceneController> onClose = null)
		{
			WhenLoaded(sceneName, popup =>
			{
				popup.onCloseCallback = onClose;
				popup.Open(arguments);
				if (onOpen != null)
				{
					onOpen(popup);
				}
			});
			SceneManager.LoadScene(sceneName, LoadSceneMode.Additive);
		}

		/// <summary>Closes this popup: leaves the back key list, unloads its scene, then calls the onClose given to Popup.</summary>
		public void Close()
		{
			if (closed)
			{
				return;
			}
			closed = true;
			OnClose();
			SceneManager.UnloadSceneAsync(gameObject.scene);
			Action<BaseSceneController> callback = onCloseCallback;
			onCloseCallback = null;
			if (callback != null)
			{
				callback(this);
			}
		}

		private void Open(Dictionary<string, object> arguments)
		{
			opened = true;
			OnOpen(arguments);
		}

		/// <summary>Calls open with the named scene's controller once that scene has loaded (a load ends on a later frame).</summary>
		private static void WhenLoaded(string sceneName, Action<BaseSceneController> open)
		{
			UnityAction<Scene, LoadSceneMode> loaded = null;
			loaded = (scene, mode) =>
			{
				if (scene.name != sceneName)
				{
					return;
				}
				SceneManager.sceneLoaded -= loaded;
				BaseSceneController controller = FindSceneController(sceneName);
				if (controller != null)
				{
					open(controller);
				}
			};
			SceneManager.sceneLoaded += loaded;
		}

		private static BaseSceneController FindSceneController(string sceneName)
		{
			foreach (GameObject root in SceneManager.GetSceneByName(sceneName).GetRootGameObjects())
			{
				// The one not opened yet, should the scene be loaded twice
				BaseSceneController controller = root.GetComponent<BaseSceneController>();
				if (controller != null && !controller.opened)
				{
					return controller;
				}
			}
			Debug.LogError("No scene controller in scene " + sceneName);
			return null;
		}
	}
}
