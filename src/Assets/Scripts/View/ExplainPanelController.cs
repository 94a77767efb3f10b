using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniFramework.Generic;

/// <summary>
/// The explanation (how to play) panel: plays the explain images of an identifier until closed.
/// </summary>
public class ExplainPanelController : MonoBehaviour
{
    public ImageSwitchPlayer imageSwitchPlayer;
    public Button closeButton;

    private Action onClosed;
    private bool showing;

    void Awake()
    {
        ButtonCreator.CreateButton(closeButton, OnClose, true);
        if (!showing)
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the panel for the identifier
    /// </summary>
    /// <returns>true when shown; false when there is nothing to show (onClosed is then called at once)</returns>
    public bool ShowExplainPanel(string identifier, Action onClosed = null, bool flag = true)
    {
        ExplainImageDetailInfo[] images = string.IsNullOrEmpty(identifier) ? null : SingletonMonoBehaviour<MasterDataManager>.Instance.GetExplainImages(identifier);
        if (images == null || images.Length == 0)
        {
            if (onClosed != null)
            {
                onClosed();
            }
            return false;
        }

        this.onClosed = onClosed;
        showing = true;
        transform.localScale = Vector3.one;
        gameObject.SetActive(true);
        imageSwitchPlayer.Init(new List<ExplainImageDetailInfo>(images));
        imageSwitchPlayer.Play();
        return true;
    }

    public void OnClose()
    {
        if (!showing)
        {
            return;
        }
        showing = false;
        imageSwitchPlayer.Stop();
        gameObject.SetActive(false);

        Action callback = onClosed;
        onClosed = null;
        if (callback != null)
        {
            callback();
        }
    }
}
