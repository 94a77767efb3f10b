/*
 * Spawns the hunter prefab under the board at Start and wires its attack events. A left attack
 * pushes down on the seesaw's right end and a right attack on its left end, each with a sound.
 * While the feature is active, every interval seconds Attack picks a side at random and sets the
 * matching animator trigger. The attack events themselves are raised by the hunter.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniFramework;
using UniFramework.Generic;

public class GurumeHunterFeature : Feature {

    public GameObject gurumePrefab;
    private GurumeHunter hunter;

    [SerializeField]
    private PuzzleBoard board;

    public float interval = 5;
    private float currentTime;

    /// <summary>
    /// Subscriptions are made even when the feature is inactive; only Update is gated by
    /// ActiveFeature.
    /// </summary>
    protected void Start() {
        var obj = GameObject.Instantiate(gurumePrefab,board.transform);
        hunter = obj.GetComponent<GurumeHunter>();

        hunter.OnLeftAttack += () => {
            // Applying the force at an end rather than the centre also adds torque, which tips the
            // seesaw.
            board.seesaw.GetComponent<Rigidbody2D>().AddForceAtPosition(Vector2.down * 350000,board.seesaw.right.position);
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SEIndex.HunterAttack, false, false, false);
        };

        hunter.OnRightAttack += () => {
            board.seesaw.GetComponent<Rigidbody2D>().AddForceAtPosition(Vector2.down * 350000,board.seesaw.left.position);
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SEIndex.HunterAttack, false, false, false);
        };
    }

    public void Update() {
        if(!ActiveFeature) return;

        currentTime += Time.deltaTime;
        if(currentTime > interval){
            Attack();
            currentTime = 0;
        }
    }

    protected void Attack() {
        // The integer Random.Range excludes its upper bound, so dir is 0 or 1 with equal odds.
        var dir = Random.Range(0,2);
        if(dir == 0) {
            hunter.GetComponent<Animator>().SetTrigger("left");
        }else {
            hunter.GetComponent<Animator>().SetTrigger("right");
        }
        
    }
}
