/*
 * Links an object's child control prefab to one shared draw manager, which is looked up once by
 * tag and cached in a static field.
 */
using UnityEngine;

public static class SpriteStudioUtil {

	public const string DRAWVIEW = "View";
	private static Script_SpriteStudio_ManagerDraw drawView;

	public static void Init(GameObject obj) {
		if (drawView == null) {
			drawView = GameObject.FindGameObjectWithTag(DRAWVIEW).GetComponent<Script_SpriteStudio_ManagerDraw>();
		}

		Script_SpriteStudio_ControlPrefab ctrlPrefab = obj.GetComponentInChildren<Script_SpriteStudio_ControlPrefab>();
		// Objects without a control prefab are left unchanged.
		if (ctrlPrefab != null) {
			ctrlPrefab.InstanceManagerDraw = drawView;
		}
	}
}
