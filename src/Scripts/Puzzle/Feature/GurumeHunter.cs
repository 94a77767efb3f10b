/*
 * Relays left and right attack calls to their events, doing nothing when no handler is subscribed.
 */
using UnityEngine;

public class GurumeHunter : MonoBehaviour {
    public event System.Action OnLeftAttack;

    public event System.Action OnRightAttack;

    public void LeftAttack() {
        if(OnLeftAttack!=null) {
            OnLeftAttack();
        }
    }

    public void RightAttack() {
        if(OnRightAttack!=null) {
            OnRightAttack();
        }
    }
}
