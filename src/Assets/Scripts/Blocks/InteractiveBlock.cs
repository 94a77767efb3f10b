/*
 * Abstract Block that carries a BaseAction in a public field.
 */
using UnityEngine;
using UnityEngine.Events;

public abstract class InteractiveBlock : Block
{
    public BaseAction action;

}
