/*
 * Item that opens an optional UI panel on OnEnter and destroys it on OnExit.
 */
using UnityEngine;

public class InteractiveItem : Item {

    public GameObject uiPrefab;
    private GameObject panel;

    public virtual void OnEnter() {
        if(uiPrefab != null) {
            panel = GameObject.Instantiate(uiPrefab);
        }
    }

    public virtual void OnExit() {
        if(panel != null) {
            GameObject.Destroy(panel);
        }
    }
}
