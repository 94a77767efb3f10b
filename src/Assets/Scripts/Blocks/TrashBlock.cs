/*
 * A Block subclass with no overrides, so Matchable and the destroy check both stay false.
 */
using UnityEngine;

public class TrashBlock : Block
{

}
