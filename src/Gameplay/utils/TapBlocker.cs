/*
 * Destroys its own GameObject in the next Update after SetKill sets the flag.
 */
using UnityEngine;

public class TapBlocker : MonoBehaviour {

	private bool needKill;

	public TapBlocker() {
	}

	public void SetKill() {
		needKill = true;
	}

	public void Update() {
		if (needKill) {
			Destroy(this.gameObject);
		}
	}
}
