/*
 * Holds a seesaw's own Rigidbody2D, cached in Awake, and two externally assigned end bodies whose
 * masses can be set; locking toggles the body's constraints.
 */
using UnityEngine;
using DG.Tweening;

[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(BoxCollider2D))]
public class Seesaw : MonoBehaviour
{
    public Rigidbody2D   left;
    public Rigidbody2D   right;

    private Rigidbody2D body;

    private void Awake()
    {
        body = GetComponent<Rigidbody2D>();
    }

    public void        SetLeftMass(float mass)
    {
        left.mass = mass;
    }

    public void        SetRightMass(float mass)
    {
        right.mass = mass;
    }

    /// <summary>
    /// Unlocking freezes only position, leaving rotation free; IsLock reports true only for exactly
    /// FreezeAll.
    /// </summary>
    public void     SetLock(bool value)
    {
        if (value)
            body.constraints = RigidbodyConstraints2D.FreezeAll;
        else
            body.constraints = RigidbodyConstraints2D.FreezePosition;
    }

    public bool     IsLock()
    {
        return body.constraints == RigidbodyConstraints2D.FreezeAll;
    }
}
