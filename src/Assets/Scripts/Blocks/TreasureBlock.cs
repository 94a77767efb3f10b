/*
 * Adds no members of its own; all behaviour comes from InteractiveBlock.
 */
using UnityEngine;

public class TreasureBlock : InteractiveBlock
{

}
