using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The speech balloon of the stage select screen: shows its messages one after the other.
/// </summary>
public class MessageBalloonController : MonoBehaviour
{
    // The balloon's text; hiding it hides the balloon
    public Text message;
    public float messageDuration = 3f;

    private List<string> messages = new List<string>();
    private bool loop;

    /// <summary>
    /// Sets the messages and starts showing them
    /// </summary>
    /// <param name="messages">messages in display order</param>
    /// <param name="loop">true: cycle forever (no daily mission chara on the map); false: show each once</param>
    public void SetBalloonMessage(List<string> messages, bool loop)
    {
        this.messages = new List<string>(messages);
        this.loop = loop;
        RestartBalloonAnimation();
    }

    public void ForceHide()
    {
        StopAllCoroutines();
        message.gameObject.SetActive(false);
    }

    public void RestartBalloonAnimation()
    {
        ForceHide();
        if (messages.Count > 0 && gameObject.activeInHierarchy)
        {
            StartCoroutine(PlayMessages());
        }
    }

    private IEnumerator PlayMessages()
    {
        message.gameObject.SetActive(true);
        do
        {
            foreach (string text in messages)
            {
                message.text = text;
                yield return new WaitForSeconds(messageDuration);
            }
        } while (loop);
        message.gameObject.SetActive(false);
    }
}
