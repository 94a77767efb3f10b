/*
 * Marks the language button that matches the current user language as selected on Awake, and
 * forwards clicks on the other buttons to the language select controller by index.
 */
using UnityEngine;
using UnityEngine.UI;
using UniFramework.Generic;

[System.Serializable]
public class LanguageSelectObject : MonoBehaviour
{
    public LanguageType languageType;
    public GameObject selecteImageObject;

    [HideInInspector]
    public UserOptionLanguageSelectController languageSelectController;
    [HideInInspector]
    public int index;

    private bool selected;

	// Use this for initialization
	void Awake ()
	{
		selected = languageType == SingletonMonoBehaviour<UserDataManager>.Instance.GetCurrentLanguage();
		selecteImageObject.SetActive(selected);
	}
	
	public void OnClick()
	{
		// The selected state is fixed at Awake, so tapping the current language does nothing.
		if (selected) return;
        languageSelectController.OnClickLanguage(index);
	}
}
